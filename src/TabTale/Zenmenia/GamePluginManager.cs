/*
 * Hosts platform and analytics helpers for the game as a registered view. On register it starts
 * the rewarded-ad listener, fills the per-device camera flip lists, starts the minute counter and
 * picks the UI language. Each frame, Update adds one to recordStateModel.totalTime per elapsed
 * minute, and the record methods put that value, the session count and the current scene's label
 * into analytics events through the LogEvent family. The permission coroutines ask for Android
 * runtime permissions, show a modal alert first when needed, and keep a bitmask of permissions
 * already asked in recordStateModel. ShowAlert and its button handler share the clickOne and
 * processing fields, so only one alert should be awaited at a time.
 */
using UnityEngine;
using System.Collections;
using TabTale.Analytics;
using TabTale.Publishing;
using System.Collections.Generic;
using System;

namespace TabTale.Zenmenia
{
	public class GamePluginManager : GameView
	{
		[Inject]
		public RequestGeneralLocalNotificationSignal requestGeneralLocalNotificationSignal
		{ get; set; }

		[Inject]
		public IAnalyticsService flurryAnalytics
		{ get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel
		{ get; set; }

		[Inject]
		public GameData gameData
		{ get; set; }

		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal
		{ get; set; }

		[Inject]
		public RewardedAdReadySignal rewardedAdReadySignal
		{ get; set; }

		[Inject]
		public IRewardedAds rewardedAds
		{ get; set; }

		[Inject]
		public InventoryStateModel inventoryStateModel
		{ get; set; }

		/// <summary>
		/// Device-model substrings whose camera image must be mirrored on that axis; filled by
		/// InitScaleReverseDevices during OnRegister and read by the four camera scale properties.
		/// </summary>
		private List<string> listFrontCamScaleXReverseDevices;
		private List<string> listFrontCamScaleYReverseDevices;
		private List<string> listBackCamScaleXReverseDevices;
		private List<string> listBackCamScaleYReverseDevices;

		/// <summary>
		/// Set by waitForTimeClickEvent to whether the first alert button was pressed; ShowAlert
		/// resets it and passes it to its callback.
		/// </summary>
		private bool clickOne;

		/// <summary>
		/// Wait flag for ShowAlert; it is cleared by the button handler. RequestPermission declares
		/// its own local of the same name, which does not touch this field.
		/// </summary>
		private bool processing = true;

		/// <summary>
		/// Order matters: the device lists must exist before any camera scale property is read, and
		/// InitRecordTime adds one to the persistent session count on each registration.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister();

			MusicIsOn = true;

			rewardedAdReadySignal.AddListener(ProcessRvReadyEvent);

			InitScaleReverseDevices();

			InitRecordTime();

			InitLanguage();
		}

		/// <summary>
		/// Removes the same delegate added in OnRegister so the signal does not call back into a
		/// destroyed view.
		/// </summary>
		protected override void OnUnRegister()
		{
			rewardedAdReadySignal.RemoveListener(ProcessRvReadyEvent);

			base.OnUnRegister();
		}

		void Start()
		{
			// Asks for the local notifications to be scheduled once at startup. OnApplicationFocus
			// asks again whenever the app loses focus.
			requestGeneralLocalNotificationSignal.Dispatch();
		}

		void Update()
		{
			CheckRecordTime();
		}

		void OnApplicationFocus(bool focus)
		{
			Debug.LogWarning("GameMainController ->OnApplicationFocus " + focus);

			// Regaining focus does nothing; only losing focus, such as going to the background,
			// reschedules notifications.
			if (focus)
			{
				return;
			}

			requestGeneralLocalNotificationSignal.Dispatch();
		}

		public bool MusicIsOn
		{
			get;
			set;
		}

		public bool PauseTimeWhenTakeScreenShot
		{
			get;
			set;
		}

		/// <summary>
		/// Encodes the texture as PNG and overwrites any file of the same name under
		/// persistentDataPath; pTextureName is given without extension.
		/// </summary>
		public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, string pTextureName)
		{
			byte[] _bytes = pTargetTexture.EncodeToPNG();
			System.IO.File.WriteAllBytes(GetTexturePersistentDataPath(pTextureName), _bytes);
		}

		public string GetTexturePersistentDataPath(string pTextureName)
		{
			return Application.persistentDataPath + "/" + pTextureName + ".png";
		}

		public IEnumerator ProcessDownloadImage(string pImagePath, Action<Texture2D> pImageCallBack)
		{
			pImagePath = "file://" + pImagePath;
			Texture2D pPreViewTexture = null;
			using (WWW www = new WWW(pImagePath))
			{
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					pPreViewTexture = null;
				}
				else
				{
					pPreViewTexture = www.texture;
				}
			}
			pImageCallBack(pPreViewTexture);
		}

		/// <summary>
		/// No separator is inserted after temporaryCachePath, so pName needs its own leading slash
		/// to land inside that folder.
		/// </summary>
		public string ScreenshotPath(string pName)
		{
			return Application.temporaryCachePath + pName + ".png";
		}

		private enum ProcessResult
		{
			None,
		}

		public static T LoadResourceMatchDevice<T>(string pResName) where T : UnityEngine.Object
		{
			T retRes = (T)Resources.Load(pResName, typeof(T));
			if (retRes != null)
			{
				return retRes;
			}

			retRes = (T)Resources.Load(pResName, typeof(T));
			return retRes;
		}

		/// <summary>
		/// The ready flag is ignored; any readiness change just asks the rewarded-video buttons to
		/// refresh themselves.
		/// </summary>
		private void ProcessRvReadyEvent(bool pIsReady)
		{
			refreshRvSignal.Dispatch();
		}

		/// <summary>
		/// Owning the NoAds product hides rewarded videos: the property is false even when an ad is
		/// loaded.
		/// </summary>
		public bool IsRvReady
		{
			get
			{
				string currentId = gameData.GetProductBundleIdentifier(GameProductId.NoAds);

				if (inventoryStateModel.HasItem(currentId))
				{
					return false;
				}

				return rewardedAds.IsAdReady();
			}
		}

		/// <summary>
		/// Each list is matched with Contains against SystemInfo.deviceModel, so an entry can be a
		/// prefix or a fragment of the model name.
		/// </summary>
		private void InitScaleReverseDevices()
		{
			listFrontCamScaleXReverseDevices = new List<string>();
			listFrontCamScaleYReverseDevices = new List<string>();
			listBackCamScaleXReverseDevices = new List<string>();
			listBackCamScaleYReverseDevices = new List<string>();

			listFrontCamScaleXReverseDevices.Add("Amazon KF");
			listFrontCamScaleXReverseDevices.Add("KFJW");

			listFrontCamScaleYReverseDevices.Add("Amazon KF");
			listFrontCamScaleYReverseDevices.Add("KFJW");

			listBackCamScaleXReverseDevices.Add("Amazon KF");
			listBackCamScaleXReverseDevices.Add("Nexus 5X");

			listBackCamScaleYReverseDevices.Add("Amazon KF");
			listBackCamScaleYReverseDevices.Add("Nexus 5X");
		}

		/// <summary>
		/// Starts at -1 on iPhone and 1 elsewhere, and a matching device flips the sign once, so a
		/// listed model on iPhone gives +1. Multiply the front camera's X scale by it.
		/// </summary>
		public float FrontCamScaleXReverse
		{
			get
			{
				float rlt = Application.platform == RuntimePlatform.IPhonePlayer ? -1.0f : 1.0f;

				foreach (string device in listFrontCamScaleXReverseDevices)
				{
					if (SystemInfo.deviceModel.Contains(device))
					{
						rlt = -rlt;
						break;
					}
				}

				return rlt;
			}
		}

		/// <summary>
		/// Starts at 1 on every platform; only a listed device flips it to -1.
		/// </summary>
		public float FrontCamScaleYReverse
		{
			get
			{
				float rlt = 1;

				foreach (string device in listFrontCamScaleYReverseDevices)
				{
					if (SystemInfo.deviceModel.Contains(device))
					{
						rlt = -rlt;
						break;
					}
				}

				return rlt;
			}
		}

		/// <summary>
		/// Same pattern as the front Y flag, using the back-camera X list.
		/// </summary>
		public float BackCamScaleXReverse
		{
			get
			{
				float rlt = 1;

				foreach (string device in listBackCamScaleXReverseDevices)
				{
					if (SystemInfo.deviceModel.Contains(device))
					{
						rlt = -rlt;
						break;
					}
				}

				return rlt;
			}
		}

		/// <summary>
		/// Like the front X flag, it starts at -1 on iPhone and a listed device flips it back.
		/// </summary>
		public float BackCamScaleYReverse
		{
			get
			{
				float rlt = Application.platform == RuntimePlatform.IPhonePlayer ? -1.0f : 1.0f;

				foreach (string device in listBackCamScaleYReverseDevices)
				{
					if (SystemInfo.deviceModel.Contains(device))
					{
						rlt = -rlt;
						break;
					}
				}

				return rlt;
			}
		}

		private GameLanguage mLanguage;
		public GameLanguage Language
		{
			get
			{
				return mLanguage;
			}
		}

		public bool IsGFWCustomized
		{
			get
			{
				return false;
			}
		}

		private void InitLanguage()
		{
			// default language is 'en'
			mLanguage = GameLanguage.English;

			// Android reads the locale string from the native plugin and matches prefixes. zh_CN
			// is tested before the traditional variants, and any other zh locale falls through to
			// English.
			if (Application.platform == RuntimePlatform.Android)
			{
				String _language = TallenorCommonAndroid.GetCurrentLanguage();
				  
				if (_language.StartsWith("zh_CN")) // CHINESE
				{
					mLanguage = GameLanguage.ChineseSimplified;
				}
				else if (_language.StartsWith("ja")) // JAPAN
				{
					mLanguage = GameLanguage.Japanese;
				}
				else if (_language.StartsWith("ko")) // KOREA
				{
					mLanguage = GameLanguage.Korean;
				}
				else if (_language.StartsWith("zh_TW") || _language.StartsWith("zh_HK")) // chinese tradition
				{
					mLanguage = GameLanguage.ChineseTraditional;
				}
				else if (_language.StartsWith("ru")) // russia   ru_RU
				{
					mLanguage = GameLanguage.Russia;
				}

			}
			else
			{
				// Other platforms use Unity's systemLanguage; languages without a case, including
				// traditional Chinese, stay English.
				switch (Application.systemLanguage)
				{
				case SystemLanguage.ChineseSimplified:
					mLanguage = GameLanguage.ChineseSimplified;
					break;
				case SystemLanguage.Japanese:
					mLanguage = GameLanguage.Japanese;
					break;
				case SystemLanguage.Korean:
					mLanguage = GameLanguage.Korean;
					break;
				case SystemLanguage.Russian:
					mLanguage = GameLanguage.Russia;
					break;
				}
			}

			// Marks the localization as chosen before the resource path is set below.
			GameLocalization.localizationHasBeenSet = true;

			// Only two resource files are used: both Chinese variants load the simplified-Chinese
			// file and every other language, including Japanese, Korean and Russian, loads
			// English.
			switch (mLanguage)
			{
			case GameLanguage.ChineseSimplified:
				GameLocalization.language = "Languages/language_zh_hans";
				break;
			case GameLanguage.Japanese:
				GameLocalization.language = "Languages/language_en";
				break;
			case GameLanguage.Korean:
				GameLocalization.language = "Languages/language_en";
				break;
			case GameLanguage.ChineseTraditional:
				GameLocalization.language = "Languages/language_zh_hans";
				break;
			case GameLanguage.Russia:
				GameLocalization.language = "Languages/language_en";
				break;
			default:
				GameLocalization.language = "Languages/language_en";
				break;
			}
		}

		/// <summary>
		/// Sends an event with an empty parameter dictionary; the false argument marks it as a
		/// plain rather than a timed event.
		/// </summary>
		public void LogEvent(string pEventName)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			Debug.LogWarning("LogEvent: -> {" + pEventName + " : <, >}");
			flurryAnalytics.LogEvent(pEventName, pParam, false);
		}

		/// <summary>
		/// Passing true starts a timed event. It must be closed by LogEndEvent with the same name,
		/// which the scene-duration methods below rely on.
		/// </summary>
		public void LogStartEvent(string pEventName)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			Debug.LogWarning("LogStartEvent: -> {" + pEventName + " : <, >}");
			flurryAnalytics.LogEvent(pEventName, pParam, true);
		}

		public void LogEndEvent(string pEventName)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			Debug.LogWarning("LogEndEvent: -> {" + pEventName + " : <, >}");
			flurryAnalytics.EndLogEvent(pEventName, pParam);
		}

		/// <summary>
		/// Single-parameter variant; the value is sent as a string.
		/// </summary>
		public void LogEvent(string pEventName, string pParaName, string pParaValue)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			pParam.Add(pParaName, pParaValue);
			Debug.LogWarning("LogEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
			flurryAnalytics.LogEvent(pEventName, pParam, false);
		}

		public void LogStartEvent(string pEventName, string pParaName, string pParaValue)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			pParam.Add(pParaName, pParaValue);
			Debug.LogWarning("LogStartEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
			flurryAnalytics.LogEvent(pEventName, pParam, true);
		}

		public void LogEndEvent(string pEventName, string pParaName, string pParaValue)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			pParam.Add(pParaName, pParaValue);
			Debug.LogWarning("LogEndEvent: -> {" + pEventName + " : <" + pParaName + ", " + pParaValue + ">}");
			flurryAnalytics.EndLogEvent(pEventName, pParam);
		}

		/// <summary>
		/// Builds one event from parallel arrays. pParaValues must be at least as long as
		/// pParaNames, and a repeated name makes Dictionary.Add throw.
		/// </summary>
		public void LogEvent(string pEventName, string[] pParaNames, string[] pParaValues)
		{
			Dictionary<string, object> pParam = new Dictionary<string, object>();
			for (int i = 0; i < pParaNames.Length; i++)
			{
				pParam.Add(pParaNames[i], pParaValues[i]);
				Debug.LogWarning("LogEndEvent: -> {" + pEventName + " : <" + pParaNames[i] + ", " + pParaValues[i] + ">}");
			}
			flurryAnalytics.LogEvent(pEventName, pParam, false);
		}

		#region FlurryData statistics

		/// <summary>
		/// Length in seconds of one Game_Duration unit, so totalTime counts minutes of play.
		/// </summary>
		private const float recordDuration = 60.0f;

		/// <summary>
		/// Sets the first minute mark one duration ahead; for example, registering at Time.time 5
		/// makes the first tick at 65.
		/// </summary>
		private void InitRecordTime()
		{
			timeRecord = Time.time + recordDuration;
			recordStateModel.totalSessionNum++;
		}

		/// <summary>
		/// Checked every frame. When the mark has passed, the next mark is measured from now, not
		/// from the old mark, so a tick at 65.02 sets the next one to 125.02 and at most one minute
		/// is added per frame even after a long stall.
		/// </summary>
		private void CheckRecordTime()
		{
			if (timeRecord < Time.time)
			{
				timeRecord = Time.time + recordDuration;
				recordStateModel.totalTime++;
			}
		}

		private float timeRecord;
		/// <summary>
		/// Maps a scene to the label used in event names; a scene without a case gives
		/// "Empty_Scene".
		/// </summary>
		public string GetFlurryStringBySceneId(GameSceneID pTargetSceneId, bool isPartyDesign = false)
		{
			string flurryId = "Empty_Scene";
			switch (pTargetSceneId)
			{
			case GameSceneID.CoverPage:
				flurryId = "Cover_Page";
				break;
			case GameSceneID.Map:
				flurryId = "MAP";
				break;
			case GameSceneID.Dress:
				flurryId = "DU";
				break;
			case GameSceneID.PhotoStudio:
				flurryId = "Photobooth";
				break;
			case GameSceneID.Feed:
				flurryId = "Kitchen";
				break;
			case GameSceneID.Race:
				flurryId = "race";
				break;
			case GameSceneID.Clinic:
				flurryId = "Doctor";
				break;
			case GameSceneID.Bedroom:
				flurryId = "Bedroom";
				break;
			case GameSceneID.Bath:
				flurryId = "Bath room";
				break;
			case GameSceneID.Park:
				flurryId = "Main scene - park";
				break;
			}
			return flurryId;
		}

		/// <summary>
		/// Bumps the persistent purchase count, then logs On_Purchase with the session count, the
		/// minutes played and the scene label joined to the store name, such as "MAP_" plus
		/// pStoreName.
		/// </summary>
		public void PurchaseRecord(string pStoreName)
		{
			recordStateModel.totalPurchaseNum++;

			string[] pParaNames = new string[] {
				"Session_Number",
				"Game_Duration",
				"Scene_Name"
			};

			string[] pParaValues = new string[] {
				recordStateModel.totalSessionNum.ToString(),
				recordStateModel.totalTime.ToString(),
				GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + pStoreName
			};

			LogEvent("On_Purchase", pParaNames, pParaValues);
		}

		/// <summary>
		/// Sends one separate event per parameter pair rather than one event holding all pairs;
		/// with pNeedSceneId the event name gets the scene label as a prefix.
		/// </summary>
		public void CommonButtonClickRecord(string pEventName, string[] pParameterNames, string[] pParameterValues, bool pNeedSceneId)
		{
			if (pNeedSceneId)
			{
				pEventName = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + pEventName;
			}

			for (int i = 0; i < pParameterNames.Length; i++)
			{
				LogEvent(pEventName, pParameterNames[i], pParameterValues[i]);
			}
		}

		/// <summary>
		/// pIndex must be a boxed int or the cast throws. Example: "Dressup_Hat" with index 0 in
		/// the Dress scene strips the prefix and logs "DU_Hat_1".
		/// </summary>
		public void ButtonRvAvailableRecord(object pParameterValues, object pIndex)
		{
			string _name = pParameterValues.ToString();
			string[] _splitStr = { "Dressup_", "Makeup_" };
			for (int i = 0; i < _splitStr.Length; i++)
			{
				if (_name.Contains(_splitStr[i]))
				{
					_name = _name.Replace(_splitStr[i], string.Empty);
				}
			}
			_name = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + _name + "_" + ((int)pIndex + 1);
			LogEvent("Rewarded_Videos_Available_Impression", "Video", _name);
		}

		/// <summary>
		/// Same name building as the impression record above, logged under the clicked event
		/// instead.
		/// </summary>
		public void ButtonRvClickedRecord(object pParameterValues, object pIndex)
		{
			string _name = pParameterValues.ToString();
			string[] _splitStr = { "Dressup_", "Makeup_" };
			for (int i = 0; i < _splitStr.Length; i++)
			{
				if (_name.Contains(_splitStr[i]))
				{
					_name = _name.Replace(_splitStr[i], string.Empty);
				}
			}
			_name = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + _name + "_" + ((int)pIndex + 1);
			LogEvent("Rewarded_Videos_Available_Clicked", "Video", _name);
		}

		/// <summary>
		/// Unlike the button variants, the value is used as given, with no prefix stripping and no
		/// index.
		/// </summary>
		public void PaintRvClickedRecord(string pParameterValues)
		{
			string _name = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + pParameterValues;
			LogEvent("Rewarded_Videos_Available_Clicked", "Video", _name);
		}

		public void PaintRvAvailableRecord(string pParameterValues)
		{
			string _name = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_" + pParameterValues;
			LogEvent("Rewarded_Videos_Available_Impression", "Video", _name);
		}

		/// <summary>
		/// A pId of 0 means the current scene. In the done-click case the counter goes up before it
		/// is read, so in the first flow a locked Map scene logs the pair From_Done_Click =
		/// "1_MAP_locked" and "1_Progress" = the new count.
		/// </summary>
		public void StartSceneEntryFlurry(bool pLock, GameSceneID pId = 0, bool pIsPartyDesign = false)
		{
			GameSceneID _id = pId == 0 ? gameData.currentSceneId : pId;
			string clickType = "From_Other";
			string videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
			string lockValue = "_unlocked";
			string describeValue = "2_";

			if (pLock)
			{
				lockValue = "_locked";
			}

			// FirstFlow picks the "1_" prefix for both the progress parameter name and the
			// done-click value; otherwise "2_" is used.
			if (recordStateModel.FirstFlow)
			{
				describeValue = "1_";
			}
			switch (gameData.ClickEnteySceneType)
			{
			case EnteySceneClickType.From_Other:
				clickType = "From_Other";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
				break;
			case EnteySceneClickType.From_Thought_Bubble_Click:
				clickType = "From_Thought_Bubble_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Invite_Click:
				clickType = "From_Invite_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Map_Click:
				clickType = "From_Map_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Done_Click:
				gameData.clickNumVbutton++;
				clickType = "From_Done_Click";
				videoEventValue = describeValue + GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			default:
				clickType = "From_Other";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
				break;
			}

			string[] pParaNames = new string[] {
				clickType,
				describeValue + "Progress"
			};

			string[] pParaValues = new string[] {
				videoEventValue,
				gameData.clickNumVbutton.ToString()
			};

			LogEvent("Scene_Entry", pParaNames, pParaValues);
		}


		/// <summary>
		/// Same values as StartSceneEntryFlurry, logged as App_Closed, but the done-click case does
		/// not add to clickNumVbutton.
		/// </summary>
		public void StartAppCloseFlurry(bool pLock, GameSceneID pId = 0, bool pIsPartyDesign = false)
		{
			GameSceneID _id = pId == 0 ? gameData.currentSceneId : pId;
			string clickType = "From_Other";
			string videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
			string lockValue = "_unlocked";
			string describeValue = "2_";

			if (pLock)
			{
				lockValue = "_locked";
			}

			if (recordStateModel.FirstFlow)
			{
				describeValue = "1_";
			}
			switch (gameData.ClickEnteySceneType)
			{
			case EnteySceneClickType.From_Other:
				clickType = "From_Other";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
				break;
			case EnteySceneClickType.From_Thought_Bubble_Click:
				clickType = "From_Thought_Bubble_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Invite_Click:
				clickType = "From_Invite_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Map_Click:
				clickType = "From_Map_Click";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			case EnteySceneClickType.From_Done_Click:
				clickType = "From_Done_Click";
				videoEventValue = describeValue  + GetFlurryStringBySceneId(_id, pIsPartyDesign) + lockValue;
				break;
			default:
				clickType = "From_Other";
				videoEventValue = GetFlurryStringBySceneId(_id, pIsPartyDesign);
				break;
			}

			string[] pParaNames = new string[] {
				clickType,
				describeValue + "Progress"
			};

			string[] pParaValues = new string[] {
				videoEventValue,
				gameData.clickNumVbutton.ToString()
			};

			LogEvent("App_Closed", pParaNames, pParaValues);
		}

		/// <summary>
		/// Starts a timed event named after the scene and lock state; EndCurSceneDurationFlurry
		/// must be called later with the same scene and lock value to close it.
		/// </summary>
		public void StartCurSceneDurationFlurry(bool pLock, GameSceneID pId = 0)
		{
			GameSceneID _id = pId == 0 ? gameData.currentSceneId : pId;

			if (pLock)
			{
				LogStartEvent(GetFlurryStringBySceneId(_id, false) + "_duration_locked");
			}
			else
			{
				LogStartEvent(GetFlurryStringBySceneId(_id, false) + "_duration_unlocked");
			}
		}

		/// <summary>
		/// Used when a scene unlocks while open: it closes the locked timer and opens the unlocked
		/// one for the same scene.
		/// </summary>
		public void ChangeCurSceneDurationFlurry(GameSceneID pId = 0)
		{
			GameSceneID _id = pId == 0 ? gameData.currentSceneId : pId;
			LogEndEvent(GetFlurryStringBySceneId(_id, false) + "_duration_locked");
			LogStartEvent(GetFlurryStringBySceneId(_id, false) + "_duration_unlocked");
		}

		public void EndCurSceneDurationFlurry(bool pLock, GameSceneID pId = 0)
		{
			GameSceneID _id = pId == 0 ? gameData.currentSceneId : pId;

			if (pLock)
			{
				LogEndEvent(GetFlurryStringBySceneId(_id, false) + "_duration_locked");
			}
			else
			{
				LogEndEvent(GetFlurryStringBySceneId(_id, false) + "_duration_unlocked");
			}
		}

		/// <summary>
		/// Keeps a persistent entry counter in recordStateModel, starting at 1 on the first call,
		/// and sends it with the session count and minutes under an event name such as
		/// "MAP_entry_locked".
		/// </summary>
		public void RecordSceneEntryTimesFlurry(bool pLock, string pSceneName)
		{
			string _key = "Scene_Entries_Count";
			if (!recordStateModel.HasIntKey(_key))
			{
				recordStateModel.SetInt(_key, 1);
			}
			else
			{
				int _count = recordStateModel.GetInt(_key);
				_count++;
				recordStateModel.SetInt(_key, _count);
			}

			string pValue = pLock ? "_entry_locked" : "_entry_unlocked";

			string[] pParaNames = new string[] {
				"Session_Number",
				"Game_Duration",
				"Scene_Entries_Count"
			};

			string[] pParaValues = new string[] {
				recordStateModel.totalSessionNum.ToString(),
				recordStateModel.totalTime.ToString(),
				recordStateModel.GetInt(_key).ToString()
			};

			LogEvent(pSceneName + pValue, pParaNames, pParaValues);
		}

		public void RecordSceneEntryTimesFlurry(bool pLock, GameSceneID pSceneId)
		{
			RecordSceneEntryTimesFlurry(pLock, GetFlurryStringBySceneId(pSceneId, false));
		}

		public void SceneBackToMapFlurry(GameSceneID pSceneId, string pPopName = "")
		{
		}

		public void RecordVButtonEnableFlurry()
		{
		}

		public void RecordVButtonClickedFlurry()
		{
			// Prefixes the current scene's label, such as "Kitchen_V_Button_Clicked".
			string _key = GetFlurryStringBySceneId(gameData.currentSceneId, false) + "_V_Button_Clicked";
			LogEvent(_key);
		}

		public void RecordVButtonClickedFlurry(string pEventName)
		{
			string _key = pEventName + "_V_Button_Clicked";
			LogEvent(_key);
		}

		public void RecordSecondFlowSceneEntry(bool pLock, GameSceneID pSceneID, int pNeedRecordTimes)
		{
		}
		#endregion

		#region Click Depth record

		/// <summary>
		/// Records the store click flurry.
		/// </summary>
		public void RecordStoreClickFlurry(StoreType pStoreType, string pItemId)
		{
			// The Clicks value is the display name of the tapped store item, and the event name
			// depends on whether it is the main store or the mini store.
			string[] pParaNames = new string[] {					
				"Clicks",
				"Session_Number",
				"Game_Duration"
			};

			string[] pParaValues = new string[] {
				getStoreButtonFlurryName(pItemId),
				recordStateModel.totalSessionNum.ToString(),
				recordStateModel.totalTime.ToString()
			};

			LogEvent(getStoreFlurryName(pStoreType), pParaNames, pParaValues);
		}

		public void RecordSceneEntryProgressFlurry(string pFunnelType)
		{
			// Sends the current click counter as the progress value under the funnel type's name.
			LogEvent("Scene_Entry", pFunnelType + "_Progress",
			         gameData.clickNumVbutton.ToString());
		}

		public void RecordAppClosedProgressFlurry(string pFunnelType)
		{
			LogEvent("App_Closed", pFunnelType + "_Progress",
				gameData.clickNumVbutton.ToString());
		}

		public void RecordAppClosedGameDurationMinFlurry()
		{
			LogEvent("App_Closed",  "Game_Duration",
				recordStateModel.totalTime.ToString());
		}
		#endregion

		/// <summary>
		/// Mini stores are named after the current scene, such as "Bedroom store"; every other
		/// store type is "main store".
		/// </summary>
		private String getStoreFlurryName(StoreType pStoreType)
		{
			String rlt = "main store";

			if (pStoreType == StoreType.Mini)
			{
				rlt = GetFlurryStringBySceneId(gameData.currentSceneId, false) + " store";
			}

			return rlt;
		}

		/// <summary>
		/// Gets the storebutton flurry name.
		/// </summary>
		private string getStoreButtonFlurryName(string pId)
		{
			// Any id without a case is reported as "Close".
			String rlt = "Close";

			switch (pId)
			{
			case "close":
				rlt = "Close";
				break;

			case "mainstore":
				rlt = "Main_Store";
				break;			      

			case "restore":
				rlt = "Restore";
				break;	

			case "com.zenmenia.babyboss.noads":
				rlt = "Remove Ads";
				break;

			case "com.zenmenia.babyboss.bath":
				rlt = "Bathroom_Item";
				break;

			case "com.zenmenia.babyboss.allitems":
				rlt = "AllItems";
				break;


			case "com.zenmenia.babyboss.park":
				rlt = "Park_Item";
				break;

			case "com.zenmenia.babyboss.doctor":
				rlt = "Clinic_Item";
				break;

			case "com.zenmenia.babyboss.photobooth":
				rlt = "Photo_Item";
				break;

			case "com.zenmenia.babyboss.fullversion":
				rlt = "Full_Version";
				break;
			}

			return rlt;
		}

		#region permission

		/// <summary>
		/// Permission READ_EXTERNAL_STORAGE
		/// </summary>
		public const string PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";

		/// <summary>
		/// Permission WRITE_EXTERNAL_STORAGE
		/// </summary>
		public const string PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

		/// <summary>
		/// Permission CAMERA
		/// </summary>
		public const string PERMISSION_CAMERA = "android.permission.CAMERA";

		/// <summary>
		/// Permission RECORD_AUDIO
		/// </summary>
		public const string PERMISSION_RECORD_AUDIO = "android.permission.RECORD_AUDIO";

		[Inject]
		public IModalityManager modalityManager{ get; set;}
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }

		// Permission Request flags, profile to save those flags
		private Dictionary<string, int> mPermissionFlagsMapping;

		/// <summary>
		/// READ and WRITE external storage share one bit, so asking for either one marks both as
		/// already asked.
		/// </summary>
		private void InitPermissionFlagMapping()
		{
			mPermissionFlagsMapping = new Dictionary<string, int>();

			// currently require permissions
			mPermissionFlagsMapping.Add(PERMISSION_CAMERA, 0x1 << 0);
			mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, 0x1 << 1);
			mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, 0x1 << 1);
			mPermissionFlagsMapping.Add(PERMISSION_RECORD_AUDIO, 0x1 << 2);
		}

		/// <summary>
		/// Builds the mapping on first use. RequestPermission calls it only for this side effect
		/// and then reads the field directly.
		/// </summary>
		private Dictionary<string, int> getPermissionFlagMapping()
		{
			if (mPermissionFlagsMapping == null)
			{
				InitPermissionFlagMapping();
			}

			return mPermissionFlagsMapping;
		}

		/// <summary>
		/// Coroutine that reports the result through pEndAction. A permission missing from the
		/// mapping is never requested and reports false.
		/// </summary>
		public IEnumerator RequestPermission(string pPermission, string pRequestRationale, Action<bool> pEndAction)
		{
			bool granted = false;
			Debug.LogWarning("RequestPermission: [" + pPermission + "] " + pRequestRationale);
			getPermissionFlagMapping();

			if (mPermissionFlagsMapping.ContainsKey(pPermission))
			{
				AndroidPermissionsWrapper wrapper = AndroidPermissionsWrapper.Instance;
				bool shouldShowRationale = false;
				bool shouldRequested = true;

				// Already granted: nothing is shown or requested.
				if (wrapper.CheckSelfPermission(pPermission))
				{
					granted = true;
					shouldRequested = false;
				}
				else if (wrapper.ShouldShowRequestPermissionRationale(pPermission))
				{
					Debug.Log("RequestPermission: ShouldShowRequestPermissionRationale -> true");
					shouldShowRationale = true;
				}
				else if ((recordStateModel.PermissionRequestFlag & mPermissionFlagsMapping[pPermission]) != 0)
				{
					shouldShowRationale = true;
					shouldRequested = false;
					Debug.Log("RequestPermission: already request");
				}

				if (shouldShowRationale)
				{
					Debug.Log("RequestPermission: show request rationale");
					string title = GameLocalization.Get("txt_prompt_title_info");
					string okButton = GameLocalization.Get("txt_prompt_button_ok");
					string cancelButton = string.Empty;

					if (!shouldRequested)
					{
						okButton = GameLocalization.Get("txt_permission_open_settings");
						cancelButton = GameLocalization.Get("txt_prompt_button_no");
					}

					bool clickOK = false;
					yield return StartCoroutine(ShowAlert(title, pRequestRationale, okButton, cancelButton, delegate(bool ok)
						{
							clickOK = ok;
						}));

					// Cancel here leaves shouldRequested false, so granted stays false. OK opens
					// the settings screen, waits two frames, then requests again.
					if (!shouldRequested && clickOK)
					{
						Debug.Log("RequestPermission: OpenAppSettings start");
						OpenAppSettings();
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						shouldRequested = true;
						Debug.Log("RequestPermission: OpenAppSettings end");
					}
				}

				if (shouldRequested)
				{
					// Records the bit before asking so a later refusal is routed to the settings
					// branch above.
					recordStateModel.PermissionRequestFlag |= mPermissionFlagsMapping[pPermission];
					Debug.Log("RequestPermission: request start");
					bool processing = true;

					// Takes the result of the matching permission from the callback and ends the
					// wait even if no match is found.
					Action<string[], bool[]> requestResultEvent = delegate(string[] permissions, bool[] grants)
					{
						for (int i = 0; i < permissions.Length; i++)
						{
							Debug.Log("RequestPermission: [" + permissions[i] + "]<->[" + pPermission + "]: " + grants[i]);
							if (string.Equals(permissions[i], pPermission))
							{
								granted = grants[i];
								break;
							}
						}
						processing = false;
					};

					wrapper.OnRequestPermissionsResultEvent += requestResultEvent;
					wrapper.RequestPermissions(new string[]{ pPermission });

					// On Android the coroutine waits frame by frame for the callback. Elsewhere it
					// waits one second and sets granted by a random coin flip.
					if (Application.platform == RuntimePlatform.Android)
					{
						while (processing)
						{
							yield return new WaitForEndOfFrame();
						}
					}
					else
					{
						yield return new WaitForSeconds(1.0f);
						granted = UnityEngine.Random.value < 0.5f;
						processing = false;
					}

					// Unsubscribes so later requests do not run this closure.
					wrapper.OnRequestPermissionsResultEvent -= requestResultEvent;
					Debug.Log("RequestPermission: request end -> granted: " + granted);
				}
			}

			if (pEndAction != null)
			{
				pEndAction(granted);
			}
		}

		/// <summary>
		/// Shows the alert prefab through the modality manager, fills in its texts and polls each
		/// frame until a button signal clears processing. An empty pButtonTwo is passed along to
		/// the content adjuster as the second label.
		/// </summary>
		private IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, Action<bool> pEndAction)
		{
			clickOne = false;
			bool onlyOneButton = string.IsNullOrEmpty(pButtonTwo);
			processing = true;
			nameButtonSignal.AddListener(clickEvent);
			IModalHandle handle = modalityManager.Add(new AppModalHandle("Commons/ShowAlertViewUIPrefab", IModalMaskType.NonMasked), true, false);
			GameUIAlertViewContentAdjuster adjuster = handle.Parent.GetComponentInChildren<GameUIAlertViewContentAdjuster>();
			adjuster.UpdateContent(pTitle, pMessage, pButtonOne, pButtonTwo);

			while (processing)
			{
				yield return null;
			}

			nameButtonSignal.RemoveListener(clickEvent);

			if (pEndAction != null)
			{
				pEndAction(clickOne);
			}
		}

		/// <summary>
		/// Any button name from the signal ends the wait; the result is read after the delay.
		/// </summary>
		private void clickEvent(string pButtonName)
		{
			StartCoroutine(waitForTimeClickEvent(pButtonName));
		}

		private IEnumerator waitForTimeClickEvent(string pButtonName)
		{
			// Waits 0.3 seconds before ending the wait; only the button named "ShowAlertViewOne"
			// counts as OK.
			yield return new WaitForSeconds(0.3f);
			clickOne = pButtonName == "ShowAlertViewOne";
			processing = false;
		}

		/// <summary>
		/// Uses JNI to start the app-details settings screen for this package, built from a
		/// "package:" URI and the Settings action constant. It works only on Android.
		/// </summary>
		private void OpenAppSettings()
		{
			AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			// get android linsten action constant string
			AndroidJavaClass jcSettings = new AndroidJavaClass("android.provider.Settings");
			string actionStr = jcSettings.GetStatic<string>("ACTION_APPLICATION_DETAILS_SETTINGS");

			// get package uri
			string packageName = joActivity.Call<string>("getPackageName");
			AndroidJavaClass jcUri = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject joUri = jcUri.CallStatic<AndroidJavaObject>("parse", "package:" + packageName);

			// send intent
			AndroidJavaObject joIntent = new AndroidJavaObject("android.content.Intent", actionStr, joUri);
			joActivity.Call("startActivity", joIntent);
		}

		#endregion
	}
}
