/*
 * Runs the clinic scene. On register it subscribes to the button and game-data signals, turns off
 * multi-touch, and builds a temporary character dressed in the current role's basic clothes. It
 * then waits for the scene transition to finish before it dispatches the scene-start signal. Each
 * finished tool bumps one of two counters by tool type, and a total of eight shows the next button
 * and plays the win animation. Every third completion hides the UI and starts the lollipop
 * mini-game, and lollipop success restores the UI. Teardown restores multi-touch, the dress
 * controller's current character and the saved character scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using strange.extensions.dispatcher.eventdispatcher.api;
using Stores;
using System.Linq;
using UnityEngine.UI;

public class GameClinicSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Injected signal carrying button names, which ProcessNameButtonClick dispatches on.
	/// </summary>
	[Inject]
	public GameCommonNameButtonSignal nameButtonSignal { get; set; }

	/// <summary>
	/// Multi-touch setting captured in OnRegister and written back in OnUnRegister.
	/// </summary>
	private bool allMultiTouch;
	/// <summary>
	/// Character scale from before the clinic's 1.1x enlargement, put back in PlayEnd.
	/// </summary>
	private Vector3 recordScale;

	// 护士工具UI根节点（页面内容都放在一起，一起移动位置）
	public GameObject toolsUIParent;
	public GameObject maskUI;
	public GameObject checklistUI;
	public GameObject hideUIParent;

	public GameObject nextButton;
	public GameObject finishedEffect;

	private GameCharacterController mainCharacterController;
	private Camera mainCamera;

	public RuntimeAnimatorController animatorController;
	private Animator characterAnimator;

	/// <summary>
	/// Whether the default character root was active before InitCharacter hid it; PlayEnd restores
	/// this state.
	/// </summary>
	private bool characterStatus;

	// 随机播放动作间隔
	private float nextAnimTime = 0;

	// 想法泡泡父节点
	public GameObject thinkBubbleParent;
	private Image thinkBubbleIconImage;

	// 医疗工具正在使用中
	private bool clinicToolsInUse;

	// 完成工具数量
	public int firstPartToolsFinishedNum;
	/// <summary>
	/// The first counter counts Thermometer, Spray, Clip and Xray; this one counts Echometer,
	/// Medicine, Plast and Injection. The code treats a sum of 8 as all tools done.
	/// </summary>
	public int secondPartToolsFinishedNum;
	/// <summary>
	/// True from the start of the lollipop game until ProcessLollipopSuccessEvent, and it blocks
	/// the head-tap animation.
	/// </summary>
	private bool processLollipopGame;

	// 想法泡泡icon
	private Dictionary<ClinicToolType, string> clinicThinkBubbleIcons;
	/// <summary>
	/// Time.time after which ShowThinkBubblePopup may show the next bubble.
	/// </summary>
	private float thinkBubbleTimeCount;

	protected override void OnRegister()
	{
		base.OnRegister();
		nameButtonSignal.AddListener(ProcessNameButtonClick);
		gameData.clinicToolFinishedSignal.AddListener(ProcessToolFinishedEvent);
		gameData.playAnimSignal.AddListener(ProcessPlayAnimEvent);
		gameData.lollipopDragSuccessSignal.AddListener(ProcessLollipopSuccessEvent);
		gameData.startDragLollipopSignal.AddListener(ProcessStartDragLollipopEvent);
		gameData.endDragLollipopSignal.AddListener(ProcessEndDragLollipopEvent);
		gameData.clinicToolInUseSignal.AddListener(ProcessClinicToolsInUseEvent);

		allMultiTouch = Input.multiTouchEnabled;
		Input.multiTouchEnabled = false;

		maskUI.GetComponent<Mask>().enabled = true;

		mainCamera = Camera.main;

		gameData.currentSceneId = GameSceneID.Clinic;

		// Zero scale hides the next button until all eight tools are done, when it is tweened to
		// full size.
		nextButton.transform.localScale = Vector3.zero;

		InitUI();

		// 初始化角色，随机服装
		StartCoroutine(InitCharacter());
	}

	protected override void OnUnRegister()
	{
		Input.multiTouchEnabled = allMultiTouch;
		dressController.mCurCharacterController = dressController.mCharacterController;

		gameData.lollipopDragSuccessSignal.RemoveListener(ProcessLollipopSuccessEvent);
		gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
		gameData.clinicToolFinishedSignal.RemoveListener(ProcessToolFinishedEvent);
		nameButtonSignal.RemoveListener(ProcessNameButtonClick);
		gameData.startDragLollipopSignal.RemoveListener(ProcessStartDragLollipopEvent);
		gameData.endDragLollipopSignal.RemoveListener(ProcessEndDragLollipopEvent);
		gameData.clinicToolInUseSignal.RemoveListener(ProcessClinicToolsInUseEvent);

		base.OnUnRegister();
	}

	protected override void PlayEnd(GameSceneID pSceneId)
	{
		this.toolsUIParent = null;
		this.maskUI = null;

		this.dressController.mCurCharacterController = this.dressController.mCharacterController;
		this.dressController.mCurCharacterTrans = this.dressController.mCharacterTrans;

		if (this.dressController.mCharacterRootTrans != null)
		{
			this.dressController.mCharacterRootTrans.gameObject.SetActive(characterStatus);
		}

		// Removes the temporary character created in InitCharacter, looked up by its name.
		this.dressController.RemoveCharacterController(this.mainCharacterController.selfCharacterName);

		if (this.mainCharacterController != null)
		{
			this.mainCharacterController.mCharacterTrans.localScale = recordScale;
		}
		this.mainCharacterController = null;
		base.PlayEnd(pSceneId);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.R))
		{
			characterAnimator.Play("Win", 0, 0);
		}

		// The animator is only assigned inside the InitCharacter coroutine, so frames before that
		// exit here.
		if (characterAnimator == null || characterAnimator.runtimeAnimatorController == null)
		{
			return;
		}

		if (clinicToolsInUse)
		{
			return;
		}



		// 播放部分tools时先停止Idle动作随机
		if (nextAnimTime < Time.time)
		{
			// All tools done: the next pose comes after Random.Range(2,5)*2.3, which is 4.6 to
			// 11.5 seconds. With a 40% chance during WinStandby, a Blend value from the integer
			// range 0 to 5 is played.
			if (firstPartToolsFinishedNum + secondPartToolsFinishedNum == 8)
			{
				nextAnimTime = Time.time + UnityEngine.Random.Range(2.0f, 5f) * 2.3f;
				if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("WinStandby") && UnityEngine.Random.value < 0.4f)
				{
					characterAnimator.SetFloat("Blend", UnityEngine.Random.Range(0, 6));
					characterAnimator.Play("Blend Tree", 0, 0);
				}
			}
			else
			{
				// Only while in Idle: try a think bubble and schedule the next check 4 to 7
				// seconds out. If the idle loop is past 90% of its cycle, a 30% roll swaps in
				// hospital_pose with a 4 to 8 second delay.
				if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
				{
					// 想法泡泡
					ShowThinkBubblePopup();

					// 下次播放动作时间
					nextAnimTime = Time.time + UnityEngine.Random.Range(4.0f, 7f);

					if (characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1 > 0.9f
						&& UnityEngine.Random.value < 0.3f)
					{
						nextAnimTime = Time.time + UnityEngine.Random.Range(4.0f, 8f);
						characterAnimator.Play("hospital_pose", 0, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// 只调用一次
	/// </summary>
	private void InitUI()
	{
		// Three values, each 0 or 1, because the integer Random.Range excludes its upper bound.
		gameData.allScarThornTypeList = new List<int>() {
			UnityEngine.Random.Range(0,2),
			UnityEngine.Random.Range(0, 2),
			UnityEngine.Random.Range(0, 2)
		};

		// 已完成的工具类型
		gameData.clinicToolFinishedList = new List<ClinicToolType>();

		// 初始化想法泡泡icon字典
		clinicThinkBubbleIcons = new Dictionary<ClinicToolType, string>();
		// Values are Resources sprite paths. Entries are removed as their tools finish, so bubbles
		// suggest only unfinished tools.
		clinicThinkBubbleIcons.Add(ClinicToolType.Plast, "Band-Aid");
		clinicThinkBubbleIcons.Add(ClinicToolType.Clip, "clinic_btn_clip");
		clinicThinkBubbleIcons.Add(ClinicToolType.Medicine, "clinic_btn_pill_1");
		clinicThinkBubbleIcons.Add(ClinicToolType.Spray, "clinic_btn_spray");
		clinicThinkBubbleIcons.Add(ClinicToolType.Echometer, "clinic_btn_stethoscope");
		clinicThinkBubbleIcons.Add(ClinicToolType.Injection, "icon_clinic_btn_injector");
		clinicThinkBubbleIcons.Add(ClinicToolType.Thermometer, "icon_clinic_btn_termomete");
		clinicThinkBubbleIcons.Add(ClinicToolType.Xray, "clinic_btn_xray");

	}

	private IEnumerator InitCharacter()
	{
		if (dressController.mCharacterRootTrans != null)
		{
			// 默认角色要隐藏
			characterStatus = dressController.mCharacterRootTrans.gameObject.activeSelf;
			dressController.mCharacterRootTrans.gameObject.SetActive(false);
		}

		// 显示工具要更换的角色
		dressController.ShowOrHideCharacters(true);

		mainCharacterController = dressController.CreateNewCharacterTrans("TempClinicCharacter", DressPersonType.tallenor);

		// 目前每个场景角色大小略有不同
		recordScale = mainCharacterController.mCharacterTrans.localScale;
		// Enlarges the clinic character to 1.1x and lifts its root by 0.05 on local Y.
		mainCharacterController.mCharacterTrans.localScale = Vector3.one * 1.1f;
		mainCharacterController.mCharacterRootTrans.localPosition = Vector3.up * 0.05f;

		// 每个角色都有的散件
		var pAllBasicDress = gameData.GameDesignDressInfos(gameData.curRole);
		for (int i = 0 ; i < pAllBasicDress.Length; i++)
		{
			mainCharacterController.RequestNewClothByDesign(pAllBasicDress[i], false);
		}

		characterAnimator = mainCharacterController.GetComponent<Animator>();
		characterAnimator.runtimeAnimatorController = animatorController;

		// Polls once per frame, so the guide signal and the bubble timer start only after the
		// transition ends.
		while (!mainController.SceneTransitionFinished)
		{
			yield return new WaitForEndOfFrame();
		}

		// 播放引导
		gameData.sceneStartSignal.Dispatch();

		// 想法泡泡的时间
		thinkBubbleTimeCount = Time.time + UnityEngine.Random.Range(3f, 6f);
	}

	private void ProcessNameButtonClick(string pName)
	{
		switch (pName)
		{
			case "clinic_arraw_up":
				if (toolsUIParent != null)
				{
					// The up arrow slides the tool panel to local Y 560 in 0.2s, and the down
					// arrow returns it to 0.
					LeanTween.moveLocalY(toolsUIParent, 560, 0.2f).setEase(LeanTweenType.easeOutQuad);
				}
				break;

			case "clinic_arraw_down":
				if (toolsUIParent != null)
				{
					LeanTween.moveLocalY(toolsUIParent, 0, 0.2f).setEase(LeanTweenType.easeOutQuad);
				}
				break;

			case "Clinic_Checklist":
				// Opens the checklist popup without a mask.
				modalityManager.Add(new AppModalHandle("Clinic_ChecklistPopup", IModalMaskType.NonMasked), true);
				break;

			case "feed_hit_head":
				ProcessHitHeadEvent();
				break;
		}
	}

	void ProcessHitHeadEvent()
	{
		if (processLollipopGame)
		{
			return;
		}

		// 播放摸头动画
		if (firstPartToolsFinishedNum + secondPartToolsFinishedNum == 8)
		{
			// After all tools are done, a separate head-tap state is used.
			characterAnimator.Play("common_tap_head_0", 0, 0);
		}
		else
		{
			characterAnimator.Play("common_tap_head", 0, 0);
		}
	}

	#region animator callback

	private void ProcessPlayAnimEvent(string pAnimState)
	{
		if (characterAnimator == null)
		{
			return;
		}

		// 所有工具都播完之后不播放别的动画
		if (firstPartToolsFinishedNum + secondPartToolsFinishedNum == 8)
		{
			return;
		}

		characterAnimator.Play(pAnimState, 0, 0);
	}

	void ProcessStartDragLollipopEvent()
	{
		characterAnimator.Play("LolipopIdle", 0, 0);
	}

	void ProcessEndDragLollipopEvent()
	{
		characterAnimator.Play("common_scream", 0, 0);
	}

	void ProcessClinicToolsInUseEvent(bool pInUse)
	{
		clinicToolsInUse = pInUse;
		// Any change of tool-use state delays the idle randomisation in Update by at least 2
		// seconds.
		nextAnimTime = Time.time + 2;

		if (firstPartToolsFinishedNum + secondPartToolsFinishedNum == 8)
		{
			return;
		}

		if (pInUse)
		{
			characterAnimator.Play("Idle", 0, 0);
		}
	}

	#endregion

	private void ProcessToolFinishedEvent(ClinicToolType pTargetType)
	{
		Debug.LogWarning("ProcessToolFinishedEvent " + pTargetType);

		// The finished list keeps each type once, and its bubble icon is dropped on the first
		// finish.
		if (!gameData.clinicToolFinishedList.Contains(pTargetType))
		{
			gameData.clinicToolFinishedList.Add(pTargetType);

			// 已经使用完的工具就不显示了
			if (clinicThinkBubbleIcons.ContainsKey(pTargetType))
			{
				clinicThinkBubbleIcons.Remove(pTargetType);
			}
		}

		// 播放checklist动画
		checklistUI.GetComponent<Animation>().Play();

		switch (pTargetType)
		{
			case ClinicToolType.Thermometer:
			case ClinicToolType.Spray:
			case ClinicToolType.Clip:
			case ClinicToolType.Xray:
				firstPartToolsFinishedNum++;
				break;
			case ClinicToolType.Echometer:
			case ClinicToolType.Medicine:
			case ClinicToolType.Plast:
			case ClinicToolType.Injection:
				secondPartToolsFinishedNum++;
				break;
		}

		// 播放完成动画
		if (firstPartToolsFinishedNum + secondPartToolsFinishedNum == 8)
		{
			// The effect clone copies the next button's layer and position. The button then scales
			// in elastically before its ping-pong loop, and clearing clinicToolsInUse lets Update
			// resume the win-idle poses.
			GameObject finishEffectClone = Instantiate(finishedEffect);
			finishEffectClone.layer = nextButton.layer;
			finishEffectClone.transform.localScale = Vector3.one;
			finishEffectClone.transform.position = nextButton.transform.position;
			LeanTween.scale(nextButton, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);

			clinicToolsInUse = false;

			// 播放胜利动画
			characterAnimator.Play("Win", 0, 0);

			return;
		}

		// 播放角色跳跃一下的动画
		characterAnimator.Play("Happy", 0, 0);

		// 自动收放工具
		if (firstPartToolsFinishedNum == 4)
		{
			ProcessNameButtonClick("clinic_arraw_up");
		}
		else if (secondPartToolsFinishedNum == 4)
		{
			ProcessNameButtonClick("clinic_arraw_down");
		}

		// 得到棒棒糖
		if ((firstPartToolsFinishedNum + secondPartToolsFinishedNum) % 3 == 0)
		{
			// 隐藏UI
			HideUIPanel();

			// Reuses the end-drag handler to play common_scream before the mini-game starts.
			ProcessEndDragLollipopEvent();

			// 棒棒糖游戏
			gameData.startLollipopGameSignal.Dispatch();

			processLollipopGame = true;
		}
	}

	private void PingpongAnim()
	{
		// After the elastic scale-in, loops the button between 1x and 1.1x.
		LeanTween.scale(nextButton, Vector3.one * 1.1f, 1.0f).setLoopPingPong();
	}

	private void ProcessLollipopSuccessEvent()
	{
		// 全部显示UI
		ShowUIPanel();

		characterAnimator.Play("Idle", 0, 0);

		processLollipopGame = false;
	}

	private void ShowUIPanel()
	{
		// Slides the side UI back to -66 and the checklist to 55, the positions HideUIPanel moves
		// them away from.
		LeanTween.moveLocalX(hideUIParent, -66, 0.3f);
		LeanTween.moveLocalX(checklistUI, 55, 0.3f);
	}

	private void HideUIPanel()
	{
		LeanTween.moveLocalX(hideUIParent, 300, 0.3f);
		LeanTween.moveLocalX(checklistUI, -55, 0.3f);
	}

	#region 想法泡泡

	private void ShowThinkBubblePopup()
	{
		// Rate limit: after a bubble, the next one waits 8 to 12 seconds.
		if (thinkBubbleTimeCount > Time.time)
		{
			return;
		}

		if (thinkBubbleIconImage == null)
		{
			// The icon Image is the first child of the bubble's first child, looked up once and
			// cached.
			thinkBubbleIconImage = thinkBubbleParent.transform.GetChild(0).GetChild(0).GetComponent<Image>();
		}

		// 下次随机
		thinkBubbleTimeCount = Time.time + UnityEngine.Random.Range(8f, 12f);

		// 随机显示一个工具
		List<string> pAllOptionalToolList = clinicThinkBubbleIcons.Values.ToList();
		// Picks a random path among the icons of the remaining tools and loads it from Resources.
		thinkBubbleIconImage.sprite = Resources.Load<Sprite>(pAllOptionalToolList.GetRandomItem());
		thinkBubbleIconImage.SetNativeSize();

		thinkBubbleParent.transform.localScale = Vector3.zero;
		LeanTween.scale(thinkBubbleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);

		// 5s后消失
		Invoke("HideThinkBubblePopup", 5);
	}

	private void HideThinkBubblePopup()
	{
		if (this.thinkBubbleParent == null)
		{
			return;
		}

		// Shrinks the bubble to zero with an ease-in-back over 0.4s, mirroring the pop-in.
		LeanTween.scale(thinkBubbleParent, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack);
	}

	#endregion
}
