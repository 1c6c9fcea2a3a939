/*
 * Runs a three-lane race scene. The player's rider moves forward along Z each frame, changes
 * lanes, jumps onto bridges and reacts to obstacles, while two AI riders race beside it.
 * OnRegister starts coroutines that build the player and the AI riders. Once the scene transition
 * ends, the difficulty UI shows; a button or back press plays the ready camera animation, and the
 * ready UI's one-shot hide callback calls startGame, which switches progress to Race. Update
 * dispatches on mCurRaceProgress and LateUpdate makes the camera and sky follow. Obstacles, guides
 * and the finish stop or cap speed through mIsLimitSpeed, and PlayEnd restores the materials
 * replaced when the curved shaders were applied.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;


/// <summary>
/// Implements IBackButtonListener; AddListeners registers it so that HandleBackButtonPress receives
/// back presses until RemoveListeners unregisters it.
/// </summary>
public class GameRaceSceneManager : GameSceneManagerBase, TabTale.IBackButtonListener
{
	/// <summary>
	/// Yaw in degrees the rider turns toward a new lane. SetBooTransform eases it back to 0 each
	/// frame, so the rider turns and then straightens.
	/// </summary>
	private const float mChangeLineRot = 60;
	public const float Normal_Speed = 5f;
	/// <summary>
	/// Top speed that mMaxSpeed holds while no boost is active; changeAerated(true) restores it.
	/// </summary>
	public const float Max_Speed = 6;
	/// <summary>
	/// Top speed while a boost is active; changeAerated(false) raises mMaxSpeed to it.
	/// </summary>
	public const float Max_SpeedUp=9;
	/// <summary>
	/// Height added to the rider's current Y when a jump starts, so a jump from a bridge peaks 0.6
	/// above the bridge.
	/// </summary>
	public const float JUMP_HEIGHT = 0.6f;
	/// <summary>
	/// Number of AI riders built. GetRank reads indices 0 and 1 directly, so it depends on this
	/// being 2.
	/// </summary>
	private const int RoleNum = 2;

	/// <summary>
	/// Starting value of mCurSpeed. mRealSpeed starts at 0 and is eased up toward it by setSpeed.
	/// </summary>
	private const float Init_Speed = 2;

	/// <summary>
	/// Lanes sit at x = -TrackWidth, 0 and +TrackWidth; SetBooTransform eases the rider's local X
	/// toward the lane that is chosen.
	/// </summary>
	public enum TrackType
	{
		LeftTrack,
		CenterTrack,
		RightTrack,
	}

	/// <summary>
	/// Guide flags are set by guide obstacles. While any of them is true, the race clock stops and
	/// a drag only counts if it matches the guided gesture.
	/// </summary>
	private bool isGuideLeft=false;
	private bool isGuideRight=false;
	private bool isGuideUp=false;
	private bool isGuideTitle=false;

	public GameRaceSceneTrackControl mRaceControl;
	public GameRaceSceneUIControl mUIManager;

	private Transform m_MainCamera;

	/// <summary>
	/// True from jump start until the fall finishes or the rider lands on a bridge; it blocks a
	/// second jump.
	/// </summary>
	private bool mIsJump = false;
	/// <summary>
	/// While true, setSpeed stops easing, so the speed stays at whatever value a crash, guide or
	/// finish last wrote.
	/// </summary>
	private bool mIsLimitSpeed = false;
	public GameObject mSky;
	private Transform mCharacterRootTrans;
	private TrackType mCurTrackType;
	/// <summary>
	/// Target yaw set by lane changes and bounce-backs. It decays toward 0, and
	/// mCurCharacterTransEulY follows it to give the applied yaw.
	/// </summary>
	private float mCurCharacterRootTransEulY = 0;
	private float mCurCharacterTransEulY = 0;
	private GameObject cameraAnimParent;
	private GameObject cameraAnimPos;
	private GameObject cameraAnimTarget;
	/// <summary>
	/// While true, Update moves the camera rig to the rider and copies the animated dummy pose onto
	/// the camera.
	/// </summary>
	private bool mShowCameraAnim;


	private Rigidbody bodyRigidbody;
	private BooAnimType mCurBooAnimType;
	private GameRaceAIPlayerController[] mAIPlayers;
	private JumpType curJumpType;
	/// <summary>
	/// Speed actually applied to Z in units per second. It trails mCurSpeed, which in turn trails
	/// mMaxSpeed.
	/// </summary>
	private float mRealSpeed;

	/// <summary>
	/// Y value written by the jump tweens through JumpYChange and read by SetBooTransform.
	/// </summary>
	private float mJumpPosY;
	private bool mIsPause;
	/// <summary>
	/// Z gap between the camera and the rider, captured in startGame; LateUpdate keeps the camera
	/// this far behind.
	/// </summary>
	private float mCameraDistanceBoo;
	private int mCandyNum;
	private float mGameTime;
	[SerializeField]
	private GameObject mAIPlayerPrefabs;
	public GameObject mBicyclePrefab;
	private GameObject mBicycle;
	private Animator bicycleAnimator;
	[SerializeField]
	private Material mRaceShadow;
	private GameCharacterController mainCharacterController;
	public RuntimeAnimatorController animatorController;
	private Animator characterAnimator;
	private GameRaceCarView mCarEffect;
	/// <summary>
	/// Original material arrays keyed by renderer, saved before the curved materials replace them;
	/// ClearShaderInfo puts them back.
	/// </summary>
	private Dictionary<Renderer, Material[]> booMaterialsRecord;
	/// <summary>
	/// Extra camera pull-back, drop and tilt, tweened by cameraEffect and subtracted in LateUpdate.
	/// </summary>
	private float mAddZValue;
	private float mAddYValue;
	private float mAddAngleXValue;
	public AudioSource CarRolling;
	public AudioSource CarRollingMax;
	private float mCameraPosY;
	private float mCameraAngleX;
	/// <summary>
	/// Seconds left before the sideways sway in UpdateTrack reverses.
	/// </summary>
	private float changeDirInterval;
	/// <summary>
	/// Tracks whether the pause UI is up, so a back press can toggle it.
	/// </summary>
	private bool isPauseShow;
	private float mCurSpeed = Init_Speed;
	private float mMaxSpeed = Max_Speed;
	private bool mIsCanDrag = true;
	/// <summary>
	/// Rank from 1 to 3, recomputed every Race frame. It is frozen at the finish and decides the
	/// win effects and the award.
	/// </summary>
	private int mLastRankNum = 1;
	/// <summary>
	/// Sway direction, +1 or -1, flipped by UpdateTrack.
	/// </summary>
	private int moveDir = 1;

	[Inject]
	public DragGestureSignal dragGestureSignal { get; set; }

	[Inject]
	public TapGestureSignal tapGestureSignal { get; set; }

	[Inject]
	public GamePaueseSignal gamePauseSignal { get; set; }

	[Inject]
	public GameResumeSignal gameResumeSignal { get; set; }

	[Inject]
	public GameData m_GameData { get; set; }

	[Inject]
	public GameCommonIdButtonSignal idButtonSignal { get; set; }

	[Inject]
	public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public IBackButtonService backButtonService { get; set; }

	/// <summary>
	/// None while grounded, Up during the rise tween, Down during the fall tween.
	/// </summary>
	private enum JumpType
	{
		None=0,
		Down=1,
		Up=2,
	}

	/// <summary>
	/// Drag input and AI collisions act only while the type is Run. A crash leaves CrashBanana or
	/// Barricade in place until SlowDown sets Run again.
	/// </summary>
	private enum BooAnimType
	{
		Idle=0,
		Run,
		TurnRight,
		TurnLeft,
		CrashBanana,
		Accelerate,
		Barricade,
		Jump,
		Finish,
	}

	/// <summary>
	/// getChangeLineType only ever returns GroundToGround, GroundToBridge, BridgeToGround or
	/// BridgeToBridge.
	/// </summary>
	private enum ChangeLinType
	{
		GroundToGround,
		GroundToLowBridge,
		GroundToBridge,
		LowBridgeToGround,
		LowBridgeToLowBridge,
		LowBridgeToBridge,
		BridgeToGround,
		BridgeToLowBridge,
		BridgeToBridge,
	}

	private enum OperatDir
	{
		Left,
		Right,
		Up,
	}

	private RaceProgress mCurRaceProgress;
	private enum RaceProgress{
		None,
		Choose,
		Ready,
		Race,
		Pause,
		End,
	}

	/// <summary>
	/// Lane spacing. It also sets the AI start positions and how far sideways getChangeLineType
	/// probes.
	/// </summary>
	const float TrackWidth = 0.6f;
	/// <summary>
	/// Both coroutines run alongside each other. delayLoadLevelSignal is raised with true here and
	/// with false when CreateAiPlayer ends.
	/// </summary>
	protected override void OnRegister()
	{
		base.OnRegister();

		booMaterialsRecord = new Dictionary<Renderer, Material[]>();
		delayLoadLevelSignal.Dispatch(true);
		gameData.feedMoodFullToRace = false;
		gameData.currentSceneId = GameSceneID.Race;

		m_MainCamera = Camera.main.transform;

		mCurTrackType = TrackType.CenterTrack;
		StartCoroutine(InitCharacter());

		StartCoroutine(CreateAiPlayer());

		// The audio sources are looked up by object name and replace any inspector values; both
		// objects must exist at this point or the call throws.
		CarRolling = GameObject.Find("race@car(Clone)").GetComponent<AudioSource>();
		CarRollingMax = GameObject.Find("race_bicycle_001").GetComponent<AudioSource>();
	}

	/// <summary>
	/// The two static events must be removed in RemoveListeners, or they keep referring to this
	/// instance after the scene ends.
	/// </summary>
	protected override void AddListeners()
	{
		dragGestureSignal.AddListener(ProcessDragGesture);
		tapGestureSignal.AddListener(ProcessTapGesture);
		gamePauseSignal.AddListener(PauseGame);
		gameResumeSignal.AddListener( ResumeGame );
		idButtonSignal.AddListener(OnButtonClick);

		GameRaceObstacle.onTriggerPuppy += OnPuppyTriggerObstacle;
		GameRaceSceneUIControl.OnChangeAerated +=changeAerated;
		SubscribeToBackButtonEvent();
		// Adds the Obstacle layer to the camera.
		Camera.main.cullingMask=Camera.main.cullingMask | 1 << LayerMask.NameToLayer("Obstacle");

		// The result is discarded; the call only loads the asset.
		Resources.Load("race@boo_001_01ani");

		base.AddListeners();
	}

	protected override void RemoveListeners()
	{
		dragGestureSignal.RemoveListener(ProcessDragGesture );
		tapGestureSignal.RemoveListener(ProcessTapGesture);
		gamePauseSignal.RemoveListener( PauseGame );
		gameResumeSignal.RemoveListener( ResumeGame );
		idButtonSignal.RemoveListener(OnButtonClick);

		GameRaceObstacle.onTriggerPuppy -= OnPuppyTriggerObstacle;
		GameRaceSceneUIControl.OnChangeAerated -=changeAerated;
		UnSubscribeFromBackButtonEvent();

		base.RemoveListeners();
	}

	/// <summary>
	/// The order matters. The clothes must be ready before InitRaceShader runs, so their renderers
	/// get the curved materials. The rigidbody is kinematic with no gravity, so only transform
	/// writes move the rider. The camera starts at Dummy001 and looks at Dummy002.
	/// </summary>
	IEnumerator InitCharacter()
	{
		mainCharacterController = dressController.CreateMainCharacter(true);
		mainCharacterController.mCharacterTrans.localScale = Vector3.one;
		mCharacterRootTrans = mainCharacterController.mCharacterTrans;
		mCharacterRootTrans.gameObject.tag = "Player";
		mCharacterRootTrans.transform.localPosition = Vector3.zero;


		mBicycle = CCTool.AddChild(mCharacterRootTrans.gameObject, mBicyclePrefab);
		bicycleAnimator = mBicycle.GetComponent<Animator>();
		characterAnimator = mainCharacterController.GetComponent<Animator>();
		characterAnimator.runtimeAnimatorController = animatorController;

		mCarEffect = mBicycle.GetComponent<GameRaceCarView>();

		while (!mainCharacterController.IsAllClothReady) {
			yield return new WaitForEndOfFrame();
		}
		mainCharacterController.mCharacterTrans.GetComponent<GamePlayerShadowController>().offsetPos = new Vector3(0,0.01f,0);

		InitRaceShader();

		bodyRigidbody = mCharacterRootTrans.gameObject.AddComponent<Rigidbody>();
		if (bodyRigidbody != null)
		{
			bodyRigidbody.isKinematic = true;
			bodyRigidbody.useGravity = false;
		}

		cameraAnimParent = GameObject.Find("race@camera");
		cameraAnimPos = cameraAnimParent.transform.FindChild("Dummy001").gameObject;
		cameraAnimTarget = cameraAnimParent.transform.FindChild("Dummy002").gameObject;
		cameraAnimParent.transform.localScale = Vector3.one;
		m_MainCamera.position = cameraAnimPos.transform.position;
		m_MainCamera.LookAt(cameraAnimTarget.transform.position);

		// The difficulty choice waits until the scene transition has finished.
		while (!mainController.SceneTransitionFinished) {
			yield return new WaitForEndOfFrame();
		}

		gameData.sceneStartSignal.Dispatch();
		playAni(BooAnimType.Idle);
		mCurRaceProgress = RaceProgress.Choose;
		mUIManager.ShowChooseUI();
	}

	/// <summary>
	/// Rebuilds the material of every renderer under the character's parent, skipping particle
	/// systems and speed lines. It uses the opaque curved shader for "head" and the curved shader
	/// for all others, and copies the main texture and any _Discolor. Fully transparent source
	/// colours get brightness 0 and the others get 5. The original arrays go into
	/// booMaterialsRecord.
	/// </summary>
	void InitRaceShader()
	{
		var renders = mCharacterRootTrans.parent.GetComponentsInChildren<Renderer>();

		Shader shader=Shader.Find("Custom/Curved");
		Shader shaderOpaque = Shader.Find("Custom/Curved_Opaque");
		foreach (var render in renders) {

			if (render.gameObject.GetComponent<ParticleSystem>() != null) {
				continue;
			}
			if (render.name.Contains("Speed_line_00"))
			{
				continue;
			}

			Material[] newMat =new Material[render.materials.Length];
			for (int i = 0; i < render.materials.Length; i++) {
				Material newMatItem=null;
				if (render.gameObject.name == "head")
				{
					newMatItem= new Material(shaderOpaque);
				}
				else
				{
					newMatItem= new Material(shader);
				}
				newMatItem.mainTexture = render.materials[i].mainTexture;
				// The shadow starts with its own fixed offset. Its first material is still added
				// to needChangeWithTimeList, though, so UpdateValueCallBack later overwrites
				// _QOffset with the shared offset.
				if (render.gameObject.name == "doll_yinying(Clone)")
				{
					newMatItem.SetFloat("_Brightness", 0.4f);
					newMatItem.SetFloat("_Dist", 10);
					newMatItem.SetVector("_QOffset", new Vector4(0.0f,-0.36f,0.0f,0.0f));
				}
				else
				{
					if (render.materials [i].color.a == 0) {
						newMatItem.SetFloat ("_Brightness", 0f);
					}
					else
					{
						newMatItem.SetFloat ("_Brightness", 5f);
					}
					newMatItem.SetFloat("_Dist", 10);
					newMatItem.SetVector("_QOffset", m_GameData.Offset);
				}

				bool isDiscolorMat = render.materials[i].HasProperty ("_Discolor");
				if (isDiscolorMat) {
					newMatItem.SetColor ("_Discolor", render.materials [i].GetColor ("_Discolor"));
				}
				newMat[i] = newMatItem;
			}
			booMaterialsRecord.Add(render, render.materials);
			render.materials = newMat;
			// Only each renderer's first material is registered for the sway updates.
			m_GameData.needChangeWithTimeList.Add (render.material);

		}
	}		
		
	/// <summary>
	/// Renderers that were destroyed meanwhile compare equal to null and are skipped.
	/// </summary>
	void ClearShaderInfo ()
	{
		foreach (var rend in booMaterialsRecord.Keys) {
			if (rend != null) {
				rend.materials = booMaterialsRecord [rend];
			}
		}
	}

	/// <summary>
	/// AI rider i starts at x = TrackWidth*(2i-1): i=0 gives -0.6 (left lane) and i=1 gives +0.6
	/// (right lane), while the player is in the centre. The controller and a gravity-free Rigidbody
	/// go on the character's parent. Each AI waits for its clothes, then gets a random speed
	/// between 5.9 and 6.6. Afterwards the dress controller points back at the player, and the
	/// track length is copied for calculateProgress.
	/// </summary>
	protected IEnumerator CreateAiPlayer()
	{
		mAIPlayers = new GameRaceAIPlayerController[RoleNum];
		for (int i = 0; i < RoleNum; i++)
		{

			var pX = TrackWidth*(2*i - 1);

			var aiplayername = i==0?"tallenor":"molly";
			var roleTemp = dressController.CreateNewCharacterTrans(aiplayername, DressPersonType.tallenor, i).gameObject;
			var pAIController = roleTemp.transform.parent.gameObject.AddComponent<GameRaceAIPlayerController>();

			roleTemp.transform.position = new Vector3(pX, 0, 0);
			roleTemp.transform.localScale = Vector3.one;


			roleTemp.GetComponent<Animator>().runtimeAnimatorController = animatorController;


			GameObject tBicycle = CCTool.AddChild(roleTemp, mBicyclePrefab);
			roleTemp.GetComponent<Collider>().isTrigger = true;

			Rigidbody pRoleRigidbody = roleTemp.transform.parent.gameObject.AddComponent<Rigidbody>();
			pRoleRigidbody.useGravity = false;

			mAIPlayers[i] = pAIController;

			mAIPlayers[i].onTriggerPuppy += OnPuppyTriggerAI;

			roleTemp.GetComponent<GameCharacterController>().RandomCharacterDress(false, false);
			while (!roleTemp.GetComponent<GameCharacterController>().IsAllClothReady) {
				yield return new WaitForEndOfFrame ();
			}
			pAIController.init(roleTemp, tBicycle, UnityEngine.Random.Range(5.9f, 6.6f));
			pAIController.initDress(m_GameData.Offset);
		}

		yield return new WaitForEndOfFrame();
		dressController.mCurCharacterController = mainCharacterController;
		dressController.mCurCharacterTrans = mCharacterRootTrans;
		mTrackLength = mRaceControl.mTrackLength;

		delayLoadLevelSignal.Dispatch(false);
	}

	#region 动作播放
	// 动作播放
	private void playAni(BooAnimType pAnimType)
	{
		mCurBooAnimType = pAnimType;
		// Idle, and any type not listed, only records the type. Each listed case restarts the
		// state of the same name from time 0 on layer 0 of both animators.
		switch (mCurBooAnimType)
		{
		case BooAnimType.Run:
			characterAnimator.Play("race_startrun",0,0);
			bicycleAnimator.Play("race_startrun",0,0);
			break;
		case BooAnimType.TurnLeft:
			characterAnimator.Play("race_turnleft",0,0);
			bicycleAnimator.Play("race_turnleft",0,0);
			break;
		case BooAnimType.TurnRight:
			characterAnimator.Play("race_turnright",0,0);
			bicycleAnimator.Play("race_turnright",0,0);
			break;
		case BooAnimType.CrashBanana:
			characterAnimator.Play("race_crash_banana_skin",0,0);
			bicycleAnimator.Play("race_crash_banana_skin",0,0);
			break;
		case BooAnimType.Barricade:
			characterAnimator.Play("race_barricade",0,0);
			bicycleAnimator.Play("race_barricade",0,0);
			break;
		case BooAnimType.Accelerate:
			characterAnimator.Play("race_accelerate",0,0);
			bicycleAnimator.Play("race_accelerate",0,0);
			break;
		case BooAnimType.Jump:
			characterAnimator.Play("race_jump",0,0);
			bicycleAnimator.Play("race_jump",0,0);
			break;
		case BooAnimType.Finish:
			characterAnimator.Play("race_finish",0,0);
			bicycleAnimator.Play("race_finish",0,0);
			break;
		default:
			break;
		}

	}
	#endregion

	/// <summary>
	/// Unity calls this with false when the app comes back. During a race outside the guide, the
	/// pause UI then appears.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (this.mCurRaceProgress != RaceProgress.Race || m_GameData.needGuide) return;
		if (!paused)
		{
			isPauseShow = true;
			mUIManager.ShowPauseUI();
		}
	}

	/// <summary>
	/// Undoes the scene's changes to the shared character: it drops the animator controller,
	/// destroys the bicycle, restores the original materials, removes the rigidbody and resets the
	/// shadow offset before the base class ends the scene.
	/// </summary>
	protected override void PlayEnd(GameSceneID pSceneId)
	{
		if (characterAnimator != null) {

			characterAnimator.runtimeAnimatorController= null;
		}
		mBicyclePrefab =null;
		Destroy(mBicycle);
		mBicycle =null;
		bicycleAnimator = null;
		ClearShaderInfo ();
		if (bodyRigidbody != null) {
			Destroy (bodyRigidbody);
			bodyRigidbody = null;
		}
		mainCharacterController.mCharacterTrans.GetComponent<GamePlayerShadowController>().offsetPos= Vector3.zero;
		base.PlayEnd(pSceneId);
	}

	/// <summary>
	/// Only acts while the rider is in Run. If the AI is further along Z, the player stops dead and
	/// the AI handles the hit. Otherwise the AI is hit and receives the player's current speed.
	/// </summary>
	private void OnPuppyTriggerAI(GameRaceAIPlayerController pAI)
	{
		if (mCurBooAnimType != BooAnimType.Run)
		{
			return;
		}

		if (pAI.transform.localPosition.z > mCharacterRootTrans.localPosition.z)
		{

			mCurSpeed = 0;
			mRealSpeed = 0;
			pAI.onPlayerTrigger();
		}
		else
		{
			pAI.AITriggerPuppy(mRealSpeed);
		}
	}




	/// <summary>
	/// A time scale of 0 freezes Time.deltaTime movement and WaitForSeconds coroutines; LateUpdate
	/// also skips while mIsPause is set.
	/// </summary>
	protected void PauseGame()
	{
		mIsPause = true;
		Time.timeScale = 0;
	}

	protected void PopupOpen()
	{
		mUIManager.CloseReady();
		PauseGame();
	}
	protected void ResumeGame()
	{


		mIsPause = false;
		Time.timeScale = 1;

	}

	/// <summary>
	/// False in None, Ready and Pause, so buttons pressed during the countdown are ignored.
	/// </summary>
	protected bool AllowUITouch {
		get {
			return mCurRaceProgress == RaceProgress.Choose || mCurRaceProgress == RaceProgress.Race || mCurRaceProgress == RaceProgress.End;
		}
	}

	/// <summary>
	/// Raised by the UI. true ends the boost: the cap goes back to 6, the effects are hidden and
	/// the normal rolling sound plays. false starts it: the cap becomes 9, the effects show and the
	/// camera pulls back. The sounds only switch when the main sound layer is not muted.
	/// </summary>
	void changeAerated (bool pCanAerate)
	{
		if (pCanAerate)
		{
			mMaxSpeed = Max_Speed;
			mCarEffect.hideEffects ();
			if(!soundManager.IsLayerMuted(SoundLayer.Main))
			{
				CarRollingMax.Stop();
				CarRolling.Play();
			}
		}
		else
		{
			mMaxSpeed = Max_SpeedUp;
			mCarEffect.showEffects ();
			StartCoroutine(cameraEffect ());
			if(!soundManager.IsLayerMuted(SoundLayer.Main))
			{
				CarRolling.Stop();
				CarRollingMax.Play();
			}
		}
	}

	/// <summary>
	/// In Race the order is: sway, keyboard, rank, then placement, which also updates speed. The
	/// clock runs only while no guide is active. The Pause case forces the time scale to 0 on every
	/// frame.
	/// </summary>
	protected void Update()
	{
		switch (mCurRaceProgress)
		{
		case RaceProgress.Ready:
			break;
		case RaceProgress.Race:
			UpdateTrack();
			InputUpdate();
			UpdateRank();
			SetBooTransform();
			if (!isGuideLeft && !isGuideRight && !isGuideUp && !isGuideTitle) {
				mGameTime += Time.deltaTime;
			}
			mUIManager.showTimeText (mGameTime);
			break;
		case RaceProgress.End:
			SetBooTransform();

			break;
		case RaceProgress.Pause:
			Time.timeScale = 0;
			break;
		}
		// Used for the begin and end camera animations; startGame clears it so that LateUpdate
		// follow takes over.
		if (mShowCameraAnim) {
			cameraAnimParent.transform.position = mCharacterRootTrans.position;
			m_MainCamera.position = cameraAnimPos.transform.position;
			m_MainCamera.LookAt(cameraAnimTarget.transform.position);
		}
	}

	/// <summary>
	/// Example: a rider at x 0.6 puts the camera at x 0.4, and the camera height rises by half the
	/// rider's Y. The sky's Y is 1.8 times progress, so half way it is 0.9. The boost offsets push
	/// the camera back and down and lower its pitch.
	/// </summary>
	protected void LateUpdate()
	{
		if (mIsPause) return;


		if ( mCurRaceProgress == RaceProgress.Race) {
			mSky.transform.localPosition = new Vector3(mSky.transform.localPosition.x,
			                                           1.8f*calculateProgress(mCharacterRootTrans),
			                                           mCharacterRootTrans.localPosition.z);
			m_MainCamera.localPosition = new Vector3(mCharacterRootTrans.localPosition.x*2/3,
			                                         mCameraPosY + mCharacterRootTrans.localPosition.y / 2 - mAddYValue,
			                                         mCharacterRootTrans.localPosition.z - mCameraDistanceBoo -  mAddZValue);
			m_MainCamera.localEulerAngles = new Vector3(mCameraAngleX -  mAddAngleXValue, m_MainCamera.localEulerAngles.y, m_MainCamera.localEulerAngles.z);
		}
	}

	#region 相机扰动
	/// <summary>
	/// Setters used as LeanTween.value callbacks by cameraEffect.
	/// </summary>
	private void changeCameraDistanceBooZ(float pValue)
	{
		mAddZValue = pValue;
	}

	private void changeCameraDistanceBooY(float pValue)
	{
		mAddYValue = pValue;
	}

	private void changeCameraDistanceBooAngleX(float pValue)
	{
		mAddAngleXValue =  pValue;
	}
	#endregion

	#region 玩家手势操作
	/// <summary>
	/// Ignored unless the rider is in Run, the race is running and the game is not paused. A drag
	/// is horizontal when |dx| &gt; |dy|. For example, dx -50 and dy 10 give 40 &gt; 0, and dx &lt;
	/// 0 makes it a left move. Otherwise an upward dy counts as a jump and a downward one is
	/// ignored.
	/// </summary>
	private void ProcessDragGesture(DragGesture gesture)
	{
		if (mCurBooAnimType != BooAnimType.Run || mCurRaceProgress != RaceProgress.Race)
		{
			return;
		}
		if (mIsPause)
		{
			return;
		}
		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			break;
			
		// mIsCanDrag lets one drag trigger at most one action. It is re-armed when the gesture
		// finishes.
		case ContinuousGesturePhase.Updated:
				if (!mIsCanDrag)
				{
					break;
				}

				var dragX = gesture.Position.x - gesture.StartPosition.x;
				var dragY = gesture.Position.y - gesture.StartPosition.y;
				var length = (Mathf.Sqrt(Mathf.Pow(dragX,2)+Mathf.Pow(dragY,2)));
				// Each guide branch accepts only its own gesture. It then hides the guide, clears
				// its flag, restarts the rolling sound and releases the speed limit.
				if (isGuideLeft) {
					float value = (Mathf.Abs (dragX) - Mathf.Abs (dragY));
					if (length > 0 && value > 0 && dragX < 0) {
						mUIManager.ShowGuid (GameRaceSceneUIControl.GuideType.None);
						isGuideLeft = false;
						CarRolling.Play ();
						mIsLimitSpeed = false;
						ChangeLine (OperatDir.Left);

					}

				} else if (isGuideRight) {
					float value = (Mathf.Abs (dragX) - Mathf.Abs (dragY));
					if (length > 0 && value > 0 && dragX > 0) {
						mUIManager.ShowGuid (GameRaceSceneUIControl.GuideType.None);
						isGuideRight = false;
						CarRolling.Play ();
						mIsLimitSpeed = false;
						ChangeLine (OperatDir.Right);

					}
				} else if (isGuideUp) {
					float value = (Mathf.Abs (dragX) - Mathf.Abs (dragY));
					if (length > 0 && value < 0 && dragY > 0) {
						mUIManager.ShowGuid (GameRaceSceneUIControl.GuideType.None);
						isGuideUp = false;
						CarRolling.Play ();
						mIsLimitSpeed = false;
						StartCoroutine (Jump ());
					}
				} else if (isGuideTitle) {
					
				} else {
					// With the tutorial still pending and no guide active, all drags are ignored
					// between guide triggers.
					if (m_GameData.needGuide) {
						return;
					}

					if (length > 0) {
						mIsCanDrag = false;

						var temp = (Mathf.Abs (dragX) - Mathf.Abs (dragY));
						if (temp > 0.0f) {
							if (dragX > 0) {
								// A move to ground, or from bridge to bridge, changes lane. A move
								// from ground onto a bridge only bounces back, and the lane stays
								// the same.
								switch(getChangeLineType(OperatDir.Right))
								{
									case ChangeLinType.GroundToGround:
									case ChangeLinType.BridgeToGround:
									case ChangeLinType.BridgeToBridge:
										ChangeLine(OperatDir.Right);
										break;
									case ChangeLinType.GroundToBridge:
										StartCoroutine( BounceBack(OperatDir.Right));
										break;
									case ChangeLinType.BridgeToLowBridge:
									break;
								}
							} else if (dragX < 0) {
								switch(getChangeLineType(OperatDir.Left))
								{
									case ChangeLinType.BridgeToLowBridge:
										break;
									case ChangeLinType.GroundToGround:
									case ChangeLinType.BridgeToGround:
									case ChangeLinType.BridgeToBridge:
										ChangeLine(OperatDir.Left);
										break;
									case ChangeLinType.GroundToBridge:
										StartCoroutine( BounceBack(OperatDir.Left));
										break;
								}
							}
						} else if (dragY > 0) {
							if (!mIsJump) {
								StartCoroutine (Jump ());
							}
						}
					}
				}
			break;
		// Lifting the finger re-arms the drag for the next swipe.
		case ContinuousGesturePhase.Finished:
			mIsCanDrag = true;
			break;
		}
	}

	/// <summary>
	/// During the title guide, a tap shows the close prompt and sets the callback that ends the
	/// tutorial. Assigning the callback replaces any earlier one, so repeated taps do not stack.
	/// </summary>
	private void ProcessTapGesture(TapGesture gesture)
	{
		if (isGuideTitle)
		{
			mUIManager.showCloseGuideTitle();
			mUIManager.CloseGuideCallBack = delegate {
				m_GameData.needGuide = false;
				isGuideTitle = false;
				CarRolling.Play();
				mIsLimitSpeed = false;
			};
		}
	}

	/// <summary>
	/// Turns the rider ±90 degrees and zeroes the target speed, without changing lane. After 0.15 s
	/// the target yaw is set back to 0. SetBooTransform's easing already shrinks the turn before
	/// that, so the rider shows a short jolt.
	/// </summary>
	IEnumerator BounceBack (OperatDir pDire)
	{
		float tAngleY = mChangeLineRot;
		if (pDire == OperatDir.Left)
		{
			tAngleY = -90;
		}
		else if (pDire == OperatDir.Right)
		{
			tAngleY = 90;
		}

		mCurSpeed = 0;
		mCurCharacterRootTransEulY = tAngleY;
		yield return new WaitForSeconds (0.15f);
		mCurCharacterRootTransEulY = 0;
		yield return new WaitForSeconds (0.15f);
	}


	/// <summary>
	/// Rises 0.33 s with easeOutSine from the current Y to Y+0.6, then falls 0.33 s to 0. On the
	/// ground that is 0→0.6→0. The fall always aims at 0; a bridge landing is handled in
	/// SetBooTransform. The type goes back to Run at once, so lane changes and collisions still
	/// work in mid-air.
	/// </summary>
	IEnumerator Jump()
	{
		if (mIsJump)
		{
			yield break;
		}



		mIsJump = true;
		curJumpType = JumpType.Up;
		playAni(BooAnimType.Jump);
		mCurBooAnimType = BooAnimType.Run;

		float jump_height = mCharacterRootTrans.localPosition.y + JUMP_HEIGHT;
		LeanTween.value(mCharacterRootTrans.gameObject, JumpYChange,mCharacterRootTrans.localPosition.y, jump_height, 0.33f).setEase(LeanTweenType.easeOutSine);
		yield return new WaitForSeconds (0.33f);

		curJumpType = JumpType.Down;
		LeanTween.value(mCharacterRootTrans.gameObject, JumpYChange,mCharacterRootTrans.localPosition.y, 0, 0.33f).setEase(LeanTweenType.easeInSine);
		yield return new WaitForSeconds (0.33f);


		// A jump that ended early on a bridge leaves a new jump, still rising, to end itself.
		if (curJumpType == JumpType.Down)
		{
			mIsJump = false;
			curJumpType = JumpType.None;
		}
	}

	/// <summary>
	/// The tweens are attached to the rider's GameObject, so LeanTween.cancel on it stops them.
	/// </summary>
	private void JumpYChange (float value)
	{
		mJumpPosY = value;
	}

#endregion

	#region 比赛控制
	/// <summary>
	/// Applies the chosen difficulty's obstacles, plays the begin camera animation and waits one
	/// frame. It then shows the ready UI, whose one-shot hide callback starts the race.
	/// </summary>
	IEnumerator ShowReadyAnim()
	{
		mRaceControl.setBarrieModels (gameData.Difficulty);
		mCurRaceProgress = RaceProgress.Ready;
		cameraAnimParent.transform.position = mCharacterRootTrans.position;
		Animation cameraAnim = cameraAnimParent.GetComponent<Animation>();
		cameraAnim.Play ("race_begin");
		mShowCameraAnim = true;
		yield return new WaitForEndOfFrame ();

		mUIManager.ShowReadyUI();

		mUIManager.OnReadyUIHideCallBackOnce = startGame;
	}

	/// <summary>
	/// The camera pose at the end of the begin animation becomes the baseline height, pitch and
	/// distance that LateUpdate keeps.
	/// </summary>
	private void startGame() {
		mShowCameraAnim = false;
		mCameraPosY = m_MainCamera.transform.localPosition.y;
		mCameraAngleX = m_MainCamera.transform.localEulerAngles.x;
		mCameraDistanceBoo = Mathf.Abs(m_MainCamera.transform.position.z - mCharacterRootTrans.position.z);
		mCurRaceProgress = RaceProgress.Race;
		playAni(BooAnimType.Run);
		if(!soundManager.IsLayerMuted(SoundLayer.Main))
		{CarRolling.Play();}

		foreach (var temp in mAIPlayers)
			temp.startRace();
	}


	/// <summary>
	/// Handles the player's collisions, raised through GameRaceObstacle's static event. Candy adds
	/// to the count and the boost bar. Banana and Handrail play a crash and run SlowDown. Rocket
	/// starts a boost through the UI. Finish ends the race. Each guide stops the rider with the
	/// speed locked at 0 until the guided gesture is made.
	/// </summary>
	private void OnPuppyTriggerObstacle(GameObstacleId pObstacleId,GameObject go)
	{

		switch (pObstacleId)
		{
		case  GameObstacleId.Candy:
			Destroy(go);
			mCandyNum++;
			soundManager.PlaySound(new List<string>{"7.05"}, SoundLayer.Main, false);
			mUIManager.SetCoinNum(mCandyNum);
			mUIManager.AddAeratedValue ();
			mCarEffect.playCandyEffect ();
			break;
		case GameObstacleId.Banana:
			playAni(BooAnimType.CrashBanana);
			CarRollingMax.Stop();
			CarRolling.Stop();
			soundManager.PlaySound(new List<string>{"7.06"}, SoundLayer.Main, false);
			StartCoroutine(SlowDown());
			break;
		case GameObstacleId.Handrail:
			playAni(BooAnimType.Barricade);
			StartCoroutine(SlowDown());
			go.GetComponent<Animation> ().Play();
			CarRollingMax.Stop();
			CarRolling.Stop();
			soundManager.PlaySound(new List<string>{"7.07"}, SoundLayer.Main, false);
			break;
		case GameObstacleId.Rocket:
			Destroy(go);
			soundManager.PlaySound(new List<string>{"7.05"}, SoundLayer.Main, false);
			mUIManager.RocketAerated();
			break;
		case GameObstacleId.Finish:
			mCurRaceProgress = RaceProgress.End;
			StartCoroutine(showFinishAnim());

			CarRolling.Stop();
			CarRollingMax.Stop();
			break;
		case GameObstacleId.Guide_left:
			mUIManager.ShowGuid(GameRaceSceneUIControl.GuideType.Guide_Left);
			CarRolling.Stop();
			isGuideLeft = true;
			mIsLimitSpeed = true;
			mRealSpeed=0f;
			break;
		case GameObstacleId.Guide_right:
			mUIManager.ShowGuid(GameRaceSceneUIControl.GuideType.Guide_Right);
			isGuideRight = true;
			CarRolling.Stop();
			mIsLimitSpeed = true;
			mRealSpeed=0f;
			break;
		case GameObstacleId.Guide_up:
			mUIManager.ShowGuid(GameRaceSceneUIControl.GuideType.Guide_Up);
			isGuideUp = true;
			CarRolling.Stop();
			mIsLimitSpeed = true;
			mRealSpeed=0f;
			break;
		case GameObstacleId.Guide_finish:
			mUIManager.ShowGuid(GameRaceSceneUIControl.GuideType.Guide_Title);
			isGuideTitle = true;
			CarRolling.Stop();
			mIsLimitSpeed = true;
			mRealSpeed=0f;
			break;
		}
	}
		

	/// <summary>
	/// Skipped while the rider is not in Run or slower than 3, so the sway freezes during crashes
	/// and guides. At 60 fps each step is about 0.0000133, so going from 0 to the 0.003 clamp takes
	/// 3.75 s, within the 6 s flip interval.
	/// </summary>
	private void UpdateTrack()
	{
		if (mCurBooAnimType != BooAnimType.Run||mRealSpeed<3)
		{
			return;
		}
		float offsetX = m_GameData.Offset.x;
		// The curved-world offset sways sideways at 0.0008 per second and is clamped to ±0.003.
		// The direction flips every 6 s. changeDirInterval starts at 0, so the first call flips moveDir
		// to -1.
		offsetX += Time.deltaTime * 0.0008f*moveDir;

		offsetX = Mathf.Clamp(offsetX , -0.003f, 0.003f);

		UpdateValueCallBack( offsetX );

		if (changeDirInterval > 0)
		{
			changeDirInterval-=Time.deltaTime;

		}
		else
		{
			moveDir *=-1;
			changeDirInterval = 6;
		}
	}
	
	
	/// <summary>
	/// Writes the X offset into the shared GameData, then pushes the whole offset to every
	/// registered curved material.
	/// </summary>
	private void UpdateValueCallBack(float value)
	{
		m_GameData.Offset.x = value;
		
		foreach(var temp in m_GameData.needChangeWithTimeList)
		{
			temp.SetVector("_QOffset", m_GameData.Offset);
		}
	}

	/// <summary>
	/// Clearing needChangeWithTimeList stops the sway from reaching the materials. With
	/// mIsLimitSpeed set, setSpeed leaves the 2 s tween free to bring mRealSpeed to 0. First place
	/// gets the effect and unlocks Hard. After 2 s the Win flag and finish animation play, and
	/// after 3 s more the award UI shows. The (int) cast truncates the time, so 42.9 s becomes 42.
	/// </summary>
	IEnumerator showFinishAnim() {
		CarRolling.Stop ();
		CarRollingMax.Stop ();
		mMaxSpeed = 0;
		mCurSpeed = 0;
		mIsLimitSpeed = true;
		m_GameData.needChangeWithTimeList.Clear ();
		LeanTween.value (gameObject, CollideSpeedDown, mRealSpeed, 0, 2);
		if (mLastRankNum == 1) {
			mUIManager.AddFinishEffect ();
			soundManager.PlaySound(new List<string>{"1.08"}, SoundLayer.Main, false);
		}
		Animation cameraAnim = cameraAnimParent.GetComponent<Animation>();
		cameraAnim.Play ("race_end");
		mShowCameraAnim = true;
		yield return new WaitForSeconds (2f);
		if (mLastRankNum == 1)
		{
			characterAnimator.SetBool ("Win",true);
			bicycleAnimator.SetBool ("Win",true);
			recordStateModel.CanShowHard=true;
		}
		else
		{
			characterAnimator.SetBool ("Win",false);
			bicycleAnimator.SetBool ("Win",false);
		}
		playAni (BooAnimType.Finish);

		yield return new WaitForSeconds (3f);
		cameraAnim.Play ("race_camera");
		if (bodyRigidbody != null)
		{
			Destroy (bodyRigidbody);
		}

		mUIManager.ShowGetAwardUI((int)mGameTime,mCandyNum,mLastRankNum);
	}

	/// <summary>
	/// Once mRealSpeed reaches 0 the tween is ignored, so a rider already stopped, for example by a
	/// guide, stays stopped.
	/// </summary>
	void CollideSpeedDown (float value)
	{
		if (mRealSpeed == 0)
		{
			return;
		}

		mRealSpeed = Mathf.Max(0, value);

	}


	/// <summary>
	/// Fraction of the track covered along world Z. For example, a start at z 0, length 200 and
	/// position z 50 give 0.25. The value is not clamped.
	/// </summary>
	private float calculateProgress(Transform boo)
	{
		var progress = boo.position.z - mRaceControl.StartPos.z;

		return progress / mTrackLength;
	}


	/// <summary>
	/// Casts a vertical line from y 800 to -800 through the rider on the Obstacle layer. Only the
	/// first hit is checked, so it must be a Bridge; the hit point's Y is stored as the surface
	/// height.
	/// </summary>
	private bool isOnBridge()
	{

		RaycastHit hit;
		Vector3 pBegin = new Vector3(mCharacterRootTrans.position.x, 800, mCharacterRootTrans.position.z);
		Vector3 pEnd = new Vector3(mCharacterRootTrans.position.x, -800, mCharacterRootTrans.position.z);


		Debug.DrawLine(pBegin, pEnd, Color.red);
		if (Physics.Linecast(pBegin, pEnd, out hit, 1 << LayerMask.NameToLayer("Obstacle")))
		{
			if (hit.transform.GetComponent<GameRaceObstacle>().mObstacleId == GameObstacleId.Bridge)
			{

				mColliderPosY = hit.point.y;
				return true;
			}
		}
		return false;
	}

	private float mColliderPosY;
	/// <summary>
	/// Compares world Z only. A tie with the leader counts as first. For example, player 10 against
	/// AIs at 12 and 8 gives rank 2.
	/// </summary>
	private int GetRank()
	{
		var playerProgress = mCharacterRootTrans.position.z;
		var aiprogress1 = mAIPlayers[0].transform. position.z;
		var aiprogress2 = mAIPlayers[1].transform. position.z;
		if (playerProgress>=Mathf.Max(aiprogress1,aiprogress2))
		{
			return 1;
		}
		else if (playerProgress<Mathf.Min(aiprogress1,aiprogress2))
		{
			return 3;
		}
		else
		{
			return 2;
		}
	}
		
	private void UpdateRank()
	{
		mLastRankNum=GetRank ();
	}

	private float mTrackLength;

	#region 魔法操作
	/// <summary>
	/// Advances Z by mRealSpeed*dt; at 6 units/s and 60 fps that is 0.1 per frame. The X and yaw
	/// easing covers dt*10 of the gap each frame, about 1/6 at 60 fps. Off a bridge and not
	/// jumping, the rider drops at 50 units/s to 0. The AI progress markers are always drawn in the
	/// centre lane.
	/// </summary>
	private void SetBooTransform()
	{


		mCharacterRootTrans.localPosition = mCharacterRootTrans.localPosition + new Vector3(0, 0, mRealSpeed*Time.deltaTime);

		float pPosX = mCharacterRootTrans.localPosition.x;
		mCurCharacterRootTransEulY = Mathf.Lerp(mCurCharacterRootTransEulY, 0, Time.deltaTime * 10);
		mCurCharacterTransEulY = Mathf.Lerp(mCurCharacterTransEulY, mCurCharacterRootTransEulY, Time.deltaTime * 10);
		switch (mCurTrackType)
		{
		case TrackType.LeftTrack:
			pPosX = Mathf.Lerp(pPosX, -1*TrackWidth, Time.deltaTime * 10);
			break;
		case TrackType.CenterTrack:
			pPosX = Mathf.Lerp(pPosX, 0, Time.deltaTime * 10);
			break;
		case TrackType.RightTrack:
			pPosX = Mathf.Lerp(pPosX, TrackWidth, Time.deltaTime * 10);
			break;
		default:
			break;
		}
		float pPosY = mCharacterRootTrans.localPosition.y;
		// isOnBridge also writes mColliderPosY, so it must run before the branches below read that
		// value.
		if (isOnBridge())
		{
			if (mIsJump)
			{
				if (curJumpType == JumpType.Up)
				{
					pPosY = mJumpPosY;
				}
				else
				{
					// While falling onto a bridge, the rider snaps to its top once the tween drops
					// below it, and the jump ends early: its fall tween stops, so a new jump's height
					// is its own.
					if (mJumpPosY < mColliderPosY)
					{
						pPosY = mColliderPosY;
						mIsJump =false;
						LeanTween.cancel(mCharacterRootTrans.gameObject);
					}
					else
					{
						pPosY = mJumpPosY;
					}
				}
			}
			else
			{
				// Standing on a bridge keeps the rider exactly on its surface height.
				pPosY = mColliderPosY;
			}
		}
		else
		{
			if (mIsJump)
			{
				pPosY = mJumpPosY;
			}
			else
			{
				if(pPosY>0)
				{
					pPosY -= Time.deltaTime*50;
					pPosY = Mathf.Max (0,pPosY);
				}
			}
		}
		mCharacterRootTrans.localPosition = new Vector3(pPosX, pPosY, mCharacterRootTrans.localPosition.z);
		mCharacterRootTrans.localEulerAngles = new Vector3(0, mCurCharacterTransEulY, 0);

		// Speed changes here take effect on the next frame's forward step.
		setSpeed();

		mUIManager.setProgress(BooProgressType.Me, calculateProgress(mCharacterRootTrans), mCurTrackType);
		for (int i = 0; i < mAIPlayers.Length; i++)
		{
			mUIManager.setProgress(i == 0 ? BooProgressType.LeftType : BooProgressType.RightType,
			                       calculateProgress(mAIPlayers[i].transform),
			                       TrackType.CenterTrack);
		}
	}
	#endregion

	/// <summary>
	/// Keyboard equivalents of the gestures. They skip the guide and bridge checks, so A and D
	/// never bounce back. F forces the finish.
	/// </summary>
	private void InputUpdate()
	{
		
		if (Input.GetKeyDown(KeyCode.A))
		{
			ChangeLine(OperatDir.Left);
		}
		else if (Input.GetKeyDown(KeyCode.D))
		{
			ChangeLine(OperatDir.Right);
		}
		else if (Input.GetKeyDown(KeyCode.W))
		{
			if(!mIsJump)
			{
				StartCoroutine(Jump());
			}
		} else if (Input.GetKeyDown(KeyCode.F)) {
		
			mCurRaceProgress = RaceProgress.End;
			StartCoroutine(showFinishAnim());
		}
	
	}
	#endregion

	#region 控制面板操作
	private void OnButtonClick( GameButtonID pButtonId )
	{
		if (!AllowUITouch) return;
		switch(pButtonId)
		{
		// Closing the difficulty panel starts an Easy race.
		case GameButtonID.Race_ChooseEasy:
		case GameButtonID.Race_ChooseClose:
			gameData.Difficulty = RaceDifficulty.Easy;
			mUIManager.HideChooseUI();
			StartCoroutine(ShowReadyAnim());
			break;
		case GameButtonID.Race_ChooseHard:
			// Hard stays locked until a first-place finish has set CanShowHard.
			if (!recordStateModel.CanShowHard)
			{
				break;
			}
			gameData.Difficulty = RaceDifficulty.Hard;
			mUIManager.HideChooseUI();
			StartCoroutine(ShowReadyAnim());
			break;
		case GameButtonID.Race_Pause:
			if(mCurRaceProgress == RaceProgress.End) break;
			isPauseShow = true;
			mUIManager.ShowPauseUI();
			break;
		case GameButtonID.Race_PauseHome:
			// Time.timeScale is global and outlasts scene loads, so it is reset before leaving.
			ResumeGame();
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
			EnterNextScene(GameSceneID.Map);
			break;
		case GameButtonID.Race_PauseClose:
		case GameButtonID.Race_PauseContinue:
			isPauseShow = false;
			// A one-shot callback brings the ready UI back once the pause UI has hidden.
			mUIManager.OnPropHideCallBackOnce = mUIManager.ShowReadyUI;
			mUIManager.HidePauseUI();
			break;
		case GameButtonID.Race_ResultReplay:
			{
				mUIManager.OnReplayBtnClick(delegate()
				                            {
					                            EnterNextScene(GameSceneID.Race);
				                            });
			}
			break;
		case GameButtonID.Race_ResultClose:
		case GameButtonID.Race_ResultHome:
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
			EnterNextScene(GameSceneID.Map);
			break;
		default:break;
		}
	}
	#endregion
	#region 就道具


	/// <summary>
	/// Zeroes the target speed and locks easing. For the first 0.5 s the factor clamp(falltime,0,1)
	/// stays 1; after that each frame multiplies the speed by a factor falling to 0, so the speed
	/// reaches 0 by 1.5 s. For example, at falltime 0.5 one frame halves it. After 0.5 s more, Run
	/// returns and easing resumes. When mUIManager.canAerate is false, the boost effects are hidden
	/// during the slow-down and restored afterwards.
	/// </summary>
	IEnumerator SlowDown()
	{
		mIsLimitSpeed = true;

		mCurSpeed = 0;
		if (!mUIManager.canAerate)
		{
			mCarEffect.hideEffects();
		}

		float length = 2;
		float falltime = 1.5f;
		length -= falltime;
		while (falltime >= 0)
		{
			falltime -= Time.deltaTime;
			mRealSpeed = (Mathf.Max(0, (Mathf.Clamp(falltime, 0, 1))) * mRealSpeed);
			yield return new WaitForEndOfFrame();

		}

		yield return new WaitForSeconds(length);
		mCurBooAnimType = BooAnimType.Run;
		if(!soundManager.IsLayerMuted(SoundLayer.Main))
		{CarRolling.Play();}
		mIsLimitSpeed = false;


		if (!mUIManager.canAerate)
		{
			mCarEffect.showEffects();
			StartCoroutine(cameraEffect ());
		}
	}

	/// <summary>
	/// Eases the camera out over 0.5 s to 1 back, 0.2 down and 4 degrees of tilt, holds until 1.5
	/// s, then eases back over 1 s.
	/// </summary>
	IEnumerator cameraEffect ()
	{
		LeanTween.value (gameObject, changeCameraDistanceBooZ, 0, 1, 0.5f);
		LeanTween.value (gameObject, changeCameraDistanceBooY, 0, 0.2f, 0.5f);
		LeanTween.value (gameObject, changeCameraDistanceBooAngleX, 0, 4, 0.5f);
		yield return new WaitForSeconds (1.5f);

		LeanTween.value (gameObject, changeCameraDistanceBooZ, 1, 0 , 1);
		LeanTween.value (gameObject, changeCameraDistanceBooY, 0.2f , 0, 1);
		LeanTween.value (gameObject, changeCameraDistanceBooAngleX, 4 , 0, 1);
	}


	/// <summary>
	/// Easing in two stages: mCurSpeed closes dt*4 of its gap to the cap, and mRealSpeed closes the
	/// same share of its gap to mCurSpeed. That is about 6.7% per frame at 60 fps, starting from 2
	/// toward 6.
	/// </summary>
	private void setSpeed()
	{
		if (!mIsLimitSpeed) {
		mCurSpeed = Mathf.Lerp (mCurSpeed, mMaxSpeed, Time.deltaTime * 4f);
		mRealSpeed = Mathf.Lerp (mRealSpeed, mCurSpeed, Time.deltaTime * 4);
		}
	}

	#endregion
	#region 换线
	/// <summary>
	/// Casts vertical segments spanning ±100 around the rider's Y, at its own X and at
	/// X±TrackWidth. Whether each first Obstacle-layer hit is a Bridge picks the result. For Up the
	/// second probe repeats the first.
	/// </summary>
	private ChangeLinType getChangeLineType (OperatDir pDir)
	{
		RaycastHit hit;
		GameObstacleId beginType = GameObstacleId.None;
		Vector3 pBegin = new Vector3(mCharacterRootTrans.position.x, mCharacterRootTrans.position.y-100, mCharacterRootTrans.position.z);
		Vector3 pEnd = new Vector3(mCharacterRootTrans.position.x, mCharacterRootTrans.position.y+100, mCharacterRootTrans.position.z);
		if (Physics.Linecast(pBegin, pEnd, out hit, 1 << LayerMask.NameToLayer("Obstacle")))
		{
			beginType = hit.transform.gameObject.GetComponent<GameRaceObstacle>().mObstacleId;
		}


		if (pDir ==OperatDir.Left)
		{
			pBegin = new Vector3(mCharacterRootTrans.position.x - TrackWidth, mCharacterRootTrans.position.y-100, mCharacterRootTrans.position.z);
			pEnd = new Vector3(mCharacterRootTrans.position.x - TrackWidth, mCharacterRootTrans.position.y+100, mCharacterRootTrans.position.z);
		}
		else if (pDir ==OperatDir.Right)
		{
			pBegin = new Vector3(mCharacterRootTrans.position.x + TrackWidth, mCharacterRootTrans.position.y-100, mCharacterRootTrans.position.z);
			pEnd = new Vector3(mCharacterRootTrans.position.x + TrackWidth, mCharacterRootTrans.position.y+100, mCharacterRootTrans.position.z);
		}

		if (Physics.Linecast(pBegin, pEnd, out hit, 1 << LayerMask.NameToLayer("Obstacle")))
		{

			if(hit.transform.gameObject.GetComponent<GameRaceObstacle>().mObstacleId == GameObstacleId.Bridge)
			{
				if(beginType ==GameObstacleId.Bridge)
				{
					return ChangeLinType.BridgeToBridge;
				}
				else
				{
					return ChangeLinType.GroundToBridge;
				}
			}
			else
			{
				return ChangeLinType.GroundToGround;
			}
		}
		else
		{
			if(beginType ==GameObstacleId.Bridge)
			{
				return ChangeLinType.BridgeToGround;
			}
			else
			{
				return ChangeLinType.GroundToGround;
			}
		}
	}

	/// <summary>
	/// Moves one lane at a time and starts a ±60 degree turn. A move off the outer edge, or Up,
	/// does nothing.
	/// </summary>
	private void ChangeLine(OperatDir pDire)
	{

		switch(mCurTrackType)
		{
		case TrackType.LeftTrack:

			if (pDire == OperatDir.Right)
			{
				mCurCharacterRootTransEulY = mChangeLineRot;
				mCurTrackType = TrackType.CenterTrack;
			}
			break;
		case TrackType.CenterTrack:
			if (pDire == OperatDir.Left)
			{
				mCurCharacterRootTransEulY = -mChangeLineRot;
				mCurTrackType = TrackType.LeftTrack;
			}
			else if (pDire == OperatDir.Right)
			{
				mCurCharacterRootTransEulY = mChangeLineRot;
				mCurTrackType = TrackType.RightTrack;
			}
			break;
		case TrackType.RightTrack:
			if (pDire == OperatDir.Left)
			{
				mCurCharacterRootTransEulY = -mChangeLineRot;
				mCurTrackType = TrackType.CenterTrack;
			}
			break;
		default:break;
		}
	}
	#endregion

	public void SubscribeToBackButtonEvent()
	{
		backButtonService.AddListener(this);
	}

	public void UnSubscribeFromBackButtonEvent()
	{
		backButtonService.RemoveListener(this);
	}

	/// <summary>
	/// Choose starts an Easy race, and Race toggles the pause UI. Any other state, including Ready
	/// and End, loads the Map. It always returns true, so every press is handled here.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		if (AllowUITouch && mCurRaceProgress == RaceProgress.Choose)
		{
			gameData.Difficulty = RaceDifficulty.Easy;
			mUIManager.HideChooseUI();
			StartCoroutine(ShowReadyAnim());
			return true;
		}
		if (AllowUITouch && mCurRaceProgress == RaceProgress.Race)
		{
			if (!isPauseShow)
			{
				isPauseShow = true;
				mUIManager.ShowPauseUI();
				return true;
			}
			isPauseShow = false;
			mUIManager.OnPropHideCallBackOnce = mUIManager.ShowReadyUI;
			mUIManager.HidePauseUI();
			return true;
		}
		gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
		loadLevelSignal.Dispatch(GameSceneID.Map);
		return true;
	}
}
