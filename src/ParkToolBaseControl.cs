/*
 * Base for park tools. It holds the serialized tool type and an optional end callback that
 * subclasses call when a game ends, and gives gameStart as an empty hook; the callback is cleared
 * on destroy.
 */
using System;
using UnityEngine;

public class ParkToolBaseControl : TabTale.GameView,IParkTools
{
    [SerializeField]
    private ParkToolType toolType;

    protected Action<ParkToolType> gameEndCallBack;

    public virtual void gameStart()
    {

    }

    public virtual void setGameEndCallBack(Action<ParkToolType> callback = null)
    {
        gameEndCallBack = callback;
    }

    public virtual ParkToolType getToolType()
    {
        return toolType;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        gameEndCallBack = null;
    }
}
