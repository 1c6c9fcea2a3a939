/*
 * Runs a Unity drawing screen. Each frame it moves a cursor to the pointer, projected through
 * modelCamera. While the pointer is over a drawable area, a press starts the current tool's
 * feature (a Line stroke fed one nib point per frame, a single Stamp sprite, or a background Fill
 * colour) and a release ends it. Each new stroke, stamp or fill belongs to the DrawingContents at
 * Character.currentCharacterIndex and is added to that object's History with a sorting order above
 * earlier work. OnEnable builds one DrawingContents per character before Init wires up tools,
 * cursor, thickness and the current character, and OnDisable destroys those contents so the next
 * enable rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

[DisallowMultipleComponent]
public class GameManager : GameView
{
    static public bool canDraw = true;

    public GameObject cursor;
    public GameObject linePrefab;
    public GameObject stampPrefab;
    public Sprite arrowSprite;
    [HideInInspector]
    public Sprite currentCursorSprite;
    [HideInInspector]
    public Sprite currentCursorIconSprite;
    [HideInInspector]
    public Sprite currentCursorShadowSprite;

    private Line currentLine;

    public Transform drawingArea;
    public Transform toolContentsParent;
    public Tool currentTool;
    [HideInInspector]
    public Tool[] tools;
    [HideInInspector]
    public ToolContent currentToolContent;
    public ThicknessSize currentThickness;
    public Image [] thicknessSizeImages;

    static public bool interactable = false; // True when touch input type is over a drawable area
    static public bool clickDownOnDrawArea = false;
    private Vector3 cursorDefaultSize;
    private Vector3 cursorClickSize;
    /// <summary>
    /// World-space shift from the pointer to the drawing tip; subtracting it moves the tip 0.4 left
    /// and 0.4 up, so a pointer at (1, 1, 0) draws at (0.6, 1.4, 0).
    /// </summary>
    private Vector3 Nib_Offset = new Vector3(0.4f, -0.4f, 0);
    /// <summary>
    /// Looked up by type in OnEnable and shared through the static field by every GameManager.
    /// </summary>
    public static UIEvents uiEvents;
	public SpriteRenderer drawingAreaImage;
    public GameObject scaleParent;

    [Inject]
    public TabTale.Zenmenia.GameData gameData { set; get; }
    [Inject]
    public SoundManager soundManager{ get; set;}

    /// <summary>
    /// Background colour and its sorting order per character index; rebuilt empty by each Init and
    /// emptied again by CleanCurrentCharacterScreen, so a missing key reads as white with order -3.
    /// </summary>
    private Dictionary<int,ColorInfo> BgColors;

    /// <summary>
    /// Pairs the fill colour applied to the drawing area with the sorting order it was drawn at.
    /// </summary>
    public struct ColorInfo
    {
        public ColorInfo(Color c,int order)
        {
            color = c;
            CurrentOrder = order;
        }
        public Color color;
        public int CurrentOrder;
    }

	public GameObject bottomLeftAnchor;
	public Vector2 viewRectSize;
	public GameObject viewRectPointTrans;
	public Camera modelCamera;

	/// <summary>
	/// The viewport is fitted once per Start, not on each enable.
	/// </summary>
	void Start ()
	{
		InitModelCameraViewportRect();
	}

	/// <summary>
	/// Places modelCamera's viewport over a canvas-space rectangle of size viewRectSize centred on
	/// viewRectPointTrans, measured from bottomLeftAnchor.
	/// </summary>
	private void InitModelCameraViewportRect()
	{
		RectTransform canvasRect = GetComponentInParent<CanvasScaler> ().GetComponent<RectTransform>();
		if (canvasRect == null)
		{
			Debug.LogError("Parent Size Not Get !");
			return;
		}

		float canvasWidth = canvasRect.rect.width;
		float canvasHeight = canvasRect.rect.height;

		Vector3 modelCameraPointInCanvas = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);

		// Viewport size is a fraction of the canvas; with a 1920x1080 canvas and viewRectSize
		// (960, 540) both factors are 0.5.
		float modelCameraViewRectXFactor = viewRectSize.x/canvasWidth;
		float modelCameraViewRectYFactor = viewRectSize.y/canvasHeight;

		// Origin is the centre minus half the size, clamped at zero and divided by canvas size; a
		// centre at (960, 540) gives (960 - 480) / 1920 = 0.25 and (540 - 270) / 1080 = 0.25, so
		// the rect becomes (0.25, 0.25, 0.5, 0.5).
		float modelCameraViewRectStartXFactor = Mathf.Clamp(modelCameraPointInCanvas.x - viewRectSize.x*0.5f,0,float.MaxValue) / canvasWidth;
		float modelCameraViewRectStartYFactor = Mathf.Clamp(modelCameraPointInCanvas.y-viewRectSize.y*0.5f,0,float.MaxValue)/canvasHeight;

		modelCamera.rect = new Rect(modelCameraViewRectStartXFactor,modelCameraViewRectStartYFactor,modelCameraViewRectXFactor,modelCameraViewRectYFactor);
	}

    /// <summary>
    /// mCanPainting is raised first so Update starts drawing the cursor again after a disable.
    /// </summary>
    private void OnEnable()
    {
        mCanPainting = true;
        mSaveCloseImage.sprite = mCloseSpr;
        uiEvents = FindObjectOfType<UIEvents>();

        // Drawing contents must exist before Init, because LoadCurrentCharacter inside it
        // activates the entry at the current index.
        InstantiateDrawingContents ();
        Init ();
    }

    /// <summary>
    /// Returns the screen to its unsaved state, and the close sprite shows until the first press
    /// calls SetCanSavePainting.
    /// </summary>
    private void Init()
    {
        gameData.CanSavePainting = false;
        mSaveCloseImage.sprite = mCloseSpr;
        showSaveBtn();
        BgColors = new Dictionary<int, ColorInfo>();
        // FindObjectsOfType returns only active Tool objects, so an inactive tool gets no content
        // buttons from InstantiateToolsContents.
        tools = FindObjectsOfType<Tool>();
        // The click size is derived from whatever scale the cursor has now; a default of (1.2,
        // 1.2, 1) gives a click size of (1, 1, 0.833).
        cursorDefaultSize = cursor.transform.localScale;
        cursorClickSize = cursorDefaultSize / 1.2f;
        interactable = false;
        clickDownOnDrawArea = false;
        ChangeCursorToArrow();
        
        if (currentTool != null)
        {
            currentTool.EnableSelection();
        }

        // Contents are rebuilt before being shown, because ShowCurrentToolContents reads the new
        // instances that InstantiateToolsContents stores back into each tool's contents list.
        InstantiateToolsContents();
        ShowCurrentToolContents();

        LoadCurrentCharacter();
        initThickness();
        drawingAreaImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Order per frame: the cursor follows the pointer even when not interactable, then keys and
    /// pointer presses are handled only over a drawable area with a tool chosen.
    /// </summary>
    void Update()
    {
        if (!mCanPainting)
            return;
        
        DrawCursor(GetCurrentPlatformClickPosition());

        if (!interactable)
            return;

        if (currentTool == null)
            return;

        // HandleInput can clear interactable on mouse-up, but UseFeature still runs this frame
        // because the check was already passed, so the release reaches FeatureOnClickReleased.
        HandleInput ();
        UseFeature ();
    }

    /// <summary>
    /// Routes a press to the matching feature handler; any feature value other than Line, Stamp or
    /// Fill does nothing.
    /// </summary>
    private void FeatureOnClickBegan()
    {
        switch (currentTool.feature)
        {
            case Tool.ToolFeature.Line:
            {
                LineFeatureOnClickBegan ();
            }
            break;

            case Tool.ToolFeature.Stamp:
            {
                StampFeatureOnClickBegan ();
            }
            break;

            case Tool.ToolFeature.Fill:
            {
                FillFeatureOnClickBegan ();
            }
            break;

            default: break;
        }
    }

    /// <summary>
    /// Mirrors FeatureOnClickBegan for the release, so each begin handler has its own end handler.
    /// </summary>
    private void FeatureOnClickReleased()
    {
        switch (currentTool.feature)
        {
            case Tool.ToolFeature.Line:
            {
                LineFeatureOnClickReleased ();
            }
            break;

            case Tool.ToolFeature.Stamp:
            {
                StampFeatureOnClickReleased ();
            }
            break;

            case Tool.ToolFeature.Fill:
            {
                FillFeatureOnClickReleased ();
            }
            break;

            default: break;
        }
    }
    /// <summary>
    /// Runs on every press but acts only on the first one after Init: it sets the save flag,
    /// switches the button to the save sprite and replays its pop-in.
    /// </summary>
    private void SetCanSavePainting()
    {
        if (!gameData.CanSavePainting)
        {
            gameData.CanSavePainting = true;
            mSaveCloseImage.sprite = mSaveSpr;
            showSaveBtn();
        }
    }

    private void showSaveBtn()
    {
        // Cancelling first stops the endless ping-pong tween from fighting the new scale-in.
        LeanTween.cancel(mSaveCloseImage.gameObject);
        mSaveCloseImage.gameObject.transform.localScale = Vector3.zero;
        // Scales from zero to full size over one second with an elastic ease, then hands over to
        // PingpongAnim.
        LeanTween.scale(mSaveCloseImage.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
    }

    private void PingpongAnim()
    {
        mSaveCloseImage.gameObject.transform.localScale = Vector3.one;
        // Loops the scale between 1 and 1.2, one second each way, until showSaveBtn cancels it.
        LeanTween.scale(mSaveCloseImage.gameObject, Vector3.one * 1.2f, 1f).setLoopPingPong();
    }

    /// <summary>
    /// On mobile only the first touch counts; elsewhere only the left mouse button is used.
    /// </summary>
    void UseFeature()
    {
        if (Application.isMobilePlatform)
        {
            if (Input.touchCount != 0)
            {
                Touch touch = Input.GetTouch(0);
                
                if (touch.phase == TouchPhase.Began)
                {
                    SetCanSavePainting();
                    FeatureOnClickBegan ();
                }
                else if(touch.phase == TouchPhase.Ended)
                {
                    FeatureOnClickReleased ();
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                SetCanSavePainting();
                FeatureOnClickBegan ();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                FeatureOnClickReleased ();
            }
        }

        // While a stroke is open, one nib point is appended every frame, including the frame it
        // began.
        if (currentTool.feature == Tool.ToolFeature.Line)
        {
            if (currentLine != null)
            {
                currentLine.AddPoint(GetCurrentToolNibPos());
            }
        }
    }
    
    /// <summary>
    /// Hides every character and destroys every DrawingContents, then empties the list so the next
    /// OnEnable finds a count of 0 and rebuilds them.
    /// </summary>
    private void OnDisable()
    {
        foreach (Transform character in CharactersCanvas.instance.characters)
        {
            if (character != null)
            {
                character.gameObject.SetActive(false);
            }
        }

        foreach (DrawingContents contents in Area.charactersDrawingContents)
        {
            if (contents != null)
            {
                // This always cleans the entry at currentCharacterIndex, once per non-null entry;
                // every entry's contents go with the list cleared below.
                CleanCurrentCharacterScreen();
                contents.gameObject.SetActive(false);
                drawingAreaImage.gameObject.SetActive(false);
                Destroy(contents.gameObject);
            }
        }
        
        if (Area.charactersDrawingContents != null)
        {
            Area.charactersDrawingContents.Clear();
        }
    }
    
    /// <summary>
    /// Arrow keys switch characters only on non-mobile platforms.
    /// </summary>
    void HandleInput()
    {
        if (!Application.isMobilePlatform)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                NextCharacter();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                PreviousCharacter();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the button ends interaction until other code sets interactable again.
            interactable = false;
        }
    }

    private Vector3 GetCurrentToolNibPos()
    {
        return (GetCurrentPlatformClickPosition() - Nib_Offset);
    }

    /// <summary>
    /// Reads the first touch or the mouse in screen space and converts it through modelCamera; on
    /// mobile with no touch it converts screen (0, 0).
    /// </summary>
    private Vector3 GetCurrentPlatformClickPosition()
    {
        Vector3 clickPosition = Vector3.zero;

        if (Application.isMobilePlatform)
        {
            if (Input.touchCount != 0)
            {
                clickPosition = Input.GetTouch(0).position;
            }
        }
        else
        {
            clickPosition = Input.mousePosition;
        }
		clickPosition = modelCamera.ScreenToWorldPoint(clickPosition);
		// Flattened to z = 0 so the cursor, strokes and stamps share one plane.
		clickPosition.z = 0;
        return clickPosition;
    }

    /// <summary>
    /// Starts a stroke under the current character's contents, gives it the next sorting order,
    /// records it in History and applies the tool's material, dot sprite, colour and width.
    /// </summary>
    void LineFeatureOnClickBegan()
    {
        SetCursorClickSize ();

        GameObject go = Instantiate(linePrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(Area.charactersDrawingContents[Character.currentCharacterIndex].transform);
        go.name = "Line";
        currentLine = go.GetComponent<Line>();
        
        //Increase currentSortingOrder
        Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder++;
        
        // A stroke must sit above the latest fill or part: with currentSortingOrder 3 and
        // lastPartSortingOrder 7, the increment gives 4, which is ≤ 7, so the order becomes 8.
        if (Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder <= Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder)
        {
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder + 1;
        }
        
        //Add to history pool
        History.Element HElement = new History.Element();
        HElement.transform = go.transform;
        HElement.type = History.Element.EType.Object;
        HElement.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
        Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(HElement);

        currentLine.SetSortingOrder(Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder);
        currentLine.SetMaterial(currentTool.drawMaterial);
        currentLine.SetDotSprite (currentTool.lineDotSprite);
		currentLine.createPaintLines = currentTool.createPaintLines;
        currentLine.SetDotScaleFactors(currentTool.lineDotScaleFactor);

        if (currentToolContent != null)
        {
            currentLine.SetColor(currentToolContent.value);
        }
        if(currentThickness != null)
            currentLine.SetWidth(currentThickness.value * currentTool.lineThicknessFactor,currentThickness.value * currentTool.lineThicknessFactor);
    }

    /// <summary>
    /// When the tool makes no dots, a stroke with two points or fewer is taken back: the order
    /// drops by one, its History entry is removed and the object is destroyed.
    /// </summary>
    void LineFeatureOnClickReleased()
    {
        if (currentLine != null && !currentTool.createLineDots && currentLine.GetPointsCount() <= 2)
        {
            // The decrement is by one, so an order of 8 becomes 7 even when the increment had
            // jumped it from 3.
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder--;

            //Remove From History
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().RemoveLastElement();

            Destroy(currentLine.gameObject);
        }
        SetCursorDefaultSize ();
		// Clearing the reference stops UseFeature adding points to this stroke.
		currentLine = null;
    }

    /// <summary>
    /// Places one stamp at the pointer itself (no nib offset), tilted by a random whole number of
    /// degrees from -15 to 14, and records it like a stroke.
    /// </summary>
    void StampFeatureOnClickBegan()
    {
        SetCursorClickSize ();
        soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
        
        GameObject go = Instantiate(stampPrefab, GetCurrentPlatformClickPosition(), Quaternion.identity);
        go.name = "Stamp";
        go.transform.SetParent(Area.charactersDrawingContents[Character.currentCharacterIndex].transform);
        // Random.Range with int arguments excludes the upper bound, so 15 is never chosen.
        go.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-15, 15)));
        
        //Increase currentSortingOrder
        Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder++;
        // Same rule as for lines: the stamp's order is raised past lastPartSortingOrder when it
        // would not be above it.
        if (Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder <= Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder)
        {
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder + 1;
        }
        
        //Add to history pool
        History.Element HElement = new History.Element();
        HElement.transform = go.transform;
        HElement.type = History.Element.EType.Object;
        HElement.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
        Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(HElement);
        
        SpriteRenderer stampImage = go.GetComponent<SpriteRenderer>();

        if (stampImage != null)
        {
            if (currentTool.audioClip != null)
            {
                CommonUtil.PlayOneShotClipAt(currentTool.audioClip, Vector3.zero, 1f);
            }

            // The stamp copies the sprite of the selected content's cursor image, so
            // currentToolContent must be set and have a CursorImg.
            stampImage.sprite = currentToolContent.CursorImg.sprite;
            stampImage.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
        }
    }

    void StampFeatureOnClickReleased()
    {
        SetCursorDefaultSize ();
    }

    /// <summary>
    /// Recolours the drawing area background; pressing again with the same colour adds no History
    /// entry and changes no order.
    /// </summary>
    void FillFeatureOnClickBegan()
    {
        SetCursorClickSize ();

        // Editor-only green debug line from the click point to the world origin.
        Debug.DrawLine(GetCurrentPlatformClickPosition(), Vector2.zero, Color.green);
        
        if (drawingAreaImage.color != currentToolContent.value)
        {
            drawingAreaImage.color = currentToolContent.value;

            //Increase currentSortingOrder
            drawingAreaImage.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder + 1;
            Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder = drawingAreaImage.sortingOrder;
            
            // Remembers this character's colour and order so switching characters can restore them
            // through getBgColor and getBgColorCurrOrder.
            setBgcolor(Character.currentCharacterIndex,new ColorInfo(currentToolContent.value,drawingAreaImage.sortingOrder));

            
            //Add to history pool
            History.Element HElement = new History.Element();
            HElement.transform = drawingAreaImage.transform;
            HElement.type = History.Element.EType.BgColor;
            HElement.color = currentToolContent.value;
            HElement.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder + 1;
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(HElement);
        }
    }

    void FillFeatureOnClickReleased()
    {
        SetCursorDefaultSize ();
    }

    /// <summary>
    /// Moves the cursor even while it is hidden, so it is already in place when shown.
    /// </summary>
    void DrawCursor(Vector3 clickPosition)
    {
        if (cursor == null)
            return;

        cursor.transform.position = clickPosition;
    }

    public void SetCursorDefaultSize()
    {
        cursor.transform.localScale = cursorDefaultSize;
    }

    public void SetCursorClickSize()
    {
        cursor.transform.localScale = cursorClickSize;
    }

    public void SetCursorSprite(Sprite sprite)
    {
        cursor.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Hides the cursor object rather than swapping its sprite.
    /// </summary>
    public void ChangeCursorToArrow()
    {
        cursor.SetActive(false);
    }

    /// <summary>
    /// Shows the cursor with the selected content's sprites. It needs children named Icon and
    /// Shadow with SpriteRenderers and a set currentToolContent, whose value tints the icon.
    /// </summary>
    public void ChangeCursorToCurrentSprite()
    {
        if (!mCanPainting)
            return;

        if (currentTool == null)
            return;

        cursor.SetActive(true);
        cursor.GetComponent<SpriteRenderer>().sprite = currentCursorSprite;
        cursor.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = currentCursorIconSprite;
        cursor.transform.Find("Icon").GetComponent<SpriteRenderer>().color = currentToolContent.value;
        cursor.transform.Find("Shadow").GetComponent<SpriteRenderer>().sprite = currentCursorShadowSprite;
        cursor.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, currentTool.cursorRotation));
    }

    /// <summary>
    /// Same selection pass as initThickness, guarded against no current content and a null image
    /// array.
    /// </summary>
    public void ChangeThicknessSizeColor()
    {
        if (currentToolContent == null)
        {
            Debug.Log("currentToolContent is undefined");
            return;
        }
        if(thicknessSizeImages != null)
        {
            foreach (Image image in thicknessSizeImages)
            {
                // Images are matched by GameObject instance ID, so only the image on the same
                // object as currentThickness is marked selected.
                if (image.gameObject.GetInstanceID() == currentThickness.gameObject.GetInstanceID())
                    image.GetComponent<ThicknessSize>().EnableSelection();
                else
                    image.GetComponent<ThicknessSize>().DisableSelection();
            }
        }
    }

    /// <summary>
    /// Thickness buttons are enabled only while the current tool draws lines.
    /// </summary>
    public void checkThicknessEnable()
    {
        foreach (Image image in thicknessSizeImages)
        {
                image.GetComponent<ThicknessSize>().IsEnable(currentTool.feature == Tool.ToolFeature.Line);
        }
    }

    public void initThickness()
    {
        foreach (Image image in thicknessSizeImages)
        {
            if (image.gameObject.GetInstanceID() == currentThickness.gameObject.GetInstanceID())
                image.GetComponent<ThicknessSize>().EnableSelection();
            else
                image.GetComponent<ThicknessSize>().DisableSelection();
        }

    }

    /// <summary>
    /// Moves the selection mark from the old thickness to the new one; currentThickness must
    /// already be set.
    /// </summary>
    public void setThicknessSize(ThicknessSize pThicknessSize)
    {
        currentThickness.DisableSelection();
        currentThickness = pThicknessSize;
        currentThickness.EnableSelection();
    }

    /// <summary>
    /// Runs only when no contents exist yet and there are characters. For each non-null character
    /// it builds an inactive contents object with a History, parented to drawingArea, and copies
    /// each coloured part's colour and sorting order.
    /// </summary>
    void InstantiateDrawingContents()
    {
        if (Area.charactersDrawingContents.Count == 0 && CharactersCanvas.instance.characters.Count != 0)
        {
            foreach (Transform characterTransform in CharactersCanvas.instance.characters)
            {
                if (characterTransform == null)
                    continue;

                GameObject go = new GameObject(characterTransform.name + " Contents");
                go.layer = LayerMask.NameToLayer("PaintingDefault");
                DrawingContents dContents = go.AddComponent(typeof(DrawingContents)) as DrawingContents;
                go.AddComponent(typeof(History));
                go.transform.SetParent(drawingArea);
                go.transform.position = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.SetActive(false);

                Transform parts = characterTransform.Find("Parts");
                if (parts != null)
                {
                    foreach (Transform part in parts)
                    {
                        if (part.GetComponent<CharacterPart>() != null && part.GetComponent<SpriteRenderer>() != null)
                        {
                            // Part names must be unique within one Parts object, because
                            // Dictionary.Add throws on a repeated key.
                            dContents.characterPartsColors.Add(part.name, part.GetComponent<SpriteRenderer>().color);
                            dContents.characterPartsSortingOrder.Add(part.name, part.GetComponent<SpriteRenderer>().sortingOrder);
                        }
                    }
                }
                
                Area.charactersDrawingContents .Add(dContents);
            }
        }
    }

    /// <summary>
    /// Rebuilds the content buttons from scratch: existing children are destroyed and each tool's
    /// templates are instantiated again under toolContentsParent.
    /// </summary>
    public void InstantiateToolsContents()
    {
        if (toolContentsParent == null)
        {
            Debug.Log("toolContentsParent is undefined");
            return;
        }

        //Destroy tool contents
        foreach (Transform child in toolContentsParent)
        {
            // Destroy is deferred to the end of the frame, so the old children still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }

        //Instantiate tool contents

        foreach (Tool tool in tools)
        {
            for (int i=0; i<tool.contents.Count; i++)
            {
                if (tool.contents[i] == null)
                    continue;

                if (tool.contents[i].GetComponent<ToolContent>() == null)
                    continue;

                // The slot is reset to its template before copying, so repeated calls copy the
                // template rather than the previous instance.
                tool.contents [i] = tool.initContents [i];

                GameObject go = Instantiate(tool.contents[i].gameObject, Vector3.zero, Quaternion.identity);

                go.name = tool.contents[i].name;
                go.transform.SetParent (toolContentsParent);
                go.transform.localScale = Vector3.one;
                go.SetActive(false);

                if (currentTool != null)
                {
                    // Shadow visibility follows the current tool's setting for every tool's
                    // buttons, and each button needs a Shadow component.
                    if (currentTool.enableContentsShadow)
                    {
                        go.GetComponent<Shadow>().enabled = true;
                    }
                    else
                    {
                        go.GetComponent<Shadow>().enabled = false;
                    }

                    if (currentTool.GetInstanceID() == tool.GetInstanceID())
                    {
                        go.SetActive(true);
                    }
                }

                // From here on the tool's contents list holds the live button, while initContents
                // keeps the template.
                tool.contents[i] = go.transform;
            }
        }
    }

    /// <summary>
    /// Activates the current tool's buttons and sizes the grid to that tool. It also makes the
    /// button at selectedContentIndex the current content and, unless the tool is its own cursor,
    /// takes the cursor sprites from it.
    /// </summary>
    public void ShowCurrentToolContents()
    {
        if (currentTool == null)
        {
            Debug.Log("Current tool is undefined");
            return;
        }

        if (toolContentsParent == null)
            return;

        GridLayoutGroup glp = toolContentsParent.GetComponent<GridLayoutGroup>();
        glp.cellSize = currentTool.sliderContentsCellSize;
        glp.spacing = currentTool.sliderContentsSpacing;

        for (int i = 0; i < currentTool.contents.Count; i++)
        {
            if (currentTool.contents[i] == null)
                continue;

            if (currentTool.contents[i].GetComponent<ToolContent>() == null)
                continue;

            currentTool.contents[i].gameObject.SetActive(true);
            ToolContent tContent = currentTool.contents[i].GetComponent<ToolContent>();

            if (currentTool.enableContentsShadow)
            {
                currentTool.contents[i].GetComponent<Shadow>().enabled = true;
            }
            else
            {
                currentTool.contents[i].GetComponent<Shadow>().enabled = false;
            }
                
            if (currentTool.selectedContentIndex == i)
            {
                tContent.EnableSelection();

                if (!currentTool.useAsCursor)
                {
                    // Each missing cursor image clears its sprite, so a previous content's sprite
                    // is not carried over.
                    if (currentTool.contents[i].GetComponent<ToolContent>().CursorImg != null)
                    {
                        currentCursorSprite = currentTool.contents[i].GetComponent<ToolContent>().CursorImg.sprite;
                    }
                    else
                    {
                        currentCursorSprite = null;
                    }

                    if (currentTool.contents[i].GetComponent<ToolContent>().CursorIconImg != null)
                    {
                        currentCursorIconSprite = currentTool.contents[i].GetComponent<ToolContent>().CursorIconImg.sprite;
                    }
                    else
                    {
                        currentCursorIconSprite = null;
                    }

                    if (currentTool.contents[i].GetComponent<ToolContent>().CursorShadowImg != null)
                    {
                        currentCursorShadowSprite = currentTool.contents[i].GetComponent<ToolContent>().CursorShadowImg.sprite;
                    }
                    else
                    {
                        currentCursorShadowSprite = null;
                    }
                }

                currentToolContent = tContent;
            }
        }
		checkThicknessEnable();
        // Puts the content list back at local y 0.
        toolContentsParent.localPosition = new Vector3(toolContentsParent.localPosition.x,0, toolContentsParent.localPosition.z);
    }

    /// <summary>
    /// Applies the stored order for the current character, or -3 when none is stored.
    /// </summary>
    public void SetCharacterOrder()
    {
        if (CharactersCanvas.instance.characters == null)
        {
            return;
        }
        drawingAreaImage.sortingOrder = getBgColorCurrOrder(Character.currentCharacterIndex);
    }

    public void SetCharacterOrderColor()
    {
        drawingAreaImage.color = getBgColor(Character.currentCharacterIndex);
    }

    /// <summary>
    /// Does nothing for an index outside the character list; otherwise restores background, shows
    /// the character and its contents, and refreshes the undo/redo buttons from its History.
    /// </summary>
    public void LoadCurrentCharacter()
    {
        if (CharactersCanvas.instance.characters == null)
        {
            return;
        }
        
        if (Character.currentCharacterIndex < 0 || Character.currentCharacterIndex >= CharactersCanvas.instance.characters.Count)
        {
            return;
        }

        SetCharacterOrder();
        SetCharacterOrderColor();

        CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(true);
        
        Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(true);
        Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().CheckUnDoRedoButtonsStatus();
    }

    /// <summary>
    /// Hides the current character and its contents, then wraps forward; with 3 characters, index 2
    /// goes to 0.
    /// </summary>
    public void NextCharacter()
    {
        if (CharactersCanvas.instance.characters == null)
        {
            return;
        }
        
        CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(false);
        Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(false);
        
        if ( Character.currentCharacterIndex + 1 >= CharactersCanvas.instance.characters.Count)
        {
            Character.currentCharacterIndex = 0;
        }
        else
        {
            Character.currentCharacterIndex++;
        }

        LoadCurrentCharacter();
    }

    /// <summary>
    /// Wraps backward; with 3 characters, index 0 goes to 2.
    /// </summary>
    public void PreviousCharacter()
    {
        if (CharactersCanvas.instance.characters == null)
        {
            return;
        }
        
        CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(false);
        Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(false);
        
        if ( Character.currentCharacterIndex - 1 < 0)
        {
            Character.currentCharacterIndex = CharactersCanvas.instance.characters.Count - 1;
        }
        else
        {
            Character.currentCharacterIndex--;
        }

        LoadCurrentCharacter();
    }

    public void HideToolContents(Tool tool)
    {
        if (tool == null)
            return;
        
        foreach (Transform content in tool.contents)
        {
            if (content != null)
            {
                content.gameObject.SetActive(false);
            }
        }
    }

    public void ShowToolContents(Tool tool)
    {
        if (tool == null)
            return;
        
        foreach (Transform content in tool.contents)
        {
            if (content != null)
            {
                content.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Wipes the current character's drawing: clears its History, destroys every stroke and stamp,
    /// returns parts to their initial colour and order, and resets both sorting counters to 0.
    /// </summary>
    public void CleanCurrentCharacterScreen()
    {
        if (Area.charactersDrawingContents[Character.currentCharacterIndex] == null)
        {
            return;
        }

        Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().CleanPool();
        
        foreach (Transform go in Area.charactersDrawingContents[Character.currentCharacterIndex].transform)
        {
            Destroy(go.gameObject);
        }
        
        Transform characterParts = CharactersCanvas.instance.characters[Character.currentCharacterIndex].Find("Parts");
        
        if ( characterParts != null)
        {
            foreach (Transform part in characterParts)
            {
                // White is written to the renderer and stored, then CharacterPart re-applies its
                // own initial order and colour; each part needs a SpriteRenderer and a
                // CharacterPart.
                part.GetComponent<SpriteRenderer>().color = Color.white;
                Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsColors[part.name] = Color.white;
                part.GetComponent<CharacterPart>().ApplyInitialSortingOrder();
                part.GetComponent<CharacterPart>().ApplyInitialColor();
                Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsSortingOrder[part.name] = part.GetComponent<CharacterPart>().initialSortingOrder;
            }
        }
        
        Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = 0;
        Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder = 0;
        // The background goes to white at order -3 for this character, the same values getBgColor
        // and getBgColorCurrOrder give for a missing key.
        setBgcolor(Character.currentCharacterIndex,new ColorInfo(Color.white,-3));
        drawingAreaImage.color = getBgColor(Character.currentCharacterIndex);
        drawingAreaImage.sortingOrder = getBgColorCurrOrder(Character.currentCharacterIndex);
        // Empties the stored colours of every character, so all of them read white with order -3
        // afterwards.
        BgColors.Clear();
    }

    /// <summary>
    /// Adds the entry or overwrites an existing one for the same index.
    /// </summary>
    public void setBgcolor(int index, ColorInfo value)
    {
        if( BgColors.ContainsKey(index) )
        {
            BgColors[index] = value;
        }
        else
        {
            BgColors.Add(index, value);
        }

    }


   /// <summary>
   /// Unknown indices read as white.
   /// </summary>
   public Color getBgColor(int index)
    {
        if(BgColors.ContainsKey(index))
            return BgColors[index].color;

        return Color.white;
    }

    /// <summary>
    /// Unknown indices read as order -3.
    /// </summary>
    public int getBgColorCurrOrder(int index)
    {
        if(BgColors.ContainsKey(index))
            return BgColors[index].CurrentOrder;
        return -3;
    }

    public GameObject mCanvasGo;
    public Sprite mCloseSpr;
    public Sprite mSaveSpr;
    public Image mSaveCloseImage;
    /// <summary>
    /// Set in OnEnable; when false, Update skips all input and the cursor cannot be switched to the
    /// tool sprite.
    /// </summary>
    private bool mCanPainting;

}
