/*
 * Turns a draggable tool into an eraser that clears pixels from a set of RawImage textures
 * wherever its trigger point passes, and reports completion once enough images are clear. While
 * dragging, the tool follows the pointer through uiCamera, and CheckPaintRawImage erases and then
 * measures each listed image. Images that pass are collected once in finishedImages. At three
 * collected images, ProcessCompleteEvent sets finished, forces the release that returns the tool
 * home, and dispatches finishedCleanScreenGameSignal. OnPointerUp puts the tool back using the
 * scale, angle and parent that OnRegister recorded.
 */
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;

public class FeedCleanScreenToolView : TallenorUIDragView
{
	//=================SerilizeField参数声明区域AddSerilizeField region begin==================
	#region SerilizeField参数声明区域AddSerilizeField
	[SerializeField] List<RawImage> allCheckRawIamges;
	[SerializeField] Transform triggerTrans;
	/// <summary>
	/// Once set, OnDrag still moves the tool but skips sound and erasing, so the completion signal
	/// is dispatched a single time.
	/// </summary>
	[SerializeField] bool finished;
	/// <summary>
	/// Start overwrites this with (180,150), so this default and any inspector value only hold
	/// until Start runs.
	/// </summary>
	[SerializeField] Vector2 brushSize = new Vector2(180,30);
	#endregion
	//=================SerilizeField参数声明区域AddSerilizeField region end==================
	
	//=================信号提示声明区域Inject region begin==================
	#region 信号提示声明区域Inject

	#endregion
	//=================信号提示声明区域Inject region end==================
	
	//=================非SerilizeField参数声明区域 region begin==================
	#region 非SerilizeField参数声明区域

    AudioSource dragAudio;
    /// <summary>
    /// Each image is added at most once, because the Contains check runs before Add.
    /// </summary>
    List<RawImage> finishedImages = new List<RawImage>();

    /// <summary>
    /// Reassigned for every image inside CheckPaintRawImage, so it only ever holds the texture
    /// checked last.
    /// </summary>
    Texture2D mTargetTexture;
    
	#endregion
	//=================非SerilizeField参数声明区域 region end==================
	
	
	#region TallenorUI方法
	/// <summary>UI的初始化方法</summary>
	protected override void OnRegister()
	{
		base.OnRegister();
        
        // These are captured before any drag so that OnPointerUp can restore the tool exactly.
        recordScale = this.transform.localScale;
        recordAngle = this.transform.localEulerAngles;
        recordParent = this.transform.parent;

    }
	
	#endregion
	private void Start()
	{
	    if (dragAudio == null) {
	        dragAudio = gameObject.AddComponent<AudioSource>();
	    }

        dragAudio.clip = Resources.Load<AudioClip>(@"Sounds/3.09_2");
        // Searches this object and its ancestors; both drag handlers use this camera to map screen
        // positions to world positions.
        uiCamera = GetComponentInParent<Camera>();
	    brushSize = new Vector2(180,150);
	}
    
	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
        this.transform.localScale = toScale;
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // Returning home reverses OnBeginDrag: the tool is reparented at the local origin and the
        // tray slides back from x -215 to 215 over 0.3 s.
        this.transform.SetParent(recordParent);
        this.transform.localScale = recordScale;
        this.transform.localEulerAngles = recordAngle;
        this.transform.localPosition = Vector3.zero;
        LeanTween.moveLocalX(recordParent.gameObject, 215, 0.3f);
    }

	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
        base.OnBeginDrag(eventData);
        this.transform.SetParent(moveParent);
        LeanTween.moveLocalX(recordParent.gameObject, -215, 0.3f);
        this.transform.localEulerAngles = toAngle;
        // The angle is already set to toAngle at this point, so offsetPos is applied along the
        // rotated local axes.
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        this.transform.position = this.transform.TransformPoint(offsetPos);

    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Movement happens before the finished check, so the tool keeps following the pointer
        // after completion.
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        this.transform.position = this.transform.TransformPoint(offsetPos);
        if (finished)
        {
            return;
        }
        if (!dragAudio.isPlaying && !soundManager.IsLayerMuted(SoundLayer.Music))
        {
            dragAudio.Play();
        }
        for (int i = 0; i < allCheckRawIamges.Count; i++)
        {
            // CheckPaintRawImage is evaluated first, so images that are already finished keep
            // being erased every frame and Contains only prevents duplicates.
            if (CheckPaintRawImage(i) && !finishedImages.Contains(allCheckRawIamges[i]))
            {
                finishedImages.Add(allCheckRawIamges[i]);
            }
        }
        // Completion needs three cleared images (one drag frame may clear several); with fewer
        // than three listed, this never fires.
        if (finishedImages.Count >= 3)
        {
            ProcessCompleteEvent();
        }
    }

    private void ProcessCompleteEvent()
    {
        // Setting this first makes any later OnDrag return early.
        finished = true;
        curEventSystem.enabled = false;
        OnPointerUp(curPointEventData);
        curEventSystem.enabled = true;
        gameData.finishedCleanScreenGameSignal.Dispatch();
    }

    /// <summary>
    /// 检查图片是否适合绘制
    /// </summary>
    /// <param name="pIndex">图片索引</param>
    /// <returns></returns>
    private bool CheckPaintRawImage(int pIndex)
    {
        //将3d坐标（in world Space)转换成相对于刮刮卡板的坐标
        Vector3 tTempPos = allCheckRawIamges[pIndex].transform.InverseTransformPoint(triggerTrans.position);
        // Needs a readable Texture2D; the pixels are edited in place, on the runtime copy that the
        // popup made.
        mTargetTexture = allCheckRawIamges[pIndex].texture as Texture2D;
        //若点击点距离Drawing Board太远，则认为没有点击Drawing Board,所以不绘制
        if (Mathf.Abs(tTempPos.x) > mTargetTexture.width * 0.5f + brushSize.x * 0.5f || Mathf.Abs(tTempPos.y) > mTargetTexture.height * 0.5f + brushSize.y * 0.5f)
        {
            // Example: for a texture 256 wide and a brush 180 wide, the trigger must be within
            // 128+90=218 local units of the centre horizontally, or nothing is erased.
            return false;
        }
        // Local units are compared directly with pixel offsets from the texture centre, so the
        // erasing only lines up when the RawImage's rect size equals the texture's pixel size.
        for (int x = 0; x < mTargetTexture.width; x++)
        {
            for (int y = 0; y < mTargetTexture.height; y++)
            {
                var c = new Vector2(x - mTargetTexture.width*0.5f, y - mTargetTexture.height*0.5f);

                // The brush is an axis-aligned rectangle: with (180,150), a pixel clears when it
                // is within 90 px horizontally and 75 px vertically of the trigger. Every pixel of
                // every image is scanned on each drag frame.
                if ( Mathf.Abs(c.x - tTempPos.x) < brushSize.x *0.5f && Mathf.Abs(c.y - tTempPos.y) < brushSize.y *0.5f)
                {
                    mTargetTexture.SetPixel(x, y, Color.clear);
                }
            }
        }
        // Apply uploads the edited pixels so the RawImage shows the erasure.
        mTargetTexture.Apply();
        int pixelNum = 0;
        Color32[] pixels = mTargetTexture.GetPixels32();

        for (int i = 0; i < pixels.Length; i++)
        {
            // Alpha is a byte here: below 100 (about 0.39) counts as cleared.
            if (pixels[i].a < 100)
            {
                pixelNum++;
            }
        }
        // An image counts as cleared when more than 80% of its pixels are mostly transparent.
        if (pixelNum / (float)pixels.Length > 0.8f)
        {
            // This keeps returning true on every later frame for an image that is already clear,
            // not just the first time.
            return true;
        }
        else
        {
            return false;
        }
    }
}
