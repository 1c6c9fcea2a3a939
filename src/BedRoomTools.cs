/*
 * Drives the bedroom tools from signals on the shared BedRoomData singleton. A show request picks
 * and reveals a tool, a use signal reports success or refusal, and a finish signal turns the
 * stored mood change into a mood add or reduce signal. The handlers here and the want controller
 * share state through BedRoomData.Instance, chiefly currentWant, currentUseToolType and
 * moodAddValue. Bedroom listeners are attached in OnEnable and detached in OnDisable, while the
 * mood-bad listener follows OnRegister and OnUnRegister. Separately, Update raises an idle want
 * bubble when nothing is in use.
 */
using System;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Services;
using UnityEngine;
using TabTale.Plugins.IAP;
using SoomlaGoogleV4;

public class BedRoomTools : GameView {

	[Inject]
	public GameData gameData {get;set;}

	[Inject]
	public IModalityManager modalityManager{get; set;}

	[Inject]
	public SoundManager soundManager{ get; set;}

	private TabTale.IModalHandle uiEffectPopup;
	/// <summary>
	/// The tool now shown, or null if none; a new show request must wait for this one to hide
	/// first.
	/// </summary>
	private IBedRoomTools currentTools;
	public BedRoomPacifierTool pacifierTool;

	public BedRoomBabyBearTool babyBearTool;

	public BedRoomRadioTool radioTool;

	public BedRoomWantSomethingController want;
	/// <summary>
	/// The tool type queued while the current tool hides; onHideCallBack shows it and then sets
	/// this back to None.
	/// </summary>
	private BedRoomToolType needShowType;
	protected override void OnRegister()
	{
		base.OnRegister();
		gameData.MoodBadSignal.AddListener(onMoodBadHandler);
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
		gameData.MoodBadSignal.RemoveListener(onMoodBadHandler);
	}

	protected override void OnEnable () {
		base.OnEnable ();
		BedRoomData.Instance.bedRoomShowTool.AddListener (onBedRoomShowToolHandler);
		BedRoomData.Instance.bedRoomToolSelectOk.AddListener (onBedRoomToolSelectOkHandler);
		BedRoomData.Instance.bedRoomUseTool.AddListener (onBedRoomUseToolHandler);
		BedRoomData.Instance.bedRoomUseToolFinish.AddListener (onBedRoomUseToolFinishHandler);
		BedRoomData.Instance.bedRoomBeginPopBook.AddListener (onBedRoomBeginPopBookHandler);
		BedRoomData.Instance.bedRoomShowWantPop.AddListener (onBedRoomShowWantPopHandler);
		BedRoomData.Instance.bedRoomReadyListenToTheRadio.AddListener (onBedRoomReadyListenToTheRadioHandler);
		BedRoomData.Instance.bedRoomThrow.AddListener (onBedRoomThrowHandler);
		BedRoomData.Instance.showWantMilk.AddListener (onShowWantMilkHandler);

		BedRoomData.Instance.bedroomPlaySound.AddListener (onBedroomPlaySoundHandler);
		BedRoomData.Instance.bedroomStopSoundLayer.AddListener (onBedroomStopSoundLayer);

		BedRoomData.Instance.toggleBedroomWant.AddListener (onToggleBedroomWant);
	}

	/// <summary>
	/// A bad mood drops any pending want by clearing the bubble through the want controller.
	/// </summary>
	void onMoodBadHandler ()
	{
		if (want != null) {
			want.setCurrentWant (null);
		}
	}

	protected override void OnDisable () {
		base.OnDisable ();
		BedRoomData.Instance.bedRoomShowTool.RemoveListener (onBedRoomShowToolHandler);
		BedRoomData.Instance.bedRoomToolSelectOk.RemoveListener (onBedRoomToolSelectOkHandler);
		BedRoomData.Instance.bedRoomUseTool.RemoveListener (onBedRoomUseToolHandler);
		BedRoomData.Instance.bedRoomUseToolFinish.RemoveListener (onBedRoomUseToolFinishHandler);
		BedRoomData.Instance.bedRoomBeginPopBook.RemoveListener (onBedRoomBeginPopBookHandler);
		BedRoomData.Instance.bedRoomShowWantPop.RemoveListener (onBedRoomShowWantPopHandler);
		BedRoomData.Instance.bedRoomReadyListenToTheRadio.RemoveListener (onBedRoomReadyListenToTheRadioHandler);
		BedRoomData.Instance.bedRoomThrow.RemoveListener (onBedRoomThrowHandler);
		BedRoomData.Instance.showWantMilk.RemoveListener (onShowWantMilkHandler);

		BedRoomData.Instance.bedroomPlaySound.RemoveListener (onBedroomPlaySoundHandler);
		BedRoomData.Instance.bedroomStopSoundLayer.RemoveListener(onBedroomStopSoundLayer);

		BedRoomData.Instance.toggleBedroomWant.RemoveListener(onToggleBedroomWant);
	}


	/// <summary>
	/// A request for the tool already shown is ignored. If another tool is shown, the request is
	/// queued and that tool is hidden, so the switch below runs only once nothing is shown, through
	/// onHideCallBack.
	/// </summary>
	void onBedRoomShowToolHandler (BedRoomToolType type)
	{
		if (currentTools != null && currentTools.getToolType () == type) {
			return;
		}

		if (currentTools != null) {
			// Remembered so onHideCallBack can show this type once the current tool has finished
			// hiding.
			needShowType = type;
			// Closing the radio while it is not being listened to (type None) plays its set-down
			// animation and stops the Main sound layer.
			if (currentTools.getToolType () == BedRoomToolType.Radio && type == BedRoomToolType.None &&  (BedRoomData.Instance.inListenToTheRadio ==false)) {
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio , BedRoomData.BED_RADIO_SET);
				soundManager.StopSoundLayer(SoundLayer.Main);
			}
			currentTools.hide (onHideCallBack);
			// A pending want for some other tool is dropped when a different real tool is
			// requested; a None request keeps it.
			if (BedRoomData.Instance.currentWant != null && BedRoomData.Instance.currentWant.type != type && type != BedRoomToolType.None) {
				want.setCurrentWant (null);
			}
			return;
		}

		if (BedRoomData.Instance.currentWant != null && BedRoomData.Instance.currentWant.type != type && type != BedRoomToolType.None) {
			want.setCurrentWant (null);
		}
		switch (type) {
		case BedRoomToolType.Pacifier:
			currentTools = pacifierTool;
			break;
		case BedRoomToolType.BabyBear:
			currentTools = babyBearTool;
			break;
		case BedRoomToolType.Radio:
			// Only an Unlike result shows the radio tool and keeps it as current; other results
			// just play the rising animations.
			if (BedRoomData.Instance.listenToTheRadioResult == BedRoomBabyIsLike.Unlike) {
				radioTool.show ();
				currentTools = radioTool;
			}
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_RADIOSET);
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio , BedRoomData.BED_RADIO_RISING);
			break;
		case BedRoomToolType.Book:
			BedRoomData.Instance.bedroomPlaySound.Dispatch ("2.28", SoundLayer.Main);
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_READBOOK);
			// Book and bottle have no draggable tool here and report a successful use at once,
			// with index 0.
			BedRoomData.Instance.bedRoomUseTool.Dispatch (BedRoomToolType.Book, true, 0);
			break;
		case BedRoomToolType.FeedingBottle:
			want.setCurrentWant (null);
			BedRoomData.Instance.bedRoomUseTool.Dispatch (BedRoomToolType.FeedingBottle, true, 0);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Clears the current tool and then replays the queued request. Because currentTools is now
	/// null, the replay goes straight to the switch. The reset comes after the call so the queued
	/// type is used only once.
	/// </summary>
	private void onHideCallBack (BedRoomToolType type)
	{
		currentTools = null;
		if (needShowType != BedRoomToolType.None) {
			onBedRoomShowToolHandler(needShowType);
		}
		needShowType = BedRoomToolType.None;
	}

	/// <summary>
	/// Detaches itself and drops the handle so a closed book popup is not referenced again.
	/// </summary>
	private void ProcessPopupFinishedEvent(IModalHandle pModalHandle)
	{
		if (uiEffectPopup != null) {
			uiEffectPopup.CloseCompleteEvent -= ProcessPopupFinishedEvent;
			uiEffectPopup = null;
		}
	}

	/// <summary>
	/// A confirmed choice of the shown tool hides it with no callback, so no queued type is
	/// replayed.
	/// </summary>
	void onBedRoomToolSelectOkHandler (BedRoomToolType type ,int index)
	{
		if (currentTools != null && currentTools.getToolType () == type) {
			currentTools.hide (null);
			currentTools = null;
		}
	}


	/// <summary>
	/// Draws from 1 to 5, since Range's integer upper bound is exclusive, and draws again on a
	/// match. For example, selectIndex 3 can yield 1, 2, 4 or 5. An index outside 1..5 is returned
	/// on the first draw.
	/// </summary>
	private int getRandomIndexBut (int selectIndex)
	{
		var tempIndex = UnityEngine.Random.Range(1,6);

		if (tempIndex == selectIndex) {
			return getRandomIndexBut (selectIndex);
		} else {
			return tempIndex;
		}
	}

	/// <summary>
	/// On success, the tool is marked as in use, the right panel is hidden, dragging is disabled
	/// and Update's idle wants pause. Its animations play and +0.2 mood is stored for the finish
	/// handler. On refusal, a refused animation plays and, for pacifier and bear, a want is created
	/// only if none is pending.
	/// </summary>
	void onBedRoomUseToolHandler (BedRoomToolType type , bool success,int selectIndex)
	{

		switch (type) {
		case BedRoomToolType.Pacifier:
			if (success) {
				gameData.EnableMoodAutoReduceSignal.Dispatch (false);

				BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(false);
				BedRoomData.Instance.currentUseToolType = BedRoomToolType.Pacifier;
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.BED_SUCK_PACIFIER);
			    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Pacifier , BedRoomData.PACIFIER);

				BedRoomData.Instance.bedroomPlaySound.Dispatch ("2.91", SoundLayer.Main);

				BedRoomData.Instance.moodAddValue = 0.2f;
				want.popHide ();
			} else {

				gameData.EnableMoodAutoReduceSignal.Dispatch (false);

				if (BedRoomData.Instance.currentWant == null) {
					// The new want asks for a variant other than the one just refused.
					BedRoomData.Instance.currentWant = new BedRoomWantSomething (BedRoomToolType.Pacifier, getRandomIndexBut(selectIndex));
				}

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.COMMON_REFUSED_THINGS);
			}
			break;
		case BedRoomToolType.BabyBear:
			if (success) {
				gameData.EnableMoodAutoReduceSignal.Dispatch (false);
				BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(false);
				BedRoomData.Instance.currentUseToolType = BedRoomToolType.BabyBear;
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.BED_PLAYTEDDYBEAR);
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Bear , BedRoomData.BEAR);

				BedRoomData.Instance.bedroomPlaySound.Dispatch ("2.90", SoundLayer.Main);

				BedRoomData.Instance.moodAddValue = 0.2f;
				want.popHide ();
			} else {

				gameData.EnableMoodAutoReduceSignal.Dispatch (false);

				if (BedRoomData.Instance.currentWant == null) {
					BedRoomData.Instance.currentWant = new BedRoomWantSomething (BedRoomToolType.BabyBear, getRandomIndexBut(selectIndex));
				}

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.COMMON_REFUSED_THINGS);
			}
			break;
		case BedRoomToolType.Radio:
			if (success) {
				BedRoomData.Instance.inListenToTheRadio = true;
				BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(false);
				BedRoomData.Instance.currentUseToolType = BedRoomToolType.Radio;
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.BED_LAYDOWN_0);
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio , BedRoomData.BED_RADIO_PLAY_LOOP);

				soundManager.StopSoundLayer (SoundLayer.Music);
				// Music starts only if radio music is not already flagged as playing. The success
				// path leaves the flag as it is, while the refusal path sets it afterward, so a
				// second refusal finds it set and starts no other track.
				if (!BedRoomData.Instance.inPlayRadioMusic) {
					soundManager.PlaySound (new List<string>{"sleep_music_0" + BedRoomData.getRandomRadioPlayIndex()}, SoundLayer.Main, true);
				}

				BedRoomData.Instance.moodAddValue = 0.2f;
			} else {
				soundManager.StopSoundLayer (SoundLayer.Music);
				if (!BedRoomData.Instance.inPlayRadioMusic) {
					soundManager.PlaySound (new List<string>{"sleep_music_0" + BedRoomData.getRandomRadioPlayIndex()}, SoundLayer.Main, true);
				}
				BedRoomData.Instance.inPlayRadioMusic = true;
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio , BedRoomData.BED_RADIO_PLAY_LOOP);
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.COMMON_REFUSED_RADIO);
			}
			break;
		case BedRoomToolType.Book:
			if (success) {
				gameData.EnableMoodAutoReduceSignal.Dispatch (false);

				BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(false);
				BedRoomData.Instance.currentUseToolType = BedRoomToolType.Book;
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Book , BedRoomData.BOOK);

				BedRoomData.Instance.moodAddValue = 0.2f;
			}
			break;
		case BedRoomToolType.FeedingBottle:
			if (success) {
				gameData.EnableMoodAutoReduceSignal.Dispatch (false);

				BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(false);
				BedRoomData.Instance.currentUseToolType = BedRoomToolType.FeedingBottle;
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);
				BedRoomData.Instance.moodAddValue = 0.2f;

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.BED_FEED_MILK);
				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Bottle , BedRoomData.MILK);
			} else {
				// A bottle refusal also replaces an idle want (type None) with a bottle want at
				// index 1.
				if (BedRoomData.Instance.currentWant == null || (BedRoomData.Instance.currentWant != null && BedRoomData.Instance.currentWant.type == BedRoomToolType.None)) {
					BedRoomData.Instance.currentWant = new BedRoomWantSomething (BedRoomToolType.FeedingBottle, 1);
				}

				BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body , BedRoomData.COMMON_REFUSED_THINGS);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Ends a use by clearing the tool and the radio flag, then applies the stored mood once and
	/// resets it to 0. For example, +0.2 dispatches StartMoodAddSignal(0.2), and the -0.1 from a
	/// throw dispatches StartMoodReduceSignal(0.1).
	/// </summary>
	void onBedRoomUseToolFinishHandler ()
	{
		currentTools = null;
		BedRoomData.Instance.inListenToTheRadio = false;
		if (BedRoomData.Instance.moodAddValue != 0) {
			if (BedRoomData.Instance.moodAddValue > 0) {
				gameData.StartMoodAddSignal.Dispatch (BedRoomData.Instance.moodAddValue);
			} else {
				gameData.StartMoodReduceSignal.Dispatch (- (BedRoomData.Instance.moodAddValue));
			}
			BedRoomData.Instance.moodAddValue = 0;
		}

		if (BedRoomData.Instance.currentUseToolType != BedRoomToolType.None) {
			BedRoomData.Instance.currentUseToolType = BedRoomToolType.None;
		}

		// Auto reduce is re-enabled only when gameData is not already processing it.
		if (!gameData.isProcessingAutoReduce) {
			gameData.EnableMoodAutoReduceSignal.Dispatch (true);
		}
	}

	void onBedRoomBeginPopBookHandler ()
	{
		// Opens the book prefab unmasked; the handle is kept until its close event clears it.
		uiEffectPopup = modalityManager.Add (new AppModalHandle (this.bookPrefab, IModalMaskType.NonMasked), true, false);
		uiEffectPopup.CloseCompleteEvent += ProcessPopupFinishedEvent;
	}

	/// <summary>
	/// Step 1 shows the pending want's bubble. Any other step shows the matching pacifier or bear
	/// tool as current and re-enables the panel and dragging. If there is no want controller or no
	/// pending want, nothing happens.
	/// </summary>
	void onBedRoomShowWantPopHandler (int step)
	{
		if (want != null && BedRoomData.Instance.currentWant != null) {
			if (step == 1) {
				want.setCurrentWant (BedRoomData.Instance.currentWant);
			} else {
				if (BedRoomData.Instance.currentWant.type == BedRoomToolType.Pacifier) {
					currentTools = pacifierTool;
					pacifierTool.show ();
					BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(true);
					BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (true);
				}

				if (BedRoomData.Instance.currentWant.type == BedRoomToolType.BabyBear) {
					currentTools = babyBearTool;
					babyBearTool.show ();
					BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch(true);
					BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (true);
				}
			}
		}
	}

	void onBedRoomReadyListenToTheRadioHandler ()
	{
		// Yields 1 to 3 inclusive, passed on as the select index.
		int index = UnityEngine.Random.Range (1, 4);
		// Like and Unlike go through the use handler as success or refusal; Throw only plays the
		// throw animations.
		switch (BedRoomData.Instance.listenToTheRadioResult) {
		case BedRoomBabyIsLike.Like:
			BedRoomData.Instance.bedRoomUseTool.Dispatch (BedRoomToolType.Radio, true,index);
			break;
		case BedRoomBabyIsLike.Throw:
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_BABY_THROW_RADIO);
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio , BedRoomData.BED_THROW_RADIO);
			break;
		case BedRoomBabyIsLike.Unlike:
			BedRoomData.Instance.bedRoomUseTool.Dispatch (BedRoomToolType.Radio, false,index);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Hides the want bubble and stores -0.1 mood, which the finish handler applies as a reduce. A
	/// thrown bottle also plays the milk particles.
	/// </summary>
	void onBedRoomThrowHandler (BedRoomToolType type)
	{
		want.popHide ();
		BedRoomData.Instance.moodAddValue = -0.1f;
		if (type == BedRoomToolType.FeedingBottle && milkParticle!= null) {
			milkParticle.Play ();
		}
	}

	void onShowWantMilkHandler ()
	{
		// The milk game and its top UI go under separate dialog parents.
		CreateUIPopup ("Kitchen/Feed_Game_Milk",dialogUIParent);
		CreateUIPopup ("Kitchen/Feed_Game_Milk_TopUI",dialogTopUIParent);
	}

	void onBedroomPlaySoundHandler (string sName,SoundLayer layer = SoundLayer.Main)
	{
		// The third argument is true only for "activities_music".
		soundManager.PlaySound (new List<string> {sName}, layer, sName == "activities_music");
	}

	void onBedroomStopSoundLayer (SoundLayer sl)
	{
		soundManager.StopSoundLayer (sl);
	}

	/// <summary>
	/// Only a false flag has an effect, clearing the park's current want as well as the bedroom
	/// bubble.
	/// </summary>
	void onToggleBedroomWant (BedRoomToolType type ,bool b)
	{
		if (want != null) {
			if (!b) {
				ParkData.Instance.currentWant = null;
				want.setCurrentWant(null);
			}
		}
	}

	public GameObject dialogUIParent;

	public GameObject dialogTopUIParent;

	public  ParticleSystem milkParticle;

	/// <summary>
	/// Loads a prefab from Resources and returns silently if the path is missing. The name is
	/// restored because Instantiate appends "(Clone)". The copy is then set to unit scale and zero
	/// position, and its rect offsets are zeroed so it fills its anchors.
	/// </summary>
	public static void CreateUIPopup(string pPath,GameObject pParent)
	{
		GameObject uiPref = Resources.Load<GameObject>(pPath);

		if(uiPref == null)
		{
			return;
		}

		string name = uiPref.name;

		uiPref = GameObject.Instantiate(uiPref);
		uiPref.name = name;
		uiPref.transform.SetParent (pParent.transform);
		uiPref.transform.localScale = Vector3.one;
		uiPref.transform.localPosition = Vector3.zero;

		uiPref.transform.GetComponent<RectTransform>().offsetMin =Vector3.zero;
		uiPref.transform.GetComponent<RectTransform>().offsetMax = Vector3.zero;

	}

	/// <summary>
	/// Seconds spent without a want; the count pauses, rather than resetting, while Update returns
	/// early.
	/// </summary>
	private float randomWantTime;
	/// <summary>
	/// Seconds the idle want has been visible.
	/// </summary>
	private float randomWantShowTime;
	private bool inShowRandomWant;
	/// <summary>
	/// While mood is non-zero, no want is pending and no tool is in use, more than 12 accumulated
	/// seconds raise a random idle want (type None) and show it. At 60 fps that first wait is about
	/// 721 frames. After more than 5 seconds the bubble hides, which clears currentWant and lets
	/// the timer run again. Using a tool meanwhile ends the showing phase without hiding the
	/// bubble.
	/// </summary>
	private void Update(){
		if (!inShowRandomWant) {
			if (gameData.curMoodValue == 0 || BedRoomData.Instance.currentWant != null || BedRoomData.Instance.currentUseToolType != BedRoomToolType.None) {
				return;
			}
			randomWantTime += Time.deltaTime;
			if (randomWantTime > 12) {
				randomWantTime = 0;

				inShowRandomWant = true;

				BedRoomData.Instance.currentWant = new BedRoomWantSomething (BedRoomToolType.None , 0);
				want.setCurrentWant (BedRoomData.Instance.currentWant);
			}
		} else {
			if (BedRoomData.Instance.currentUseToolType != BedRoomToolType.None) {
				randomWantShowTime = 0;
				inShowRandomWant = false;
				return;
			}
			randomWantShowTime += Time.deltaTime;

			if (randomWantShowTime > 5) {
				randomWantShowTime = 0;

				want.popHide ();

				inShowRandomWant = false;
			}
		}
	}

	/// <summary>
	/// Prefab name opened as the book popup.
	/// </summary>
	private string bookPrefab = "BedRoomReadBook";
}
