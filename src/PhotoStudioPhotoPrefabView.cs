/*
 * Shows the current screen as a photo in a pop-up and saves it to disk. Awake can pause the game
 * when the plugin manager's flag asks for it, and sizes the frame and photo to the screen's aspect
 * ratio. Start renders Camera.main into a texture, shows it and writes it as a PNG. The save
 * button later sends that same file path to the album signal. OnUnRegister undoes the pause and
 * clears the flag, so each pause covers one screenshot.
 */
using TabTale;
using UnityEngine;
using TabTale.Zenmenia;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

public class PhotoStudioPhotoPrefabView : GameView
{
	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal{ get ; set; }
	
	[Inject]
	public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal{ get ; set; }

	[Inject]
	public GamePluginManager gamePluginManager{get;set;}

	[Inject]
	public SoundManager soundManager{get;set;}

	[Inject]
	public GameData gameData{get;set;}

	public Image mCloseBtnImage;
	
	public Image mPhotoImageBG;
	
	public RawImage mPhotoImage;
	
	public GameObject Scale_Parent;

	protected override void Awake ()
	{
		base.Awake ();
		if(gamePluginManager.PauseTimeWhenTakeScreenShot)
		{
			gameData.pauseGameSignal.Dispatch (true);
			Time.timeScale = 0f ;		
		}
		// Gives the frame the screen's aspect ratio at its current height. For example, a
		// 2048x1536 screen and a frame 600 high give a width of 800.
		float frameWidth = Screen.width * (mPhotoImageBG.rectTransform.GetHeight () / Screen.height);
		mPhotoImageBG.rectTransform.SetWidth (frameWidth);
		
		// The added term is the two side paddings, scaled by the ratio of the new photo width to
		// its current width.
		float photoWidth = Screen.width * (mPhotoImage.rectTransform.GetHeight () / Screen.height);
		//image width 768   padding 17
		mPhotoImage.rectTransform.SetWidth (photoWidth + 34 * (photoWidth / mPhotoImage.rectTransform.GetWidth ()));
		
		// Puts the close button 30 units inside the frame's right edge.
		mCloseBtnImage.rectTransform.localPosition = new Vector3 (frameWidth / 2 - 30, mCloseBtnImage.rectTransform.localPosition.y, 0);
	}

	
	protected override void Start ()
	{
		base.Start ();
		soundManager.PlaySound (new List<string> (){"1.19"},SoundLayer.Main, false);

		Texture2D pTexture2D = CaptureScreen(Camera.main, Screen.width, Screen.height);
		
		mPhotoImage.texture = pTexture2D;
		
		System.IO.File.WriteAllBytes(gamePluginManager.ScreenshotPath("/ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"), pTexture2D.EncodeToPNG());
		// OnRegister also calls this, and each call resets the scale to zero and restarts the
		// pop-in.
		prefabViewAppear();
	}
	
	
	protected override void OnRegister ()
	{
		base.OnRegister ();
		commonIdButtonSignal.AddListener (ProcessButtonClicks);
		
		prefabViewAppear();
	}
	
	protected override void OnUnRegister ()
	{
		commonIdButtonSignal.RemoveListener (ProcessButtonClicks);

		// Clearing the flag here keeps the next screenshot from pausing unless the flag is set
		// again.
		if(gamePluginManager.PauseTimeWhenTakeScreenShot)
		{
			Time.timeScale = 1;
			gamePluginManager.PauseTimeWhenTakeScreenShot = false;
			gameData.pauseGameSignal.Dispatch(false);
		}
		
		mCloseBtnImage = null;

		mPhotoImageBG = null;
		
		mPhotoImage = null;

		// The references are nulled first so that the unload can free the textures they held.
		Resources.UnloadUnusedAssets ();
		
		base.OnUnRegister ();
	}
	
	protected void prefabViewAppear()
	{
		Scale_Parent.transform.localScale = Vector3.zero;
		// setIgnoreTimeScale is needed because Awake may have set timeScale to 0, and a scaled
		// tween would then never advance.
		LeanTween.scale (Scale_Parent,Vector3.one,.5f).setIgnoreTimeScale (true).setEase (LeanTweenType.easeOutBack);
	}
	
	//accept button clicked
	public void prefabViewDisAppear()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		
		// The modal closes only after the shrink tween finishes.
		LeanTween.scale (Scale_Parent,Vector3.zero,.5f).setIgnoreTimeScale (true).setOnComplete (GetComponent<AppModalView>().Close);
	}
	
	/// <summary>
	/// Renders the camera once into a temporary render texture with a 24-bit depth buffer, copies
	/// it into an RGB24 texture without mipmaps, then detaches and frees the render texture.
	/// </summary>
	private Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
	{
		RenderTexture pRenderTexture = new RenderTexture(pWidth, pHeight, 24);
		pCamera.targetTexture = pRenderTexture;
		
		pCamera.Render();
		RenderTexture.active = pRenderTexture;
		Texture2D pTexture2D = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
		pTexture2D.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
		pTexture2D.Apply();
		
		pCamera.targetTexture = null;
		RenderTexture.active = null;
		pRenderTexture.Release();
		Destroy(pRenderTexture);
		
		return pTexture2D;
	}
	
	
	/// <summary>
	/// Only the save button is handled here; every other button ID is ignored.
	/// </summary>
	private void ProcessButtonClicks (GameButtonID pTargetId)
	{

		switch (pTargetId)
		{
			
		case GameButtonID.Photo_SavePhoto :
			soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
			photoAlbumSaveImageSignal.Dispatch(gamePluginManager.ScreenshotPath("/ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"));
			break;
		}
	}
}
