/*
 * Shows a live front- or back-camera feed as the photo background. On register, each view picks
 * the name of a device whose facing matches its selfBgType. When the init signal names this view's
 * type, the view shows itself and starts a WebCamTexture. That texture is held in a static field,
 * so at most one feed exists across all views, and any view may stop it. Update sizes the view to
 * the canvas once the aspect ratios agree, and recomputes the centre crop whenever the feed's size
 * changes. It also mirrors the view for each landscape orientation, using multipliers from the
 * plugin manager.
 */
namespace TabTale.Zenmenia
{
	using UnityEngine;
	using UnityEngine.UI;

	public class GamePhotoRealBgImageView : GameView
	{
		[Inject]
		public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

		[Inject]
		public GamePluginManager pluginManager { get; set; }
		
		public PhotoBgType selfBgType;

		private RawImage selfImage;
		
		private float imageWidth = 1366;
		
		private float imageHeight = 768;
		
		private bool initImageScale = false;
		
		private bool isSelfType;

		private bool webCamScaled = false;

		private bool isAdapting = false;
		
		private ScreenOrientation selfOrientation;
		
		private string webCamDeviceName = string.Empty;

		private static WebCamTexture webCamTexture = null;

		private Vector2 tempWebCamSize = Vector2.zero;

		protected override void OnRegister()
		{
			base.OnRegister();
			selfImage = GetComponent<RawImage>();
			selfImage.color = Color.white;
			initBgImageSignal.AddListener(InitBgImageEvent);

			CheckWebCamDeviceAvailable ();
		}

		protected override void OnUnRegister()
		{
			if (webCamTexture != null)
			{
				webCamTexture.Stop();
				Destroy(webCamTexture);
				webCamTexture = null;
			}
			initBgImageSignal.RemoveListener(InitBgImageEvent);
			base.OnUnRegister ();
		}

		private void CheckWebCamDeviceAvailable()
		{
			// If several devices match, the last one in the list wins. If none match, the name
			// stays empty and no feed is ever started.
			foreach (WebCamDevice device in WebCamTexture.devices) 
			{
				if(selfBgType == PhotoBgType.RealBg_FrontCamera && device.isFrontFacing)
				{
					webCamDeviceName = device.name;
					
				}
				else if(selfBgType == PhotoBgType.RealBg_BackCamera && ! device.isFrontFacing)
				{
					webCamDeviceName = device.name;
				}
			}
		}

		private void PrepareWebCamTexture()
		{
			if(string.IsNullOrEmpty(webCamDeviceName))
				return;

			if (webCamTexture != null)
				return;

			// On screens wider than 1024 the requested size is halved; for example, 2048x1536 asks
			// for 1024x768. WebCamTexture treats the size and the 12 fps as a request, and the
			// device may choose a close mode.
			int maxPixelX = Screen.width > 1024 ? (int)(Screen.width * 0.5f) : Screen.width;
			int maxPixelY = Screen.width > 1024 ? (int)(Screen.height * 0.5f) : Screen.height;
			int frameRate = 12;
			// Resetting these makes Update compute a new crop for the new feed.
			tempWebCamSize = Vector2.zero;
			webCamScaled = false;
			webCamTexture = new WebCamTexture(webCamDeviceName, maxPixelX, maxPixelY, frameRate);

		}

		private void InitBgImageEvent(PhotoBgType pType, bool pNeedOrder)
		{
			isSelfType = (pType == this.selfBgType);
			Vector3 pos = transform.localPosition;
			pos.y = isSelfType ? 0 : 1000;
			transform.localPosition = pos;
			if (!isSelfType)
			{
				// A non-chosen view stops the shared texture only when no camera was chosen; a
				// chosen camera view stops it itself before making its own.
				if (pType == PhotoBgType.ImageBg && webCamTexture != null)
				{
					webCamTexture.Stop();
					Destroy(webCamTexture);
					webCamTexture = null;
				}
				isAdapting = false;
			}
			else
			{
				// The static texture may belong to another camera view, so it is stopped and
				// destroyed before this view makes its own.
				if (webCamTexture != null)
				{
					webCamTexture.Stop();
					Destroy(webCamTexture);
					webCamTexture = null;
				}
				isAdapting = true;
				PrepareWebCamTexture();
				if (webCamTexture != null)
				{
					selfImage.texture = webCamTexture;
					selfImage.color = Color.white;
					webCamTexture.Play();
				}
			}
		}

		private void InitImageScale()
		{
			// Update calls this every frame; it keeps returning until the canvas aspect matches
			// the screen within 0.001.
			if (initImageScale) {
				return;
			}
			
			CanvasScaler scaler = GetComponentInParent<CanvasScaler> ();
			imageWidth = scaler.GetComponent<RectTransform> ().GetWidth ();
			imageHeight = scaler.GetComponent<RectTransform> ().GetHeight ();
			
			float rateHeightWidth = imageHeight / imageWidth;
			float screenHeightWidth = (float)Screen.height / Screen.width;
			
			if (Mathf.Abs (rateHeightWidth - screenHeightWidth) > 0.001f) {
				return;
			}
			
			initImageScale = true;
			// Extending one unit past each canvas edge makes the feed slightly larger than the
			// canvas.
			GetComponent<RectTransform>().offsetMin = new Vector2(-imageWidth / 2.0f - 1, -imageHeight / 2.0f - 1);
			GetComponent<RectTransform>().offsetMax = new Vector2(imageWidth / 2.0f + 1, imageHeight / 2.0f + 1);	
			
			Vector3 pos1 = transform.localPosition;
			pos1.y = isSelfType ? 0 : 1000;
			transform.localPosition = pos1;
		}

		private void Update()
		{
			InitImageScale ();

			if (!isAdapting)
				return;

			if (webCamTexture != null)
			{
				// A size change is only recorded on the frame it happens. The crop is built on a
				// later frame where the size has stayed the same, and then it is not computed
				// again.
				if (tempWebCamSize.x != webCamTexture.width || tempWebCamSize.y != webCamTexture.height)
				{
					tempWebCamSize.x = webCamTexture.width;
					tempWebCamSize.y = webCamTexture.height;
					webCamScaled = false;
				}
				else if (!webCamScaled)
				{
					Rect uvRect = new Rect(0f, 0f, 1f, 1f);				
					// Uses the same centre crop as the background slots: the axis that overflows
					// the view is trimmed equally on both sides.
					bool textureTaller = (webCamTexture.height / (float)webCamTexture.width > imageHeight / imageWidth);

					if (textureTaller)
					{
						float newHeight = imageWidth / webCamTexture.width * webCamTexture.height;
						uvRect.height = imageHeight / newHeight;
						uvRect.y = Mathf.Abs(1f - uvRect.height) / 2f;
					}
					else
					{
						float newWidth = imageHeight / webCamTexture.height * webCamTexture.width;
						uvRect.width = imageWidth / newWidth;
						uvRect.x = Mathf.Abs(1f - uvRect.width) / 2f;
					}

					selfImage.uvRect = uvRect;
					webCamScaled = true;
				}
			}
			
			// selfOrientation is updated only by the check that matches this view's camera.
			// Orientations other than the two landscape ones still record the orientation but
			// leave the scale unchanged.
			if(selfOrientation == Screen.orientation)
				return;
			
			CheckFrontCamOrientation ();
			CheckBackCamOrientation ();
		}
		
		private void CheckFrontCamOrientation()
		{
			if(selfBgType != PhotoBgType.RealBg_FrontCamera)
				return;
			
			selfOrientation = Screen.orientation ;
			Vector3 temp = transform.localScale;
			switch (selfOrientation)
			{
			// LandscapeRight negates both axes, a 180° turn relative to LandscapeLeft.
			case ScreenOrientation.LandscapeLeft:
				temp.x = 1.0f * pluginManager.FrontCamScaleXReverse;
				temp.y = 1.0f * pluginManager.FrontCamScaleYReverse;
				break;
			case ScreenOrientation.LandscapeRight:
				temp.x = -1.0f * pluginManager.FrontCamScaleXReverse;
				temp.y = -1.0f * pluginManager.FrontCamScaleYReverse;
				break;
			}			
			transform.localScale = temp;
		}

		private void CheckBackCamOrientation()
		{

			if(selfBgType != PhotoBgType.RealBg_BackCamera)
				return;
			
			selfOrientation = Screen.orientation;
			Vector3 temp = transform.localScale;

			switch (selfOrientation) {

			// For the back camera, the two landscape cases flip only the y axis, then only the x
			// axis.
			case ScreenOrientation.LandscapeLeft:
				temp.x = 1.0f * pluginManager.BackCamScaleXReverse;
				temp.y = -1.0f * pluginManager.BackCamScaleYReverse;
				break;
			case ScreenOrientation.LandscapeRight:
				temp.x = -1.0f * pluginManager.BackCamScaleXReverse;
				temp.y = 1.0f * pluginManager.BackCamScaleYReverse;
				break;
				
			}
			transform.localScale = temp;
		}

	}
}
