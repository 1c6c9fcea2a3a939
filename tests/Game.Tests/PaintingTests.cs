using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintingTests
{
    /// <summary>
    /// Offset subtracted from the pointer's world point for line positions. Stamps are placed
    /// without it.
    /// </summary>
    static readonly Vector3 Nib = new Vector3(0.4f, -0.4f, 0);

    /// <summary>
    /// One frame of the fixed frame time. Pointer handling runs per frame, so every input change
    /// needs one.
    /// </summary>
    static void Frame() { EngineLoop.Frame(EngineLoop.FrameTime); }

    /// <summary>A tool with a content prefab for each colour; a content is its own cursor image.</summary>
    static Tool MakeTool(string name, Transform parent, Tool.ToolFeature feature, params Color[] colors)
    {
        GameObject go = Harness.Make(name, parent, typeof(RectTransform), typeof(Image));
        // AddComponent on an inactive object defers Awake until the SetActive(true) below, so the
        // tool wakes with its feature, factor and contents already set.
        go.SetActive(false);
        Tool tool = go.AddComponent<Tool>();
        tool.feature = feature;
        // Line width is the chosen size times this factor: size 1 gives 0.1 and size 3 gives 0.3,
        // as the tests assert.
        tool.lineThicknessFactor = 0.1f;
        for (int i = 0; i < colors.Length; i++)
        {
            GameObject content = Harness.Prefab("Painting/" + name + i, typeof(RectTransform), typeof(Image), typeof(Shadow), typeof(ToolContent));
            content.GetComponent<Image>().sprite = new Sprite();
            content.GetComponent<ToolContent>().value = colors[i];
            // The content's own Image is its cursor, so the cursor takes the content's sprite.
            content.GetComponent<ToolContent>().CursorImg = content.GetComponent<Image>();
            tool.contents.Add(content.transform);
        }
        go.SetActive(true);
        return tool;
    }

    static GameObject MakeButton(string name, Transform parent) { return Harness.Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)); }

    /// <summary>What the painting scene holds: two characters, a brush, a stamp and a bucket, two sizes,
    /// the trash dialog, undo and redo, the painting tabs, and the GameManager, which wakes last.</summary>
    static void BuildScreen()
    {
        Transform canvas = Harness.Make("Canvas_Painting", null, typeof(RectTransform), typeof(CanvasScaler)).transform;
        Camera camera = Harness.Make("ModelCamera", canvas, typeof(Camera)).GetComponent<Camera>();
        camera.orthographic = true;
        CharactersCanvas characters = Harness.Make("Characters", canvas, typeof(CharactersCanvas)).GetComponent<CharactersCanvas>();
        foreach (string name in new[] { "Bunny", "Bear" })
        {
            Transform character = Harness.Make(name, characters.transform).transform;
            Harness.Make("Body", Harness.Make("Parts", character).transform, typeof(SpriteRenderer), typeof(CharacterPart));
            // Characters start hidden. Opening the screen shows only the current one.
            character.gameObject.SetActive(false);
            characters.characters.Add(character);
        }
        Transform toolBar = Harness.Make("Tools", canvas).transform;
        Tool brush = MakeTool("Brush", toolBar, Tool.ToolFeature.Line, Color.red, Color.blue);
        // 4410 mono samples at 44100 Hz make a 0.1 s clip.
        MakeTool("Stamp", toolBar, Tool.ToolFeature.Stamp, Color.white).audioClip = AudioClip.Create("Stamp", 4410, 1, 44100, false, false);
        MakeTool("Bucket", toolBar, Tool.ToolFeature.Fill, Color.green, Color.yellow);
        Image[] sizes = new[] { 1f, 3f }.Select(v => Harness.Make("Size" + v, toolBar, typeof(RectTransform), typeof(Image), typeof(ThicknessSize)).GetComponent<Image>()).ToArray();
        // Only the second size is given a value; the first keeps its default, which the 0.1 line
        // width shows to be 1.
        sizes[1].GetComponent<ThicknessSize>().value = 3f;
        GameObject cursor = Harness.Make("Cursor", canvas, typeof(SpriteRenderer));
        Harness.Make("Icon", cursor.transform, typeof(SpriteRenderer));
        Harness.Make("Shadow", cursor.transform, typeof(SpriteRenderer));
        Harness.Make("UIEvents", canvas, typeof(UIEvents));
        GameObject dialog = Harness.Make("TrashConfirmDialog", canvas, typeof(RectTransform), typeof(ConfirmDialog));
        // Both buttons stay hidden until the trash dialog is shown.
        MakeButton("YesButton", dialog.transform).SetActive(false);
        MakeButton("NoButton", dialog.transform).SetActive(false);
        MakeButton("UndoButton", canvas);
        MakeButton("RedoButton", canvas);

        // The tests look this grid up by this exact name with GameObject.Find.
        Harness.Make("Gride - Category_Icons", canvas, typeof(RectTransform), typeof(GridLayoutGroup));
        foreach (PaintingCategory category in new[] { PaintingCategory.PaintingCategory_Brush, PaintingCategory.PaintingCategory_Bucket, PaintingCategory.PaintingCategory_Sticker })
        {
            GamePaintingCategoryView tab = Harness.Make(category.ToString(), canvas, typeof(Image), typeof(GamePaintingCategoryView)).GetComponent<GamePaintingCategoryView>();
            (tab.mPaintingCategory, tab.mNormalSpr, tab.mSelectSpr) = (category, new Sprite(), new Sprite());
            // Substring(17) removes the 17-character "PaintingCategory_" prefix. For example,
            // PaintingCategory_Brush gives "Dressup/Painting_Brush_Item_button".
            GameObject item = Harness.Prefab("Dressup/Painting_" + category.ToString().Substring(17) + "_Item_button", typeof(RectTransform), typeof(Image), typeof(Button), typeof(GameBrushItemView));
            Harness.Set(item.GetComponent<GameBrushItemView>(), "mIconImage", item.GetComponent<Image>());
            Harness.Set(item.GetComponent<GameBrushItemView>(), "mSelectObj", Harness.Make("Select", item.transform));
        }
        Harness.Make("PaintingPop", canvas, typeof(GamePaintingPopView));

        GameObject line = Harness.Prefab("Painting/Line", typeof(LineRenderer), typeof(Line));
        GameObject stamp = Harness.Prefab("Painting/Stamp", typeof(SpriteRenderer));
        // Every object the manager refers to is created before this call, since it wakes as soon
        // as it is made.
        Harness.Woken<GameManager>("GameManager", canvas, ("cursor", cursor), ("linePrefab", line), ("stampPrefab", stamp),
            ("drawingArea", Harness.Make("DrawingArea", canvas).transform),
            ("toolContentsParent", Harness.Make("ToolContents", canvas, typeof(RectTransform), typeof(GridLayoutGroup)).transform),
            ("currentTool", brush), ("currentThickness", sizes[0].GetComponent<ThicknessSize>()), ("thicknessSizeImages", sizes),
            ("drawingAreaImage", Harness.Make("Background", canvas, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()),
            ("scaleParent", toolBar.gameObject), ("bottomLeftAnchor", Harness.Make("BottomLeft", canvas)),
            ("viewRectPointTrans", Harness.Make("ViewCentre", canvas)), ("viewRectSize", new Vector2(400, 300)), ("modelCamera", camera),
            ("mCloseSpr", new Sprite()), ("mSaveSpr", new Sprite()), ("mSaveCloseImage", MakeButton("SaveClose", canvas).GetComponent<Image>()));
    }

    /// <summary>Starts the game and enters the painting screen with the first character. The
    /// statics are a fresh player's: the last test's screen went without being closed.</summary>
    static GameManager Open(Harness game)
    {
        Harness.Scene("PaintGame", BuildScreen);
        game.Start();
        // Without this reset, contents left by an earlier test would be counted as this player's.
        Character.currentCharacterIndex = 0;
        Area.charactersDrawingContents.Clear();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.PaintPage);
        // Two seconds lets the scene load finish before the manager is looked up.
        Harness.Run(2f);
        return Object.FindObjectOfType<GameManager>();
    }

    static UIEvents Events { get { return Object.FindObjectOfType<UIEvents>(); } }
    static Tool Find(string tool) { return GameObject.Find(tool).GetComponent<Tool>(); }

    /// <summary>The pointer comes over the drawing area, presses, passes the points and lets go.</summary>
    static void Stroke(params Vector2[] path)
    {
        Events.EnableGameManager();
        Input.SetMouseButton(0, true);
        foreach (Vector2 point in path)
        {
            Input.mousePosition = point;
            // One frame per point, so each point is sampled: three points give a line of three
            // positions.
            Frame();
        }
        Input.SetMouseButton(0, false);
        // The release frame ends the stroke. A stroke whose points never move leaves nothing
        // behind.
        Frame();
    }

    static Vector3 World(GameManager painting, Vector2 screen)
    {
        Vector3 point = painting.modelCamera.ScreenToWorldPoint(screen);
        // Drawn objects lie at z 0, so the camera's depth is dropped before comparing positions.
        point.z = 0;
        return point;
    }

    static Transform Contents(int character) { return Area.charactersDrawingContents[character].transform; }

    [Fact]
    public void OpeningMakesContentsForEachCharacterShowsTheCloseButtonTheToolsContentsAndTheCurrentCharacter()
    {
        using Harness game = new Harness();
        GameManager painting = Open(game);

        // One contents object per character, named after it. Only the current character's is
        // active, and it sits under the drawing area.
        Assert.Equal(new[] { "Bunny Contents", "Bear Contents" }, Area.charactersDrawingContents.Select(c => c.name));
        Assert.True(Contents(0).gameObject.activeSelf);
        Assert.False(Contents(1).gameObject.activeSelf);
        Assert.Same(painting.drawingArea, Contents(0).parent);
        Assert.True(GameObject.Find("Bunny") != null && GameObject.Find("Bear") == null);
        Assert.Same(painting.mCloseSpr, painting.mSaveCloseImage.sprite);
        Harness.Run(1f);
        // After a second the close image is pulsing between 1 and 1.2.
        Assert.InRange(painting.mSaveCloseImage.transform.localScale.x, 1f, 1.2f);

        // 5 = 2 brush + 1 stamp + 2 bucket contents, all moved under one parent. Only the current
        // tool's contents are active.
        Assert.Equal(5, painting.toolContentsParent.childCount);
        Tool brush = Find("Brush");
        Assert.All(Find("Bucket").contents, c => Assert.False(c.gameObject.activeSelf));
        Assert.All(brush.contents, c => Assert.True(c.gameObject.activeSelf && c.parent == painting.toolContentsParent));
        Assert.Same(brush.contents[0].GetComponent<ToolContent>(), painting.currentToolContent);
        // The selected tool is shown at 1.2 and the others at 1.
        Assert.Equal(Vector3.one * 1.2f, brush.transform.localScale);
        // A size image is white when the current tool uses sizes and gray when it does not.
        Assert.Equal(Color.white, painting.thicknessSizeImages[0].color);
        Assert.False(painting.cursor.activeSelf);

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        // Loading another scene empties the static contents list.
        Assert.Empty(Area.charactersDrawingContents);
    }

    [Fact]
    public void TheBrushDrawsAlongThePointerDropsAShortStrokeAndTheStampAndBucketPaint()
    {
        using Harness game = new Harness();
        GameManager painting = Open(game);

        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        LineRenderer line = Contents(0).GetChild(0).GetComponent<LineRenderer>();
        Assert.Equal(3, line.positionCount);
        Assert.Equal(World(painting, new Vector2(300, 200)) - Nib, line.GetPosition(2));
        Assert.Equal((Color.red, 1, 0.1f), (line.startColor, line.sortingOrder, line.startWidth));
        // Once something is drawn, the close image turns into the save image.
        Assert.Same(painting.mSaveSpr, painting.mSaveCloseImage.sprite);

        // A stroke that stays in place adds no child and uses up no sorting order.
        Stroke(new Vector2(100, 100), new Vector2(100, 100));
        Assert.Equal(1, Contents(0).childCount);
        Assert.Equal(1, Area.charactersDrawingContents[0].currentSortingOrder);

        Events.ToolClickEvent(Find("Stamp"));
        Stroke(new Vector2(400, 300));
        SpriteRenderer stamp = Contents(0).GetChild(1).GetComponent<SpriteRenderer>();
        Assert.Equal(World(painting, new Vector2(400, 300)), stamp.transform.position);
        Assert.Same(Find("Stamp").contents[0].GetComponent<Image>().sprite, stamp.sprite);
        Assert.Equal(2, stamp.sortingOrder);

        Events.ToolClickEvent(Find("Bucket"));
        Stroke(new Vector2(400, 300));
        // The bucket colours the background with its first content.
        Assert.Equal((Color.green, 3), (painting.drawingAreaImage.color, painting.drawingAreaImage.sortingOrder));
        Events.ToolClickEvent(Find("Brush"));
        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        Assert.Equal(4, Contents(0).GetChild(2).GetComponent<LineRenderer>().sortingOrder);
    }

    [Fact]
    public void PickingAToolAContentAndASizeChangesWhatIsDrawnAndTheCursorFollows()
    {
        using Harness game = new Harness();
        GameManager painting = Open(game);
        Tool brush = Find("Brush"), bucket = Find("Bucket");
        ThicknessSize big = painting.thicknessSizeImages[1].GetComponent<ThicknessSize>();

        Events.ToolClickEvent(bucket);
        Assert.Same(bucket, painting.currentTool);
        Assert.Equal((1f, 1.2f), (brush.transform.localScale.x, bucket.transform.localScale.x));
        Assert.True(bucket.contents.All(c => c.gameObject.activeSelf) && !brush.contents.Any(c => c.gameObject.activeSelf));
        // The bucket does not use sizes: its size images turn gray and a size click is ignored.
        Assert.Equal(Color.gray, painting.thicknessSizeImages[1].color);
        Events.ThicknessSizeEvent(big);
        Assert.NotSame(big, painting.currentThickness);

        Events.ToolClickEvent(brush);
        ToolContent blue = brush.contents[1].GetComponent<ToolContent>();
        Events.ToolContentClickEvent(blue);
        Events.ThicknessSizeEvent(big);
        // The selected content is shown at 1.2 and the other contents at 1.
        Assert.Equal((1, 1.2f, 1f), (brush.selectedContentIndex, blue.transform.localScale.x, brush.contents[0].localScale.x));
        Assert.Same(big, painting.currentThickness);
        Assert.Equal(Color.white, painting.thicknessSizeImages[1].color);

        Events.ChangeCursorToCurrentSprite();
        Assert.True(painting.cursor.activeSelf);
        // The cursor takes the content's sprite, and its Icon child takes the content's colour.
        Assert.Same(blue.CursorImg.sprite, painting.cursor.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(Color.blue, painting.cursor.transform.Find("Icon").GetComponent<SpriteRenderer>().color);
        Input.mousePosition = new Vector2(250, 250);
        Frame();
        Assert.Equal(World(painting, new Vector2(250, 250)), painting.cursor.transform.position);

        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        LineRenderer line = Contents(0).GetChild(0).GetComponent<LineRenderer>();
        Assert.Equal((Color.blue, 0.3f), (line.startColor, line.startWidth));
        Events.ChangeCursorToArrow();
        Assert.False(painting.cursor.activeSelf);
    }

    [Fact]
    public void UndoAndRedoStepThroughStrokesAndFillsANewStrokeDropsTheUndoneStepsARepeatedFillAddsNoneAndTrashClearsOnYes()
    {
        using Harness game = new Harness();
        GameManager painting = Open(game);
        Button undo = GameObject.Find("UndoButton").GetComponent<Button>(), redo = GameObject.Find("RedoButton").GetComponent<Button>();
        Assert.False(undo.interactable || redo.interactable);
        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        GameObject line = Contents(0).GetChild(0).gameObject;
        Events.ToolClickEvent(Find("Bucket"));
        Stroke(new Vector2(400, 300));
        // Filling again with the same colour adds no undo step.
        Stroke(new Vector2(400, 300));

        Events.UndoClickEvent();
        // Undoing the fill returns the background to white at sorting order -3. Only the line is
        // left to undo.
        Assert.Equal((Color.white, -3), (painting.drawingAreaImage.color, painting.drawingAreaImage.sortingOrder));
        Assert.True(line.activeSelf);
        Events.UndoClickEvent();
        Assert.False(line.activeSelf);
        Assert.False(undo.interactable);
        Events.RedoClickEvent();
        Events.RedoClickEvent();
        Assert.True(line.activeSelf);
        // The redone fill keeps order 2, because the repeated fill added no step.
        Assert.Equal((Color.green, 2), (painting.drawingAreaImage.color, painting.drawingAreaImage.sortingOrder));
        Assert.False(redo.interactable);

        // A stroke after an undo drops the undone steps.
        Events.UndoClickEvent();
        Events.UndoClickEvent();
        Events.ToolClickEvent(Find("Brush"));
        Stroke(new Vector2(300, 100), new Vector2(200, 150), new Vector2(100, 200));
        // The undone line is removed, not kept hidden, so only the new stroke remains.
        Assert.Equal(1, Contents(0).childCount);
        Assert.False(redo.interactable);
        line = Contents(0).GetChild(0).gameObject;

        Events.ShowTrashConfirmDialog();
        GameObject yes = GameObject.Find("YesButton");
        // No hides the dialog and keeps the drawing.
        Events.TrashConfirmDialogEvent(GameObject.Find("NoButton"));
        Assert.False(yes.activeSelf);
        Assert.True(line.activeSelf);
        Events.ShowTrashConfirmDialog();
        Events.TrashConfirmDialogEvent(yes);
        // Destroyed children only leave at the end of a frame, so childCount is read after one.
        Frame();
        Assert.Equal(0, Contents(0).childCount);
        Assert.Equal(Color.white, painting.drawingAreaImage.color);
        Assert.False(undo.interactable || yes.activeSelf);
    }

    [Fact]
    public void NextAndPreviousCharacterEachKeepTheirOwnDrawing()
    {
        using Harness game = new Harness();
        GameManager painting = Open(game);
        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        Events.ToolClickEvent(Find("Bucket"));
        Stroke(new Vector2(400, 300));

        // The next character brings its own contents, background and an empty undo history.
        Events.NextButtonClickEvent();
        Assert.Equal(1, Character.currentCharacterIndex);
        Assert.True(GameObject.Find("Bear") != null && GameObject.Find("Bunny") == null);
        Assert.False(Contents(0).gameObject.activeSelf);
        Assert.Equal(Color.white, painting.drawingAreaImage.color);
        Assert.False(GameObject.Find("UndoButton").GetComponent<Button>().interactable);
        Events.ToolClickEvent(Find("Brush"));
        Stroke(new Vector2(100, 100), new Vector2(200, 150), new Vector2(300, 200));
        Assert.Equal(1, Contents(1).childCount);

        Events.PreviousButtonClickEvent();
        Assert.Equal(0, Character.currentCharacterIndex);
        Assert.True(Contents(0).gameObject.activeSelf && !Contents(1).gameObject.activeSelf);
        Assert.Equal(1, Contents(0).childCount);
        Assert.Equal(Color.green, painting.drawingAreaImage.color);
        // Previous from the first character wraps round to the last.
        Events.PreviousButtonClickEvent();
        Assert.Equal(1, Character.currentCharacterIndex);
    }

    [Fact]
    public void APaintingTabShowsItsItemsAndSelectsTheFirst()
    {
        using Harness game = new Harness();
        Open(game);
        Transform grid = GameObject.Find("Gride - Category_Icons").transform;
        GamePaintingCategoryView bucketTab = GameObject.Find("PaintingCategory_Bucket").GetComponent<GamePaintingCategoryView>();
        GamePaintingCategoryView brushTab = GameObject.Find("PaintingCategory_Brush").GetComponent<GamePaintingCategoryView>();
        // A fixed cell size keeps the grid's placement below predictable.
        grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(50, 50);

        // Brush and bucket tabs list 24 items and the sticker tab 12. Each tab selects its first
        // item.
        foreach ((string tab, int count) in new[] { ("Brush", 24), ("Bucket", 24), ("Sticker", 12) })
        {
            GameObject.Find("PaintingCategory_" + tab).GetComponent<GamePaintingCategoryView>().OnPointerClick(null);
            Frame();
            Assert.Equal(count, grid.childCount);
            Assert.Equal("Painting_" + tab + "_0", grid.GetChild(0).name);
            Assert.True(grid.GetChild(0).Find("Select").gameObject.activeSelf);
            Assert.False(grid.GetChild(1).Find("Select").gameObject.activeSelf);
        }
        // The short sticker set is placed for its own height, not left where the taller set was.
        Assert.Equal(-700f * 1.5f, grid.localPosition.y, 3);
        Assert.Same(bucketTab.mNormalSpr, bucketTab.GetComponent<Image>().sprite);
        Assert.Same(brushTab.mNormalSpr, brushTab.GetComponent<Image>().sprite);
        GameObject.Find("PaintingCategory_Bucket").GetComponent<GamePaintingCategoryView>().OnPointerClick(null);
        Frame();
        Assert.Same(bucketTab.mSelectSpr, bucketTab.GetComponent<Image>().sprite);
        Color first = grid.GetChild(0).GetComponent<Image>().color;
        // Item colours come from GameData.getBucketColor as RGB; alpha is not compared.
        Assert.Equal(Harness.Get<GameData>().getBucketColor(0), new Vector3(first.r, first.g, first.b));

        // Clicking another item moves the selection to it.
        grid.GetChild(5).GetComponent<Button>().OnPointerClick(null);
        Assert.True(grid.GetChild(5).Find("Select").gameObject.activeSelf);
        Assert.False(grid.GetChild(0).Find("Select").gameObject.activeSelf);
    }
}
