using System;

/// <summary>
/// A park tool as the scene's tools controller drives it: started, told whom to report its end
/// to, and asked which tool it is.
/// </summary>
public interface IParkTools
{
    void gameStart();

    void setGameEndCallBack(Action<ParkToolType> callback = null);

    ParkToolType getToolType();
}
