/*
 * Drives one painting category tab: it shows the selected sprite for the clicked category and the
 * normal sprite for every other one. A click dispatches this view's category on the shared click
 * signal. Every registered category view, including this one, receives that signal and sets its
 * own select flag by comparing categories. The tab starts unselected, so OnRegister shows the
 * normal sprite until the first click arrives.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using TabTale.Zenmenia;

public class GamePaintingCategoryView : GameView, IPointerClickHandler
{
    /// <summary>
    /// Shown while this tab's category is not the last one clicked.
    /// </summary>
    public Sprite mNormalSpr;
    public Sprite mSelectSpr;

    /// <summary>
    /// Taken from this object's Image in OnRegister, so it is null before registration and again
    /// after OnUnRegister.
    /// </summary>
    private Image mCategoryImage;
    private bool mIsSelect;

    public PaintingCategory mPaintingCategory;

    [Inject]
    public PaintingCategoryClickSigin paintingCategoryClickSigin{ get; set;}

    [Inject]
    public GameData gameData{ get; set;}

    protected override void OnRegister()
    {
        base.OnRegister();

        paintingCategoryClickSigin.AddListener(paintingCategoryClick);

        mCategoryImage = this.GetComponent<Image>();

        setCategoryImage();
    }

    protected override void OnUnRegister()
    {
        paintingCategoryClickSigin.RemoveListener(paintingCategoryClick);

        mNormalSpr = null;
        mSelectSpr = null;
        mCategoryImage = null;

        base.OnUnRegister();
    }

    private void paintingCategoryClick(PaintingCategory pPaintingCategory)
    {
        // The same signal reaches every tab, so exactly the tab whose category matches turns
        // selected and the rest revert to normal.
        if (pPaintingCategory == this.mPaintingCategory)
        {
            mIsSelect = true;
        }
        else
        {
            mIsSelect = false;
        }
        setCategoryImage();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Does not change the sprite itself; the change comes back through paintingCategoryClick
        // once the signal is dispatched.
        paintingCategoryClickSigin.Dispatch(this.mPaintingCategory);
    }

    private void setCategoryImage()
    {
        if (mIsSelect)
        {
            mCategoryImage.sprite = mSelectSpr;
        }
        else
        {
            mCategoryImage.sprite = mNormalSpr;
        }
    }
}
