/*
 * Drives the park scene's play equipment from ParkData signals. A use-tool request plays matching
 * character and equipment animations and eases the main camera in. For some tools it also starts
 * the mini-game at once, while the carousel and swing wait for a separate game-ready signal.
 * Equipment prefabs are loaded from Resources on first need, placed on the character's transform,
 * and tracked in currentTool, so switching to a different kind destroys the previous one. When
 * tool dragging is re-enabled the session closes: an analytics event is logged, the camera returns
 * to the position saved in Awake, and the collected mood change is applied. Update also shows a
 * random want bubble after idle time.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class ParkTools : GameView
{	
	/// <summary>
	/// Tool bar that slides to x 4 when tools can be dragged and to x 150 when they cannot.
	/// </summary>
	public RectTransform rightBarRect;
	/// <summary>
	/// Bubble that shows what the character wants; want toggling is skipped entirely while this is
	/// unassigned.
	/// </summary>
	public ParkWantSomethingController want;
	/// <summary>
	/// Taken from the current dressed character in Start; body animations are silently skipped
	/// while it is null.
	/// </summary>
	private Animator characterAnimator;
	/// <summary>
	/// The equipment controllers below are filled lazily by getToolAnimator or the checkHasInit
	/// methods; the balloon and jump ones are public, so an instance assigned in the scene is used
	/// instead of loading the prefab.
	/// </summary>
	private ParkCarouselControl parkCarousel;
	private ParkSwingControl parkSwing;
	private ParkIceCreamControl parkIceCream;
	public ParkBallboonControl parkBalloon;
	public ParkJumpControl parkJump;

	/// <summary>
	/// Equipment object last created; requesting an animator for a different tool kind destroys it,
	/// so normally only one piece of equipment is in the scene.
	/// </summary>
	private ParkToolBaseControl currentTool;
	/// <summary>
	/// Seconds of idle time counted toward showing a random want; reset once it passes 12.
	/// </summary>
	private float randomWantTime;
	/// <summary>
	/// Seconds the random want bubble has been visible; it hides once this passes 5.
	/// </summary>
	private float randomWantShowTime;
	/// <summary>
	/// Switches Update between counting idle time and counting display time.
	/// </summary>
	private bool inShowRandomWant;

	/// <summary>
	/// Camera position captured in Awake, before any tool tween moves the camera; tweened back to
	/// when a tool session ends.
	/// </summary>
	private Vector3 cameraOldPos;

	[Inject]
	public GamePluginManager pluginManager { get; set; }
	[Inject]
	public GameData gameData { get; set; }
	[Inject]
	public GamePlayerDressController dressController { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }

	protected override void Awake()
	{
		base.Awake ();

		cameraOldPos = Camera.main.transform.position;
	}

	protected override void Start()
	{
		base.Start ();

		// The dress controller must already have a current character by the time Start runs.
		characterAnimator = dressController.mCurCharacterController.GetComponent<Animator>();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		// Every listener added here is removed in OnDisable with the same delegate, so re-enabling
		// the view never doubles a handler.
		ParkData.Instance.parkUseTool.AddListener(onParkUseToolHandler);
		ParkData.Instance.parkPlayAnimation.AddListener(onParkPlayAnimationHandler);
		ParkData.Instance.parkGameReady.AddListener(onParkGameReadyHandler);

		ParkData.Instance.parkToolsEnableDrag.AddListener(onParkToolsEnableDragHandler);
		ParkData.Instance.toggleParkWant.AddListener(onToggleParkWantHandler);

		ParkData.Instance.parkPlaySound.AddListener(onParkPlaySoundHandler);
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		ParkData.Instance.parkUseTool.RemoveListener(onParkUseToolHandler);
		ParkData.Instance.parkPlayAnimation.RemoveListener(onParkPlayAnimationHandler);
		ParkData.Instance.parkGameReady.RemoveListener(onParkGameReadyHandler);

		ParkData.Instance.parkToolsEnableDrag.RemoveListener(onParkToolsEnableDragHandler);
		ParkData.Instance.toggleParkWant.RemoveListener(onToggleParkWantHandler);

		ParkData.Instance.parkPlaySound.RemoveListener(onParkPlaySoundHandler);
	}

	/// <summary>
	/// Handles a use-tool request. Each case plays the body animation before the equipment one, and
	/// the equipment call goes through getToolAnimator, which creates the equipment and destroys a
	/// current tool of another kind. The camera then eases over one second to a tool-specific
	/// close-up. Ice cream, balloon and inflatable start their game here; carousel and swing start
	/// only when parkGameReady is dispatched separately.
	/// </summary>
	private void onParkUseToolHandler(ParkToolType type)
	{
		switch (type) {
		case ParkToolType.Carousel:
			onParkPlayAnimationHandler(ParkAnimationAvatar.Body,ParkData.PARK_CAROUSEL_1);
			onParkPlayAnimationHandler(ParkAnimationAvatar.Carousel,ParkData.PARK_CAROUSEL_SET);

			LeanTween.move(Camera.main.gameObject, new Vector3(-0.01f,0.58f,1.70f), 1.0f).setEase(LeanTweenType.easeOutCubic);
			break;

		case ParkToolType.Swing:
			// Only a swing kept from an earlier use has its animator re-enabled here; on first use
			// the swing is created by the Swing animation call below.
			if(parkSwing!=null)
			{
				parkSwing.ani.enabled=true;
			}
			onParkPlayAnimationHandler(ParkAnimationAvatar.Body,ParkData.PARK_SWING_2);
			onParkPlayAnimationHandler(ParkAnimationAvatar.Swing,ParkData.PARK_SWING_SET);

			LeanTween.move(Camera.main.gameObject, new Vector3(0.07f,0.77f,2.28f), 1.0f).setEase(LeanTweenType.easeOutCubic);
			break;

		case ParkToolType.Icecream:
			if(parkIceCream!=null)
			{
				parkIceCream.truckAni.enabled=true;
			}

			onParkPlayAnimationHandler(ParkAnimationAvatar.Body,ParkData.PARK_ICE_BABY_CATCH_01);
			onParkPlayAnimationHandler(ParkAnimationAvatar.IcecreamTruck,ParkData.PARK_ICE_TRUCK_CHUXIAN);

			// Plays clip 8.06 once, not looping, on the Main layer.
			soundManager.PlaySound(new List<string>(new string[] { "8.06" }) , SoundLayer.Main, false);


			LeanTween.move(Camera.main.gameObject, new Vector3(0.08f,0.65f,1.89f), 1.0f).setEase(LeanTweenType.easeOutCubic);

			// The game start comes after the animation calls, because the IcecreamTruck call has
			// already created the controller through checkHasInitIceCream.
			onParkGameReadyHandler(ParkToolType.Icecream);
			break;

		case ParkToolType.Balloon:
			onParkPlayAnimationHandler(ParkAnimationAvatar.BalloonHydrogen,ParkData.PARK_BALLOON_IN);

			ParkData.Instance.parkShowBalloonHand.Dispatch(true);

			onParkGameReadyHandler(ParkToolType.Balloon);

			LeanTween.move(Camera.main.gameObject, new Vector3(0.09f,0.79f,2.26f), 1.0f).setEase(LeanTweenType.easeOutCubic);
			break;

		case ParkToolType.Inflatable:
			onParkPlayAnimationHandler(ParkAnimationAvatar.Body,ParkData.PARK_JUMP_BABY_READY);
			onParkPlayAnimationHandler(ParkAnimationAvatar.Inflatable,ParkData.PARK_BOUNCER_PA);

			onParkGameReadyHandler(ParkToolType.Inflatable);

			LeanTween.move(Camera.main.gameObject, new Vector3(0.0f,0.71f,2.2f), 1.0f).setEase(LeanTweenType.easeOutCubic);
			break;
		}
	}

	/// <summary>
	/// Routes a named animation to the character or to an equipment animator. Play(name, 0, 0)
	/// restarts the state on layer 0 from its beginning, even if it is already playing. Any
	/// equipment case may instantiate or swap equipment through getToolAnimator, so an animation
	/// for one tool removes another tool's object.
	/// </summary>
	private void onParkPlayAnimationHandler(ParkAnimationAvatar avatarType,string aniName)
	{	
		switch (avatarType) {
		case ParkAnimationAvatar.Body:
			if(characterAnimator==null)
			{
				return;
			}
			characterAnimator.Play(aniName,0,0);
			break;

		case ParkAnimationAvatar.Carousel:
			Animator carouselAni=getToolAnimator(avatarType);
			if(carouselAni!=null)
			{	
				carouselAni.Play(aniName,0,0);
			}
			break;

		case ParkAnimationAvatar.Swing:
			Animator swingAni=getToolAnimator(avatarType);
			if(swingAni!=null)
			{	
				swingAni.Play(aniName,0,0);
			}
			break;

		case ParkAnimationAvatar.IcecreamTruck:
		case ParkAnimationAvatar.Icecream1:
		case ParkAnimationAvatar.Icecream2:
		case ParkAnimationAvatar.Icecream3:
		case ParkAnimationAvatar.Icecream4:
		case ParkAnimationAvatar.Icecream5:
			Animator iceCreamAni=getToolAnimator(avatarType);
			if(iceCreamAni!=null)
			{	
				iceCreamAni.Play(aniName,0,0);
			}
			break;

		case ParkAnimationAvatar.BalloonHydrogen:
		case ParkAnimationAvatar.Balloon1:
		case ParkAnimationAvatar.Balloon2:
		case ParkAnimationAvatar.Balloon3:
		case ParkAnimationAvatar.Balloon4:
		case ParkAnimationAvatar.Balloon5:
		case ParkAnimationAvatar.BalloonEnd:
			Animator balloonAni=getToolAnimator(avatarType);
			if(balloonAni!=null)
			{	
				balloonAni.Play(aniName,0,0);
			}
			break;

		case ParkAnimationAvatar.Inflatable:
		case ParkAnimationAvatar.InflatableFill:
			Animator inflatableAni=getToolAnimator(avatarType);
			if(inflatableAni!=null)
			{	
				inflatableAni.Play(aniName,0,0);
			}
			break;
		}
	}
	
	/// <summary>
	/// Hands toolGameEndCallBack to the chosen equipment controller and starts its game. It does
	/// nothing if that controller does not exist yet, so an animation for the tool has to be played
	/// first.
	/// </summary>
	private void onParkGameReadyHandler(ParkToolType type)
	{
		switch (type) {
		case ParkToolType.Carousel:
			if(parkCarousel!=null)
			{
				parkCarousel.setGameEndCallBack(toolGameEndCallBack);
				parkCarousel.gameStart();
			}
			break;

		case ParkToolType.Swing:
			if(parkSwing!=null)
			{
				parkSwing.setGameEndCallBack(toolGameEndCallBack);
				parkSwing.gameStart();
			}
			break;

		case ParkToolType.Icecream:
			if(parkIceCream!=null)
			{
				parkIceCream.setGameEndCallBack(toolGameEndCallBack);
				parkIceCream.gameStart();
			}
			break;

		case ParkToolType.Balloon:
			if(parkBalloon!=null)
			{
				parkBalloon.setGameEndCallBack(toolGameEndCallBack);
				parkBalloon.gameStart();
			}
			break;

		case ParkToolType.Inflatable:
			if(parkJump!=null)
			{
				parkJump.setGameEndCallBack(toolGameEndCallBack);
				parkJump.gameStart();
			}
			break;
		}
	}

	/// <summary>
	/// true means the tool session is over and tools can be dragged again; false only slides the
	/// bar out.
	/// </summary>
	private void onParkToolsEnableDragHandler(bool b)
	{
		if(b)
		{
			if(ParkData.Instance.currentTool!=ParkToolType.None)
			{
				// Logs names such as Park_Swing_completed, built from the enum name of the tool
				// just used.
				pluginManager.LogEvent("Park_"+ParkData.Instance.currentTool.ToString()+"_completed");
				if(ParkData.Instance.currentTool==ParkToolType.Icecream)
				{
					// Ice cream is the only tool whose end restarts the looping activities music
					// on the Music layer.
					soundManager.StopSoundLayer(SoundLayer.Music);
					soundManager.PlaySound(new List<string>(new string[] { "activities_music" }), SoundLayer.Music, true);
				}
			}
			// Clearing the tool lets Update's idle counting resume, since that counting runs only
			// while the tool is None.
			ParkData.Instance.currentTool=ParkToolType.None;
			ParkData.Instance.carouselCanYun=false;
			LeanTween.move(rightBarRect, new Vector3(4,0,0), 0.3f);		

			LeanTween.move(Camera.main.gameObject, cameraOldPos, 1.0f).setEase(LeanTweenType.easeOutCubic);

			// Applies the mood change collected during the session as a positive amount: +4
			// dispatches an add of 4, and -3 dispatches a reduce of 3, while zero dispatches
			// nothing. The value is then reset so it cannot be applied twice.
			if(ParkData.Instance.changeMoodValue  != 0)
			{
				if(ParkData.Instance.changeMoodValue > 0)
				{
					gameData.StartMoodAddSignal.Dispatch(ParkData.Instance.changeMoodValue );	
				}else
				{
					gameData.StartMoodReduceSignal.Dispatch(0f - ParkData.Instance.changeMoodValue );	
				}
			}
			// Automatic mood reduction is re-enabled only if it is not already running.
			if(!gameData.isProcessingAutoReduce)
			{
				gameData.EnableMoodAutoReduceSignal.Dispatch(true);
			}
			ParkData.Instance.changeMoodValue = 0;
		}else
		{
			LeanTween.move(rightBarRect, new Vector3(150,0,0), 0.3f);		
		}
	}

	/// <summary>
	/// Stores a new want for the given tool type in ParkData and shows it, or clears both; with a
	/// None type the bubble picks a random icon.
	/// </summary>
	private void onToggleParkWantHandler(ParkToolType type, bool b)
	{
		if(want!=null)
		{
			if (b) 
			{
				ParkRoomWantSomething newWant = new ParkRoomWantSomething (type, 0);
				ParkData.Instance.currentWant = newWant;
				want.setCurrentWant (newWant);
			} else 
			{
				ParkData.Instance.currentWant=null;
				want.setCurrentWant (null);
			}
		}
	}

	private void onParkPlaySoundHandler(string sName)
	{
		soundManager.PlaySound(new List<string>(new string[] { sName }) , SoundLayer.Main, false);
	}

	/// <summary>
	/// Returns the animator for one equipment part and creates the equipment on demand. Each case
	/// first destroys the current tool if it is a different kind. For example, asking for Swing
	/// while the carousel is current destroys the carousel object and clears currentTool before the
	/// swing prefab is loaded. Unhandled avatar types return null, which callers skip.
	/// </summary>
	private Animator getToolAnimator(ParkAnimationAvatar type)
	{	
		switch (type) {
		case ParkAnimationAvatar.Carousel:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Carousel)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			// The carousel and swing are created inline here, while the other tools use the
			// checkHasInit helpers.
			if(parkCarousel==null)
			{
				GameObject loadObj=Resources.Load("ParkCarousel",typeof(GameObject)) as GameObject;
				GameObject obj=Instantiate(loadObj);
				parkCarousel=obj.GetComponent<ParkCarouselControl>();
				// Copies the character's local scale, rotation and position so the equipment lines
				// up with the character.
				parkCarousel.transform.localScale=dressController.mCurCharacterTrans.localScale;
				parkCarousel.transform.localEulerAngles=dressController.mCurCharacterTrans.localEulerAngles;
				parkCarousel.transform.localPosition=dressController.mCurCharacterTrans.localPosition;
				currentTool=parkCarousel;
			}
			return parkCarousel.GetComponentInChildren<Animator>();

		case ParkAnimationAvatar.Swing:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Swing)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			if(parkSwing==null)
			{
				GameObject loadObj=Resources.Load("ParkSwing",typeof(GameObject)) as GameObject;
				GameObject obj=Instantiate(loadObj);
				parkSwing=obj.GetComponent<ParkSwingControl>();
				parkSwing.transform.localScale=dressController.mCurCharacterTrans.localScale;
				parkSwing.transform.localEulerAngles=dressController.mCurCharacterTrans.localEulerAngles;
				parkSwing.transform.localPosition=dressController.mCurCharacterTrans.localPosition;
				currentTool=parkSwing;
			}
			// Called on every swing animation request, not only when the swing is created.
			parkSwing.rotationOff();
			return parkSwing.GetComponentInChildren<Animator>();
			

		case ParkAnimationAvatar.IcecreamTruck:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.truckAni;

		case ParkAnimationAvatar.Icecream1:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.ice1Ani;

		case ParkAnimationAvatar.Icecream2:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.ice2Ani;

		case ParkAnimationAvatar.Icecream3:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.ice3Ani;

		case ParkAnimationAvatar.Icecream4:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.ice4Ani;

		case ParkAnimationAvatar.Icecream5:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Icecream)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitIceCream();
			return parkIceCream.ice5Ani;




		case ParkAnimationAvatar.BalloonHydrogen:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			// Hydrogen is the only part whose animator is enabled on each request.
			parkBalloon.hydrogenAni.enabled = true;
			return parkBalloon.hydrogenAni;

		case ParkAnimationAvatar.Balloon1:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloon1Ani;

		case ParkAnimationAvatar.Balloon2:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloon2Ani;

		case ParkAnimationAvatar.Balloon3:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloon3Ani;

		case ParkAnimationAvatar.Balloon4:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloon4Ani;

		case ParkAnimationAvatar.Balloon5:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloon5Ani;

		case ParkAnimationAvatar.BalloonEnd:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Balloon)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitBalloon();
			return parkBalloon.balloonEndAni;

		case ParkAnimationAvatar.Inflatable:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Inflatable)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitJump();
			return parkJump.jumpAni;

		case ParkAnimationAvatar.InflatableFill:
			if(currentTool!=null&&currentTool.getToolType()!=ParkToolType.Inflatable)
			{
				DestroyObject(currentTool.gameObject);
				currentTool=null;
			}
			checkHasInitJump();
			return parkJump.fillAni;
		}
		return null;
	}

	/// <summary>
	/// Creates the ice cream equipment from the ParkIceCream prefab if absent and makes sure its
	/// object is active; the truck and all five cone parts share this one instance.
	/// </summary>
	private void checkHasInitIceCream()
	{
		if(parkIceCream==null)
		{
			GameObject loadObj=Resources.Load("ParkIceCream",typeof(GameObject)) as GameObject;
			GameObject obj=Instantiate(loadObj);
			parkIceCream=obj.GetComponent<ParkIceCreamControl>();
			parkIceCream.transform.localScale=dressController.mCurCharacterTrans.localScale;
			parkIceCream.transform.localEulerAngles=dressController.mCurCharacterTrans.localEulerAngles;
			parkIceCream.transform.localPosition=dressController.mCurCharacterTrans.localPosition;
			currentTool=parkIceCream;
		}
		if(!parkIceCream.gameObject.activeSelf)
		{
			parkIceCream.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same pattern for the balloon, loaded from the ParkBallboon prefab.
	/// </summary>
	private void checkHasInitBalloon()
	{	
		if(parkBalloon==null)
		{
			GameObject loadObj=Resources.Load("ParkBallboon",typeof(GameObject)) as GameObject;
			GameObject obj=Instantiate(loadObj);
			parkBalloon=obj.GetComponent<ParkBallboonControl>();
			parkBalloon.transform.localScale=dressController.mCurCharacterTrans.localScale;
			parkBalloon.transform.localEulerAngles=dressController.mCurCharacterTrans.localEulerAngles;
			parkBalloon.transform.localPosition=dressController.mCurCharacterTrans.localPosition;
			currentTool=parkBalloon;
		}

		if(!parkBalloon.gameObject.activeSelf)
		{
			parkBalloon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same pattern for the inflatable, except that the active check runs only when the instance
	/// already existed.
	/// </summary>
	private void checkHasInitJump()
	{
		if(parkJump==null)
		{
			GameObject loadObj=Resources.Load("ParkJump",typeof(GameObject)) as GameObject;
			GameObject obj=Instantiate(loadObj);
			parkJump=obj.GetComponent<ParkJumpControl>();
			parkJump.transform.localScale=dressController.mCurCharacterTrans.localScale;
			parkJump.transform.localEulerAngles=dressController.mCurCharacterTrans.localEulerAngles;
			parkJump.transform.localPosition=dressController.mCurCharacterTrans.localPosition;

			currentTool=parkJump;
		}else
		{
			if(!parkJump.gameObject.activeSelf)
			{
				parkJump.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Only the inflatable returns the character to the standby animation when its game ends; this
	/// goes through the parkPlayAnimation signal, which reaches onParkPlayAnimationHandler while
	/// this view is enabled.
	/// </summary>
	private void toolGameEndCallBack(ParkToolType type)
	{
		if(type==ParkToolType.Inflatable)
		{
			ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body,ParkData.COMMON_STANDBY);
		}
	}

	/// <summary>
	/// Random want cycle: idle time accumulates only while mood is non-zero and no tool is in use,
	/// and it is kept rather than reset while paused. After more than 12 seconds a None want bubble
	/// is shown. The display timer then runs regardless of mood or tool, and after more than 5
	/// seconds the bubble is hidden and idle counting starts again from zero.
	/// </summary>
	private void Update()
	{
		if (!inShowRandomWant) 
		{
			if (gameData.curMoodValue == 0 || ParkData.Instance.currentTool != ParkToolType.None)
				return;

			randomWantTime += Time.deltaTime;

			if (randomWantTime > 12f) {
				randomWantTime = 0;
				inShowRandomWant = true;
				onToggleParkWantHandler (ParkToolType.None, true);		
			}
		} else 
		{
			randomWantShowTime += Time.deltaTime;

			if (randomWantShowTime > 5f) {
				randomWantShowTime = 0;
				onToggleParkWantHandler (ParkToolType.None, false);	
				inShowRandomWant = false;
			}
		}
	}
}
