/*
 * A painting grid cell that sets its icon from the category given to Init and sends its index
 * through a signal when clicked. Every cell listens to that same signal, so one click turns on the
 * mark of the cell whose index matches and turns it off on all the others.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// An item of the painting grid: a brush or bucket colour, or a sticker. Clicked, it is picked; it
/// shows its selection mark while it is the picked one.
/// </summary>
public class GameBrushItemView : GameView
{
    public Image mIconImage;
    public GameObject mSelectObj;

    private int mIndex;

    [Inject]
    public GameData gameData{ get; set;}

    [Inject]
    public BrushItemClickSigin brushItemClickSigin{ get; set;}

    protected override void OnRegister()
    {
        base.OnRegister();

        brushItemClickSigin.AddListener(brushItemClick);
        // The lambda reads mIndex when the click happens, not when the listener is added, so the
        // index set later by Init is the one sent.
        GetComponent<Button>().onClick.AddListener(() => brushItemClickSigin.Dispatch(mIndex));
    }

    protected override void OnUnRegister()
    {
        brushItemClickSigin.RemoveListener(brushItemClick);
        base.OnUnRegister();
    }

    public void Init(PaintingCategory pCategory, int pIndex)
    {
        mIndex = pIndex;
        switch (pCategory)
        {
            case PaintingCategory.PaintingCategory_Brush:
                mIconImage.color = ToColor(gameData.getBrushColor(pIndex));
                break;
            case PaintingCategory.PaintingCategory_Bucket:
                mIconImage.color = ToColor(gameData.getBucketColor(pIndex));
                break;
            case PaintingCategory.PaintingCategory_Sticker:
                mIconImage.sprite = Resources.Load<Sprite>(GameData.mStickerPath + gameData.getStickerIconName(pIndex));
                break;
        }
    }

    /// <summary>
    /// Only three parts are copied, as red, green and blue, so the icon's alpha is always 1.
    /// </summary>
    private static Color ToColor(Vector3 pColor)
    {
        return new Color(pColor.x, pColor.y, pColor.z);
    }

    private void brushItemClick(int pIndex)
    {
        mSelectObj.SetActive(pIndex == mIndex);
    }
}
