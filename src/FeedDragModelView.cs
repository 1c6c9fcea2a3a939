/*
 * Forwards drag events on this object as dragUISignal dispatches, with phase 0 on begin, 1 while
 * dragging and 2 on end, each carrying the pointer's movement for that event.
 * FeedIcecreamPopupView listens for this signal and uses the phase 1 deltas to spin its model.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FeedDragModelView : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	//=================SerilizeField参数声明区域AddSerilizeField region begin==================
	#region SerilizeField参数声明区域AddSerilizeField

	#endregion
	//=================SerilizeField参数声明区域AddSerilizeField region end==================
	
	//=================信号提示声明区域Inject region begin==================
	#region 信号提示声明区域Inject

	#endregion
	//=================信号提示声明区域Inject region end==================
	
	//=================非SerilizeField参数声明区域 region begin==================
	#region 非SerilizeField参数声明区域

    #endregion
    //=================非SerilizeField参数声明区域 region end==================


    #region TallenorUI方法
    [Inject] 
    public GameData gameData { get; set; }
	#endregion

    public void OnBeginDrag(PointerEventData eventData)
    {
        gameData.dragUISignal.Dispatch(0, eventData.delta);
    }

    public void OnDrag(PointerEventData eventData)
    {
        gameData.dragUISignal.Dispatch(1, eventData.delta);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        gameData.dragUISignal.Dispatch(2, eventData.delta);
    }
}
