using System;

/// <summary>
/// A bedroom tool panel that BedRoomTools shows one at a time: it slides in, slides out and then
/// tells which tool it was.
/// </summary>
public interface IBedRoomTools
{
    void show();

    void hide(Action<BedRoomToolType> callback = null);

    BedRoomToolType getToolType();
}
