/*
 * Fills the shared item grid when a painting category is clicked. The click signal selects a
 * category, and paintingCategoryClick picks that category's item count from game data, along with
 * a prefab path and a name prefix. GenerateCategoryItems first destroys the grid's current buttons
 * and then creates one prefab per index. It resizes the grid to fit and dispatches index 0 on the
 * brush item click signal. The eraser category and any unlisted value leave the grid unchanged.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using TabTale.Zenmenia;

public class GamePaintingPopView : GameView
{
    /// <summary>
    /// Resources paths, loaded with Resources.Load, for the item prefab of each category.
    /// </summary>
    private string BrushPrefabPath = "Dressup/Painting_Brush_Item_button";
    private string BucketPrefabPath = "Dressup/Painting_Bucket_Item_button";
    private string StickerPrefabPath = "Dressup/Painting_Sticker_Item_button";

    /// <summary>
    /// Each created item is named with its prefix plus its index, for example "Painting_Bucket_3".
    /// </summary>
    private string BrushItemName = "Painting_Brush_";
    private string BucketItemName = "Painting_Bucket_";
    private string StickerItemName = "Painting_Sticker_";

    [Inject]
    public PaintingCategoryClickSigin paintingCategoryClickSigin{ get; set;}

    [Inject]
    public GameData gameData{ get; set;}

    [Inject]
    public BrushItemClickSigin brushItemClickSigin{ get; set;}

    protected override void OnRegister()
    {
        base.OnRegister();

        paintingCategoryClickSigin.AddListener(paintingCategoryClick);
    }

    protected override void OnUnRegister()
    {
        paintingCategoryClickSigin.RemoveListener(paintingCategoryClick);
        base.OnUnRegister();
    }

    private void GenerateCategoryItems(TabTale.Zenmenia.PaintingCategory pCategory, int pItemsCount , string pItemPrefabPath , string pItemName)
    {		
        // The grid is looked up by its object name on every call, so it must exist in the scene
        // whenever a category is clicked.
        GridLayoutGroup go_grid = GameObject.Find("Gride - Category_Icons").GetComponent<GridLayoutGroup>();
        Button[] btns = go_grid.transform.GetComponentsInChildren<Button>();
        if (btns.Length > 0)
        {
            for(int i=0;i<btns.Length;i++)
            {
                // A button that sits inside a prefab root under the grid is removed together with
                // that root, which keeps an empty wrapper from being left in the layout.
                if (btns[i].transform.parent != go_grid.transform)
                {
                    Destroy(btns[i].transform.parent.gameObject);
                }
                else
                {
                    Destroy(btns[i].gameObject);
                }
            }
        }
        
        for (int i = 0; i < pItemsCount; i++)
        {
            GameObject itemPrefab = Resources.Load(pItemPrefabPath, typeof(GameObject)) as GameObject;
            GameObject go_item = Instantiate(itemPrefab);
            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is reset to one on the next line.
            go_item.transform.SetParent(go_grid.transform);
            go_item.transform.localScale = Vector3.one;

            go_item.name = pItemName + i.ToString();

            // The item receives its category and index; GameBrushItemView is used for every
            // category, so each of the three prefabs needs that component in its hierarchy.
            go_item.GetComponentInChildren<GameBrushItemView>().Init(pCategory, i);

        }

        RectTransform rect = go_grid.GetComponent<RectTransform>();
        // Total column height is the number of cells plus the gaps between them; for example, 8
        // items with a cell height of 100 and spacing of 10 give 800 + 70 = 870.
        float height = pItemsCount * go_grid.cellSize.y + (pItemsCount - 1) * go_grid.spacing.y;
        // With the 870 example the grid grows to 870 and moves down by 1305; shorter sets use 700
        // and move down by 1050. With zero items the formula gives minus one spacing, so the 700
        // branch applies.
        if (height > 700)
        {
            rect.SetHeight(height);
            rect.localPosition = Vector3.down * rect.GetHeight() * 1.5f;
        }
        else
        {
            rect.SetHeight(700);
            // Placed by the same rule, so a taller set's offset does not stay.
            rect.localPosition = Vector3.down * rect.GetHeight() * 1.5f;
        }

        // After rebuilding, index 0 is sent to brush item listeners; an empty set sends nothing.
        if (pItemsCount > 0)
        {
            brushItemClickSigin.Dispatch(0);
        }

    }

    private void paintingCategoryClick(PaintingCategory pPaintingCategory)
    {
        // Only brush, bucket and sticker rebuild the grid, so selecting the eraser keeps the
        // previous category's items on screen.
        switch (pPaintingCategory)
        {
            case PaintingCategory.PaintingCategory_Brush:
                GenerateCategoryItems(pPaintingCategory, this.gameData.getBrushNumber(), this.BrushPrefabPath, this.BrushItemName);
                break;
            case PaintingCategory.PaintingCategory_Bucket:
                GenerateCategoryItems(pPaintingCategory, this.gameData.getBucketNumber(), this.BucketPrefabPath, this.BucketItemName);
                break;
            case PaintingCategory.PaintingCategory_Sticker:
                GenerateCategoryItems(pPaintingCategory, this.gameData.getStickerNumber(), this.StickerPrefabPath, this.StickerItemName);
                break;
            case PaintingCategory.PaintingCategory_Eraser:
                break;
            default:
                break;
        }
    }
}
