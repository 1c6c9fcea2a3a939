/*
 * Routes UI button and pointer events to scene objects that it looks up at runtime with
 * FindObjectOfType or GameObject.Find. These events cover album navigation, undo and redo, picking
 * tools and their contents with matching cursor sprites, the trash confirm dialog, and switching
 * between the Album and Game scenes. Handlers share state through static fields:
 * GameManager.interactable, clickDownOnDrawArea and canDraw, plus Character.currentCharacterIndex.
 * DisableGameManager and EnableGameManager bracket the trash dialog, blocking drawing input while
 * it is open.
 */
using UnityEngine;
using System.Collections;




public class UIEvents : TabTale.GameView
{
	/// <summary>
	/// Filled by the injection framework because of the [Inject] attribute, not assigned in this
	/// class; most handlers use it for click sounds.
	/// </summary>
	[Inject]
	public TabTale.SoundManager soundManager { get;set; }
	public void PointerButtonEvent(Pointer pointer)
	{
		if(pointer==null)
			return;
		
		AlbumScroll albumScroll=FindObjectOfType(typeof(AlbumScroll)) as AlbumScroll;
		
		// AlbumScroll is looked up each call; when none is present the handler does nothing.
		if(albumScroll != null)
		{
			// The pointer is disabled while currentCharacterIndex still holds the previous value;
			// the new index then drives GoToCurrentCharacter.
			albumScroll.DisableCurrentPointer();
			
			Character.currentCharacterIndex=pointer.targetIndex;
			albumScroll.GoToCurrentCharacter();
			
		}
	}
	

	public void UndoClickEvent()
	{
		History history=FindObjectOfType<History>();
		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);


		if(history!=null)
		{
			
			history.UnDo();
				
		}
	}
	
	public void RedoClickEvent()
	{
		History history=FindObjectOfType<History>();


		soundManager.PlaySound (TabTale.Zenmenia.CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);
		if(history!=null)
		{
			// Clears the static interactable flag before replaying, so input stays off until
			// something sets it back, such as EnableGameManager.
			GameManager.interactable=false;

			history.Redo();
		}
	}
	
	public void AlbumCharacterClickEvent(Character character)
	{
		if(character==null)
			return;
		
		// The index sits in a static field, so it survives the Game scene load started next and
		// tells that scene which character was chosen.
		Character.currentCharacterIndex=character.index;
		LoadGameScene();
	}
	
	public void ThicknessSizeEvent(ThicknessSize thicknessSize)
	{
		if(thicknessSize==null)
			return;
		
		GameManager gameManager=FindObjectOfType<GameManager>();

		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CategoryButtonClick, TabTale.SoundLayer.Main);

		

		// Thickness only applies to Line tools; the click sound still plays when the choice is
		// ignored, for example with a tool whose feature is not Line.
		if(gameManager.currentTool==null)
			return;
		
		if(gameManager.currentTool.feature!=Tool.ToolFeature.Line)
			return;
		
		gameManager.setThicknessSize(thicknessSize);
	}
	
	public void ShowTrashConfirmDialog()
	{
		// Drawing input is blocked before the dialog opens. GameObject.Find only returns active
		// objects, so the dialog object must be active under this exact name.
		DisableGameManager();
		GameObject.Find("TrashConfirmDialog").GetComponent<ConfirmDialog>().Show();
	}


	/// <summary>
	/// Unlike the overload below, this one clears the screen at once and neither hides the dialog
	/// nor re-enables input.
	/// </summary>
	public void TrashConfirmDialogEvent()
	{

		soundManager.PlaySound (TabTale.Zenmenia.CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);

		FindObjectOfType<GameManager>().CleanCurrentCharacterScreen();

	}

	public void TrashConfirmDialogEvent(GameObject value)
	{
		if(value==null)
			return;
		
		// Buttons are told apart by GameObject name; for any other name nothing is cleared, but
		// the dialog is still hidden and input re-enabled.
		if(value.name.Equals("YesButton"))
		{
			Debug.Log("Trash Confirm Dialog : Yes button clicked");

			FindObjectOfType<GameManager>().CleanCurrentCharacterScreen();

		}
		else if(value.name.Equals("NoButton"))
		{
			Debug.Log("Trash Confirm Dialog : No button clicked");
		}

		value.GetComponentInParent<ConfirmDialog>().Hide();
		EnableGameManager();
	}
	
	public void EraserToolClickEvent(Tool tool)
	{
		if(tool==null)
			return;
		
		GameManager gameManager=FindObjectOfType<GameManager>();

		if(tool.useAsToolContent)
		{
			gameManager.currentToolContent=tool.GetComponent<ToolContent>();
			
		}
		
		// Cursor sprites come from currentToolContent, so a tool with useAsCursor but not
		// useAsToolContent reuses the previously selected content's images.
		if(tool.useAsCursor)
		{
			
			if(gameManager.currentToolContent.CursorImg!=null)
				gameManager.currentCursorSprite=gameManager.currentToolContent.CursorImg.sprite;
			else
				gameManager.currentCursorSprite=null;
			
			if(gameManager.currentToolContent.CursorIconImg!=null)
				gameManager.currentCursorIconSprite=gameManager.currentToolContent.CursorIconImg.sprite;
			else
				gameManager.currentCursorIconSprite=null;
			
			if(gameManager.currentToolContent.CursorShadowImg!=null)
				gameManager.currentCursorShadowSprite=gameManager.currentToolContent.CursorShadowImg.sprite;
			else
				gameManager.currentCursorShadowSprite=null;
		}
		
		// This must run before currentTool is reassigned, so the old tool is the one deselected.
		gameManager.currentTool.DisableSelection();
		gameManager.currentTool=tool;
		
	}
	
	
	
	
	/// <summary>
	/// Unlike EraserToolClickEvent, this handler plays a sound, marks the new tool selected and
	/// swaps which tool's contents are shown.
	/// </summary>
	public void ToolClickEvent(Tool tool)
	{
		if(tool==null)
			return;
		
		GameManager gameManager=FindObjectOfType<GameManager>();

		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CategoryButtonClick, TabTale.SoundLayer.Main);

		
		if(tool.useAsToolContent)
		{
			gameManager.currentToolContent=tool.GetComponent<ToolContent>();
			
		}
		
		if(tool.useAsCursor)
		{
			
			if(gameManager.currentToolContent.CursorImg!=null)
				gameManager.currentCursorSprite=gameManager.currentToolContent.CursorImg.sprite;
			else
				gameManager.currentCursorSprite=null;
			
			if(gameManager.currentToolContent.CursorIconImg!=null)
				gameManager.currentCursorIconSprite=gameManager.currentToolContent.CursorIconImg.sprite;
			else
				gameManager.currentCursorIconSprite=null;
			
			if(gameManager.currentToolContent.CursorShadowImg!=null)
				gameManager.currentCursorShadowSprite=gameManager.currentToolContent.CursorShadowImg.sprite;
			else
				gameManager.currentCursorShadowSprite=null;
		}
		
		gameManager.currentTool.DisableSelection();
		tool.EnableSelection();
		// HideToolContents gets the old tool before reassignment; ShowCurrentToolContents then
		// reads the new currentTool.
		gameManager.HideToolContents(gameManager.currentTool);
		gameManager.currentTool=tool;
		gameManager.ShowCurrentToolContents();
		
	}
	
	
	public void ToolContentClickEvent(ToolContent content)
	{
		if(content==null)
			return;
		
		GameManager gameManager=FindObjectOfType<GameManager>();

		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CategoryItemButtonClick, TabTale.SoundLayer.Main);

		
		gameManager.currentToolContent.DisableSelection();
		
		gameManager.currentToolContent=content;
		
		// A tool that is itself the cursor keeps its cursor; picking content only changes the
		// sprites for other tools.
		if(!gameManager.currentTool.useAsCursor)
		{
			if(content.CursorImg!=null)
				gameManager.currentCursorSprite=content.CursorImg.sprite;
			else
				gameManager.currentCursorSprite=null;
			
			if(content.CursorIconImg!=null)
				gameManager.currentCursorIconSprite=content.CursorIconImg.sprite;
			else
				gameManager.currentCursorIconSprite=null;
			
			if(content.CursorShadowImg!=null)
				gameManager.currentCursorShadowSprite=content.CursorShadowImg.sprite;
			else
				gameManager.currentCursorShadowSprite=null;
		}
		
		// Matches by name; with contents A, B, C and content named C the index becomes 2. If
		// nothing matches, selectedContentIndex keeps its old value.
		for(int i=0;i<gameManager.currentTool.contents.Count;i++)
		{
			if(gameManager.currentTool.contents[i].name==content.transform.name)
			{
				gameManager.currentTool.selectedContentIndex=i;
				break;
			}
		}
		
		gameManager.SetCharacterOrderColor();
		
		content.EnableSelection();
		
	}
	
	public void NextButtonClickEvent()
	{
		GameManager gameManager=FindObjectOfType<GameManager>();
		gameManager.NextCharacter();
		
	}
	
	public void PreviousButtonClickEvent()
	{
		GameManager gameManager=FindObjectOfType<GameManager>();
		gameManager.PreviousCharacter();
	}
	
	public void DisableGameManager()
	{
		// While a press that began on the draw area is held, between OnDrawAreaClickDown and
		// OnDrawAreaClickUp, interactable is left unchanged.
		if(!GameManager.clickDownOnDrawArea)
			GameManager.interactable=false;
	}
	
	public void EnableGameManager()
	{
		GameManager.interactable=true;
	}
	
	public void OnDrawAreaClickDown()
	{
		GameManager.clickDownOnDrawArea=true;
	}
	
	public void OnDrawAreaClickUp()
	{
		GameManager.clickDownOnDrawArea=false;
	}
	
	public void ChangeCursorToArrow()
	{
		
		GameManager gameManager=FindObjectOfType<GameManager>();
		// canDraw is updated even when no GameManager exists in the scene.
		GameManager.canDraw=false;
		if(gameManager!=null)
			gameManager.ChangeCursorToArrow();
		
	}
	
	public void ChangeCursorToCurrentSprite()
	{
		GameManager gameManager=FindObjectOfType<GameManager>();
		GameManager.canDraw=true;
		if(gameManager!=null)
			gameManager.ChangeCursorToCurrentSprite();
	}
	
	public void LoadAlbumScene()
	{
		StartCoroutine(LoadSceneAsync("Album"));
	}
	
	public void LoadGameScene()
	{
		StartCoroutine(LoadSceneAsync("Game"));
		
	}
	
	/// <summary>
	/// Runs as a coroutine on this object, yielding once per frame until loading finishes; a null
	/// or empty name ends it at once without loading.
	/// </summary>
	private IEnumerator  LoadSceneAsync(string sceneName)
		
	{
		if(!string.IsNullOrEmpty(sceneName))
		{

			AsyncOperation async=Application.LoadLevelAsync(sceneName);
			
			while(!async.isDone)
			{
				yield return 0;
				
			}
				
		}
	}
}
