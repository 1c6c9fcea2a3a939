/*
 * Each GamePhotoBgImageView is one slot in a looping, swipeable carousel of background pictures.
 * InitImageScale places the slot at x = imageWidth*(selfBgIndex-1), so indices 0, 1 and 2 sit at
 * -W, 0 and W. Drag deltas from PhotoStudioBgImageMoveSignal move the slot directly. On release,
 * Update eases it to the next width step, or back to where it was. A slot pushed too far off one
 * side jumps three widths to the other side and loads the picture three indices away, wrapping
 * around gameData.listPhotoImageData. Whichever slot settles at x = 0 stores its index in
 * gameData.PhotoStudioCenterImageIndex.
 */
namespace TabTale.Zenmenia
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System;

	public class PhotoStudioBgImageMoveSignal : strange.extensions.signal.impl.Signal<Vector3, bool>
	{

	}

	public class PhotoInitBgImageByTypeSignal : strange.extensions.signal.impl.Signal<PhotoBgType, bool>
	{
		
	}

	public class GamePhotoBgImageView : GameView
	{
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public PhotoStudioBgImageMoveSignal bgImageMoveSignal { get; set; }

		[Inject]
		public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

		[Inject]
		public TallenorAssetData tallenorAssetData  { get; set ;}

		public int selfBgIndex;

		private PhotoBgType selfBgType;

		private Vector3 targetMovePos;

		private Vector3 recordPos;

		private RawImage selfImage;

		private float imageWidth = 1366;

		private float imageHeight = 768;

		private bool initImageScale = false;

		private bool isSelfType;

		private bool isAdapting = false;

		private int texChangeDir = 0;

		private bool isProcessEnd = false;

		private int moveDir = 0;

		protected override void OnRegister()
		{
			base.OnRegister();
			selfImage = GetComponent<RawImage>();
			selfImage.color = Color.white;
			initBgImageSignal.AddListener(InitBgImageEvent);
		}

		protected override void OnUnRegister()
		{
			bgImageMoveSignal.RemoveListener(OnPosMoveEvent);
			if (selfImage != null) 
			{
				if(selfImage.texture != null)
					Resources.UnloadAsset(selfImage.texture);
				selfImage.texture = null;
				selfImage = null;
			}

			initBgImageSignal.RemoveListener(InitBgImageEvent);
			base.OnUnRegister ();
		}

		private void InitBgImageEvent(PhotoBgType pType, bool pNeedOrder)
		{
			// Matching slots are shown at y = 0 and listen for drags; all others are parked at y =
			// 1000 and stop listening.
			isSelfType = (pType == this.selfBgType);
			Vector3 pos = transform.localPosition;
			pos.y = isSelfType ? 0 : 1000;
			transform.localPosition = pos;
			if (isSelfType)
			{
				bgImageMoveSignal.AddListener(OnPosMoveEvent);
				InitImageScale();
				if (pNeedOrder)
				{
					// The x position is clamped to -1..1 to get a side offset. For example, x =
					// -1366 gives i = -1, so the slot shows the picture before the centre one; x =
					// 0 gives i = 0.
					int i = Mathf.Clamp((int)transform.localPosition.x, -1, 1);
					selfBgIndex = gameData.PhotoStudioCenterImageIndex + i;
					// With centre index 0, i = -1 wraps to the last picture; at the last index, i
					// = 1 gives Count and wraps to 0.
					if (selfBgIndex < 0)
					{
						selfBgIndex = gameData.listPhotoImageData.Count - 1;
					}
					else if (selfBgIndex == gameData.listPhotoImageData.Count)
					{
						selfBgIndex = 0;
					}
				}
				ChangeImageBgByIndex(); 
			}
			else
			{
				bgImageMoveSignal.RemoveListener(OnPosMoveEvent);
			}
		}

		private void InitImageScale()
		{
			// The flag is set only after the aspect check passes, so a mismatched frame leaves the
			// slot unscaled and a later call tries again.
			if (initImageScale)
			{
				return;
			}
			
			CanvasScaler scaler = GetComponentInParent<CanvasScaler>();
			imageWidth = scaler.GetComponent<RectTransform>().GetWidth();
			float height = scaler.GetComponent<RectTransform>().GetHeight();
			
			// imageHeight comes from this rect before its offsets are reset, while the offsets use
			// the canvas height.
			imageHeight = GetComponent<RectTransform>().GetHeight();
			float rateHeightWidth = height / imageWidth;
			float screenHeightWidth = (float)Screen.height / Screen.width;
			
			if(Mathf.Abs(rateHeightWidth - screenHeightWidth) > 0.001f)
			{
				return;
			}
			
			initImageScale = true;
			GetComponent<RectTransform>().offsetMin = new Vector2(-imageWidth / 2.0f, -height / 2.0f);
			GetComponent<RectTransform>().offsetMax = new Vector2(imageWidth / 2.0f, height / 2.0f);
			
			transform.localPosition = new Vector3(imageWidth * (selfBgIndex - 1), transform.localPosition.y, 0);
			
			Vector3 pos1 = transform.localPosition;
			pos1.y = isSelfType ? 0 : 1000;
			transform.localPosition = pos1;
			recordPos = transform.localPosition;
			targetMovePos = transform.localPosition;
			if (transform.localPosition.x == 0)
			{
				gameData.PhotoStudioCenterImageIndex = selfBgIndex;
			}
		}

		private void InitShowTexUv()
		{
			if (selfImage.texture == null)
				return;
			
			// Crops the texture so that it fills the slot. For a 1366x768 slot and a 1000x1000
			// texture, the texture is taller; newHeight is 1366, rect.height is 768/1366 ≈ 0.562
			// and rect.y ≈ 0.219, so the middle 56% of the rows is shown.
			bool textureTaller = (selfImage.texture.height / (float)selfImage.texture.width > imageHeight / imageWidth);
			Rect rect = new Rect(0f, 0f, 1f, 1f);
			if (textureTaller)
			{
				float newHeight = imageWidth / selfImage.texture.width * selfImage.texture.height;
				rect.height = imageHeight / newHeight;
				rect.y = Mathf.Abs(1f - rect.height) / 2f;
			}
			else
			{
				float newWidth = imageHeight / selfImage.texture.height * selfImage.texture.width;
				rect.width = imageWidth / newWidth;
				rect.x = Mathf.Abs(1f - rect.width) / 2f;
			}
			
			selfImage.uvRect = rect;
			
		}

		private void ChangeImageBgByIndex()
		{
			// After a three-width jump this slot now shows the picture three steps away, so
			// texChangeDir (+1 or -1) shifts the index by three.
			selfBgIndex -= texChangeDir * 3;
			// One add or subtract of Count undoes one lap past either end. When texChangeDir is 0,
			// as on a first load, the index is kept as given.
			if (selfBgIndex < 0)
			{
				selfBgIndex += gameData.listPhotoImageData.Count;
			}
			else if (selfBgIndex >= gameData.listPhotoImageData.Count)
			{
				selfBgIndex -= gameData.listPhotoImageData.Count;
			}
			tallenorAssetData = gameData.listPhotoImageData[selfBgIndex];
			ChangeBgImage();
		}

		#region FIX

		private void Update()
		{
			if(isAdapting)
			{
				// Compares absolute x values, snapping once they are within one unit. The lerp
				// factor of Time.deltaTime*10 closes most of the remaining gap each frame.
				if(Mathf.Abs(Mathf.Abs(transform.localPosition.x) - Mathf.Abs(targetMovePos.x)) < 1)
				{
					isAdapting = false;
					transform.localPosition = targetMovePos;
					recordPos = transform.localPosition;
					if (targetMovePos.x == 0)
					{
						gameData.PhotoStudioCenterImageIndex = selfBgIndex;
					}
				}
				else
				{
					// The same wrap check as during a drag, so a slot that overshoots while easing
					// still jumps across.
					if(moveDir > 0)
					{
						if(transform.localPosition.x > imageWidth + Screen.width * 0.3f)
						{
							CorrectPos(false);
						}
					}
					if(moveDir < 0)
					{
						if(transform.localPosition.x < -imageWidth - Screen.width * 0.3f)
						{
							CorrectPos(true);
						}
					}
					transform.localPosition = Vector3.Lerp(transform.localPosition, targetMovePos, Time.deltaTime * 10);
				}
			}
		}

		private void OnPosMoveEvent(Vector3 pDeltaPos, bool isEnd)
		{
			if (isEnd)
			{
				// isProcessEnd ignores repeated release events until the next drag delta clears
				// it.
				Resources.UnloadUnusedAssets ();
				if (isProcessEnd)
					return;
				
				isProcessEnd = true;
				this.isAdapting = true;
				// The release delta must exceed 30% of the screen width to move one slot. For
				// example, on a 1024-wide screen the threshold is 307.2, so 400 moves the slot a
				// full width and 200 returns it to recordPos.
				if (Mathf.Abs (pDeltaPos.x) > Screen.width * 0.3f) {
					int i = pDeltaPos.x > 0 ? 1 : -1;
					moveDir = i;
					targetMovePos = recordPos;
					targetMovePos.x += imageWidth * i;
					recordPos = targetMovePos;
					
				} else {
					targetMovePos = recordPos;
				}
			}
			else
			{
				isProcessEnd = false;
				
				targetMovePos = transform.localPosition;
				targetMovePos.x += pDeltaPos.x;
				transform.localPosition = targetMovePos;
				
				if(pDeltaPos.x > 0)
				{
					if(transform.localPosition.x > imageWidth + Screen.width * 0.3f)
					{
						CorrectPos(false);
					}
				}
				if(pDeltaPos.x < 0)
				{
					if(transform.localPosition.x < -imageWidth - Screen.width * 0.3f)
					{
						CorrectPos(true);
					}
				}
				
				// Clearing isAdapting stops Update's easing, so only the finger moves the slot
				// while dragging.
				isAdapting = false;
			}
		}

		private void CorrectPos(bool pIsMoveLeft)
		{
			// Moving left (k = 1) shifts the slot 3W to the right and sets texChangeDir to -1,
			// which adds 3 to selfBgIndex. The slot at about -W-ε lands near 2W-ε. Clearing
			// moveDir stops Update from repeating the jump during the same settle.
			int k = pIsMoveLeft ? 1 : -1;
			moveDir = 0;
			transform.localPosition += imageWidth * 3 * Vector3.right * k;
			targetMovePos += imageWidth * 3 * Vector3.right * k;
			recordPos += imageWidth * 3 * Vector3.right * k;
			texChangeDir = -k;
			ChangeBgUIImage();
		}

		private void ChangeBgUIImage()
		{
			if (texChangeDir == 0)
				return;
			ChangeImageBgByIndex();
			// Resetting to 0 keeps later calls to ChangeImageBgByIndex, such as from
			// InitBgImageEvent, from shifting the index again.
			texChangeDir = 0;
		}

		private void ChangeBgImage()
		{
			Texture2D pTexture = null;
			Debug.LogWarning (transform.name + " " + tallenorAssetData.targetCategoryType);
			// Built-in backgrounds load synchronously from Resources using the first image path.
			// Album pictures load asynchronously, and other category types leave the texture
			// unchanged.
			if (tallenorAssetData.targetCategoryType == AssetCategoryType.Photo_BgTxture) 
			{
				pTexture = Resources.Load(tallenorAssetData.AssetsHolder.imageHolderList[0].imagePath,typeof(Texture2D)) as Texture2D;
				if (pTexture != null) 
				{
					if(selfImage != null)
					{
						selfImage.texture = pTexture;
						InitShowTexUv();
					}
				} 
			} 
			else if (tallenorAssetData.targetCategoryType == AssetCategoryType.Photo_AlbumImage) 
			{
				StartCoroutine(ProcessDownloadImageByAlbum());
			}
		}


		private IEnumerator ProcessDownloadImageByAlbum()
		{
			Texture2D pTexture = null;
			string pIconPath = "file://" + tallenorAssetData.targetIconPaths[0];
		
			WWW www = new WWW(pIconPath);
			yield return www;
			// On an error the previous texture stays shown.
			if (www.error != null)
			{
				Debug.LogWarning ("www error : " + www.error);
			}
			else
			{
				pTexture = www.texture;
			}

			// selfImage is checked again because the view can be unregistered while the load is
			// waiting.
			if (pTexture != null && selfImage != null)
			{
				selfImage.texture = pTexture;
				InitShowTexUv();
			}
			www.Dispose ();
		}

		#endregion
	}
}
