/*
 * Runs the bathroom scene. On register it subscribes to the name-button, tool-finished and
 * play-animation signals and turns off multitouch. It then starts InitCharacter, which hides the
 * shared dressed character, builds a separate bath character, waits for its clothes and attaches
 * the leaf, foam and hit prefabs to the head bone. After the scene transition it dispatches
 * sceneStartSignal. Update watches five UI objects' scales to trigger the wan animation and swipe
 * tip, keeps the spa audio in step with the mute state and drives idle animation and think
 * bubbles. OnUnRegister and PlayEnd put back the multitouch setting, the hidden character's active
 * state and the recorded character scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using SwrveUnity.Helpers;
using UnityEngine.UI;


public class GameBathroomSceneManager : GameSceneManagerBase
{
	public GameObject toolsUIParent;
	public GameObject maskUI;
	private UnityEngine.GameObject mBathroomLeaf;
	private UnityEngine.GameObject mBathroomFoam;
	private UnityEngine.GameObject mHit;

	public UnityEngine.GameObject mBathroomLeafPrefab;
	public UnityEngine.GameObject mBathroomFoamPrefab;
	public UnityEngine.GameObject mHitPrefab;
	
	private BathroomWaterTracesControl m_WaterTracesCtrl;
	/// <summary>
	/// Multitouch setting as it was before register; OnUnRegister writes it back.
	/// </summary>
	private Boolean allMultiTouch;
	/// <summary>
	/// Scale the new bath character had when created, written back to it in PlayEnd.
	/// </summary>
	private Vector3 recordScale;
	/// <summary>
	/// Whether the shared dressed character was active before InitCharacter hid it; PlayEnd
	/// restores this.
	/// </summary>
	private bool recordStatus;
	public GameObject ok;
	
	[Inject] 
	public TabTale.Zenmenia.GameCommonNameButtonSignal nameButtonSignal { get; set; }

	private GameCharacterController mainCharacterController;
	private Camera mainCamera;
	public RuntimeAnimatorController animatorController;
	private Animator characterAnimator;
	/// <summary>
	/// Seconds between random updates of the animator float "Value"; at 2.0 a new value is set
	/// every two seconds.
	/// </summary>
	private float refreshTime = 2.0f;



	public GameObject thinkBubbleParent;
	private Image thinkBubbleIconImage;


	protected override void OnRegister()
	{
		base.OnRegister();
		nameButtonSignal.AddListener(ProcessNameButtonClick);
		gameData.clinicToolFinishedSignal.AddListener(ProcessToolFinishedEvent);
		gameData.playAnimSignal.AddListener(ProcessPlayAnimEvent);
		// The old value must be read before multitouch is switched off, or OnUnRegister would
		// restore false.
		allMultiTouch = Input.multiTouchEnabled;
		Input.multiTouchEnabled = false;
		maskUI.GetComponent<Mask>().enabled = true;
		mainCamera = Camera.main;
		InitUI();
		// StartCoroutine runs InitCharacter up to its first yield right away, so recordStatus and
		// recordScale are already set when this returns; characterAnimator stays null until the
		// coroutine assigns it, and Update mostly returns early until then.
		StartCoroutine(InitCharacter());
		// InitCharacter later calls setWaterAlpha and setTracesAlpha on this reference, so it has
		// to be found here first.
		m_WaterTracesCtrl =FindObjectOfType<BathroomWaterTracesControl> ();
		spray = GameObject.Find("spray").GetComponent<ParticleSystem>();
		// wan stays hidden until playAni scales it up; the two flags make the Update triggers fire
		// once each.
		wan.transform.localScale = Vector3.zero;
		waitingAllFive = true;
		waitingFirstThree = true;
		

	}

	protected override void OnUnRegister()
	{
		Input.multiTouchEnabled = allMultiTouch; 
		gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
		gameData.clinicToolFinishedSignal.RemoveListener(ProcessToolFinishedEvent);

		nameButtonSignal.RemoveListener(ProcessNameButtonClick);
		
		// Prefab references are cleared and the instances made in InitCharacter are destroyed with
		// the scene.
		mBathroomLeafPrefab = null;
		Destroy (mBathroomLeaf);
		mBathroomFoamPrefab = null;
		Destroy (mBathroomFoam);
		mHitPrefab = null;
		Destroy (mHit);	
		// tWaterTraces is assigned only in InitCharacter; a scene left before that step has no
		// traces to reset.
		if (tWaterTraces != null)
		{
			tWaterTraces.reset();
		}
		
		base.OnUnRegister();
	}

	protected override void PlayEnd(GameSceneID pSceneId)
	{
		toolsUIParent = null;
		maskUI = null;


		// Points the dress controller's current character back at the shared one instead of the
		// bath character.
		dressController.mCurCharacterTrans = dressController.mCharacterTrans;
		dressController.mCurCharacterController = dressController.mCharacterController;



		// Restores the active state read before InitCharacter hid the shared character.
		if (dressController.mCharacterTrans != null) {
			dressController.mCharacterTrans.gameObject.SetActive(recordStatus);
		}
		if (mainCharacterController != null) {
			mainCharacterController.mCharacterTrans.localScale = recordScale;
		}
		mainCharacterController = null;

		base.PlayEnd(pSceneId);
	}

	private void InitUI()
	{
		// A fresh list each time the scene registers, so the duplicate check in
		// ProcessToolFinishedEvent starts empty.
		gameData.clinicToolFinishedList = new List<ClinicToolType>();
	}

	private IEnumerator InitCharacter()
	{
		
		if (dressController.mCharacterTrans != null)
		{
			recordStatus = dressController.mCharacterTrans.gameObject.activeSelf;
			dressController.mCharacterTrans.gameObject.SetActive(false);
		}
		
		
		// The object is named "bathCharacter"; both drag tools look up its Animator through
		// GameObject.Find with that name.
		mainCharacterController = dressController.CreateNewCharacterTrans("bathCharacter", DressPersonType.tallenor, 0);
		recordScale = mainCharacterController.mCharacterTrans.localScale;
		mainCharacterController.mCharacterTrans.localPosition = new Vector3 (0, 0.2f,  0.2f );
		// Scale is forced to one for this scene; the earlier value was saved just above.
		mainCharacterController.mCharacterTrans.localScale = Vector3.one;

		// Each design entry for the current role becomes a cloth request; the loop below waits
		// until all of them report ready.
		string [] pAllBasicDress = gameData.GameDesignDressInfos(gameData.curRole);
		for (int i = 0; i < pAllBasicDress.Length; i++)
		{
			mainCharacterController.RequestNewClothByDesign(pAllBasicDress[i], false);
		}
		

		// Once this is set, ProcessPlayAnimEvent and the rest of Update stop returning early.
		characterAnimator = mainCharacterController.GetComponent<Animator>();
		characterAnimator.runtimeAnimatorController = animatorController;

		// Polls once per frame until every requested cloth is ready, so the head bone exists
		// before the prefabs are attached.
		while (!mainCharacterController.IsAllClothReady)
		{
			yield return new WaitForEndOfFrame();
		}
		 //创建泡沫更改父级位置按照角色骨骼
		mBathroomLeaf = Instantiate(mBathroomLeafPrefab);
		mBathroomFoam = Instantiate(mBathroomFoamPrefab);
		mHit = Instantiate(mHitPrefab);

		// All three instances are parented to this bone so they follow the head's animation.
		GameObject headBone = GameObject.Find ("Bip001 Head");
		//绑定头骨
		mBathroomLeaf.transform.parent = headBone.transform;
		mBathroomLeaf.transform.localPosition = Vector3.zero;
		mBathroomLeaf.transform.localEulerAngles = Vector3.zero;


		//绑定头骨
		mBathroomFoam.transform.parent = headBone.transform;
		// The foam sits at a fixed offset from the head bone and is rotated -90 degrees about X.
		mBathroomFoam.transform.localPosition = new Vector3(-0.1f,-0.2f,0.46f);
		mBathroomFoam.transform.localEulerAngles = new Vector3(-90.0f,0,0);



		//绑定头骨
		mHit.transform.parent = headBone.transform;
		mHit.transform.localPosition = Vector3.zero;
		mHit.transform.localEulerAngles = Vector3.zero;

		//初始化水渍
		GameObject head = GameObject.Find("head");
		GameObject body = GameObject.Find("body");
		// Water is hidden and traces shown at start; the bottle tool sets the traces alpha back to
		// 0 once every foam is shown.
		tWaterTraces = FindObjectOfType<BathroomWaterTracesControl> ();
		tWaterTraces.init (head, body);
		m_WaterTracesCtrl.setWaterAlpha (0f);
		m_WaterTracesCtrl.setTracesAlpha (1f);
		
	
		// sceneStartSignal is sent only after the transition, and after the foam prefab exists,
		// because the drag tools collect BathroomFoamControl objects when that signal arrives.
		while (!mainController.SceneTransitionFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		gameData.sceneStartSignal.Dispatch();
		gameData.EnableMoodAutoReduceSignal.Dispatch(true);
		// GameObject.Find only returns active objects, so "bottom" must still be active here to be
		// found and hidden.
		GameObject bottom = GameObject.Find ("bottom");
		bottom.SetActive (false);
		
	}

	private void ProcessNameButtonClick(string pName)
	{
		switch (pName)
		{
			case "clinic_arraw_up":
				// The up arrow slides the tool panel to local Y 560 in 0.2 s; the down arrow
				// slides it back to 0.
				LeanTween.moveLocalY(toolsUIParent, 560, 0.2f).setEase(LeanTweenType.easeOutQuad);
				break;
			
			case "clinic_arraw_down":
				LeanTween.moveLocalY(toolsUIParent, 0, 0.2f).setEase(LeanTweenType.easeOutQuad);
				break;
			
			case "Clinic_Checklist":
				// Opens the bathroom checklist as a modal without a mask.
				modalityManager.Add(new AppModalHandle("Bathroom_Checklist", IModalMaskType.NonMasked), true, false);
				break;
			
		}
	}
	
	private void ProcessPlayAnimEvent(string pAnimState)
	{
		
		if (characterAnimator == null)
		{
			return;
		}

		// Layer 0 with normalized time 0 restarts the state from its beginning, even if it is
		// already playing.
		characterAnimator.Play (pAnimState, 0, 0); 
		
	}

	private void ProcessToolFinishedEvent(ClinicToolType pTargetType)
	{
		Debug.LogWarning("ProcessToolFinishedEvent " + pTargetType);
		// Each tool type is recorded once, however many times it is reported finished.
		if (!gameData.clinicToolFinishedList.Contains(pTargetType))
		{
			gameData.clinicToolFinishedList.Add(pTargetType);
		}
		if(firstPartToolsFinishedNum+secondPartToolsFinishedNum == 8){
			return;
		}

	}
	public UnityEngine.GameObject bgmask;
	public UnityEngine.GameObject diving;
	private UnityEngine.ParticleSystem spray;
	int firstPartToolsFinishedNum;
	int secondPartToolsFinishedNum;
	private float refreshTimer;
	public UnityEngine.GameObject first;
	public UnityEngine.GameObject second;
	public UnityEngine.GameObject third;

	public UnityEngine.GameObject fourth;

	public UnityEngine.GameObject fifth;

	public UnityEngine.GameObject startPos;
	public UnityEngine.GameObject endPos;
	public UnityEngine.GameObject wan;
	public UnityEngine.ParticleSystem EX;
	public bool noClick = true;
	private bool waitingAllFive = true;
	private bool waitingFirstThree = true;
	private BathroomWaterTracesControl tWaterTraces;


	void Update ()
	{
		// This check comes before the animator null check so it can fire before the character is
		// ready; clearing waitingAllFive makes playAni start only once.
		if (waitingAllFive && first.transform.localScale == Vector3.one && second.transform.localScale == Vector3.one && third.transform.localScale == Vector3.one&& fourth.transform.localScale == Vector3.one&& fifth.transform.localScale == Vector3.one) {
			waitingAllFive = false;
			StartCoroutine (playAni());

				
		}
		if (characterAnimator == null) {
			return;
		}
		// Looked up by name every frame: a mute on the main layer stops the spa loop, and unmuting
		// restarts it.
		if (soundManager.IsLayerMuted (SoundLayer.Main)) {
			GameObject.Find ("babybossSPA").GetComponent<AudioSource> ().Stop ();
		} else {
			AudioSource tSpaAudio = GameObject.Find ("babybossSPA").GetComponent<AudioSource> ();
			if (!tSpaAudio.isPlaying) {
				tSpaAudio.Play ();
			}
		}

		// When the first three objects reach unit scale, bgmask and diving slide within 0.1 s and
		// the swipe tip follows a second later.
		if (waitingFirstThree && first.transform.localScale == Vector3.one && second.transform.localScale == Vector3.one && third.transform.localScale == Vector3.one) {
			



				LeanTween.moveLocalX (bgmask, 70f, 0.1f);
				LeanTween.moveLocalX (diving, 180f, 0.1f );
				StartCoroutine (playTip ());

			waitingFirstThree = false;
		}
		// Example: at 60 fps with refreshTime 2.0, about 120 frames pass before the timer resets
		// and Value gets a new number from 0 to 1.
		refreshTimer+= Time.deltaTime;
		if (refreshTimer >= refreshTime)
		{
			refreshTimer = 0f;
			characterAnimator.SetFloat("Value",UnityEngine.Random.value);
		}
		AnimatorStateInfo tStateInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
		// normalizedTime counts completed loops in its integer part, so this window covers only
		// the first tenth of the first pass after entering the standby state.
		if (tStateInfo.IsName ("bathroom_standby") && tStateInfo.normalizedTime <= 0.1f) {
			spray.Play ();
		}
		 if (tStateInfo.IsName("bathroom_standby") || tStateInfo.IsName("Idle")) {				
			// Called every frame in these states; ShowThinkBubblePopup returns early until its
			// timer passes.
			ShowThinkBubblePopup();
		}
		// Clicks are ignored while noClick is false or the Bath scene is locked; every ray hit
		// tagged "Hit" restarts the tap-head animation.
		if (noClick && Input.GetMouseButtonDown(0) && !mainController.GetSceneIsLocked(TabTale.Zenmenia.GameSceneID.Bath))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] objs = Physics.RaycastAll(ray);
			foreach (var obj in objs)
			{
				if (obj.transform.tag == "Hit") {
					characterAnimator.Play ("common_tap_head", 0, 0f);

				}
			}
		}

	}

	private IEnumerator playTip()
	{
		yield return new WaitForSeconds (1.0f);
		// The tip hand is sent the world positions of startPos and endPos as its path.
		gameData.showFeedTipHandSignal.Dispatch(0,false,new Vector3[]{startPos.transform.position,endPos.transform.position});

	}

	//下面的字
	private IEnumerator playAni()
	{
		
		// wan grows from zero to one in 0.2 s, then after 0.5 s EX plays and an elastic one-second
		// tween hands over to a looping pulse between its current scale and 1.1.
		LeanTween.scale (wan, Vector3.one, 0.2f);
		yield return new WaitForSeconds (0.5f);
		//波纹播放一次后呼吸动画播放
		EX.Play ();
		LeanTween.scale (wan, Vector3.one, 1.0f).setEase (LeanTweenType.easeOutElastic).setOnComplete (PingpongAnim);
	}

	void PingpongAnim() {
		LeanTween.scale (wan, Vector3.one * 1.1f, 1.0f).setLoopPingPong();
	}
	
	private void ShowThinkBubblePopup()
	{
	
		
		// thinkBubbleTimeCount holds the earliest time the next bubble may appear.
		if (thinkBubbleTimeCount > Time.time)
		{
			return;
		}
		
		if (thinkBubbleIconImage == null)
		{
			// The icon Image is the first child of the first child, looked up once and cached.
			thinkBubbleIconImage = thinkBubbleParent.transform.GetChild(0).GetChild(0).GetComponent<Image>();
		}
		
		// The next bubble comes 10 to 18 seconds from now; the hide call scheduled below fires
		// after 5 of them.
		thinkBubbleTimeCount = Time.time + UnityEngine.Random.Range(10f,18f);
		
		// The pool has a single entry, so the same sprite is loaded each time.
		List<string> tLogoPool = new List<string>{ "bathroom_duck_001" };
		thinkBubbleIconImage.sprite = Resources.Load<Sprite>(tLogoPool.GetRandomItem());
		thinkBubbleIconImage.SetNativeSize();
		

		thinkBubbleParent.transform.localScale = Vector3.zero;
		LeanTween.scale(thinkBubbleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
		
		// Invoke looks the method up by its name string, so renaming HideThinkBubblePopup breaks
		// this call without a compile error.
		Invoke("HideThinkBubblePopup", 5);
	}
	
	private void HideThinkBubblePopup()
	{
		
		if (thinkBubbleParent == null)
		{
			return;
		}
		
		LeanTween.scale(thinkBubbleParent, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack);
	}


	private float thinkBubbleTimeCount;

}
