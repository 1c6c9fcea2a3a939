/*
 * Shared state for the park scene, reached through one lazily created instance: animator state
 * names, flags and counters, and StrangeIoC signals. StateMachineBehaviours and controls read and
 * write the flags and counters and dispatch the signals, so the jump, ice cream, balloon and swing
 * flows pass through this object between animation events and scene code. The name constants must
 * match states in the Animator controllers, because behaviours compare them with IsName and send
 * them through parkPlayAnimation. The two static helpers turn a world position into canvas units
 * for guide placement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using strange.extensions.signal.impl;

/// <summary>
/// Not a MonoBehaviour, so its fields live apart from any scene object and keep their values for as
/// long as the single instance is held in _this.
/// </summary>
public class ParkData {

	/// <summary>
	/// Created on first read and reused after that, so every caller sees the same flags and
	/// signals.
	/// </summary>
	public static ParkData Instance{
		get{
			if (_this == null) {
				_this = new ParkData ();
			}
			return ParkData._this;
		}
	}
	/// <summary>
	/// Plain static strings, read by behaviours for IsName checks and animation requests; some
	/// switches repeat the literals instead of using these fields, so a rename must change both.
	/// </summary>
	public static string COMMON_HAPPY = "common_happy";
	public static string COMMON_CRY = "common_cry";
	public static string COMMON_TAP_HEAD = "common_tap_head";
	public static string COMMON_TAP_FALL_DOWN = "common_tap_fall_down02";
	public static string COMMON_TAP_HEAD_1= "common_tap_head_1";
	public static string COMMON_TAP_FALL_DOWN_1 = "common_tap_fall_down02_1";

	public static string COMMON_STANDBY = "common_standby";

	public static string PARK_CAROUSEL_1 = "park_carousel01";//装入动画
	public static string PARK_CAROUSEL_2 = "park_carousel02";//宝宝愿望动画（旋转）
	public static string PARK_CAROUSEL_2_1 = "park_carousel02_1";//宝宝愿望动画（无旋转）
	public static string PARK_CAROUSEL_3 = "park_carousel03";
	public static string PARK_CAROUSEL_5 = "park_carousel05";
	public static string PARK_CAROUSEL_7 = "park_carousel07";//宝宝升天动画
	public static string PARK_CAROUSEL_8_1 = "park_carousel08_01";
	public static string PARK_CAROUSEL_4_1 = "park_carousel04_01";
	public static string PARK_CAROUSEL_8_3 = "park_carousel08_03";
	public static string PARK_CAROUSEL_4_3 = "park_carousel04_03";

	public static string PARK_CAROUSEL_SET = "carousel01";//旋转木马宝宝装入（平移）
	public static string PARK_CAROUSEL_RISING = "carousel07";

	public static string  PARK_SWING_2 = "park_swing_02";//宝宝荡秋千动画（坐上）
	public static string PARK_SWING_3 = "park_swing_03";//宝宝荡秋千动画
	public static string PARK_WANT_SWING = "park_want_swing";//宝宝荡秋千动画
	public static string PARK_BABY_SWING_AWAY_1 = "park_swing_away_01";//离开秋千宝宝踢动画（从上离开）
	/// <summary>
	/// Started when the swing-away swing state enters; when it ends, the end controller lets tools
	/// be dragged again.
	/// </summary>
	public static string PARK_BABY_SWING_AWAY_2 = "park_swing_away_02";//离开秋千宝宝踢动画（从上飞下来）
	public static string PARK_BABY_SWING_IDLE = "park_want_swing_02";
	public static string PARK_BABY_SWING_IDLE_2_1 = "park_want_swing_02_1";

	public static string PARK_SWING_SET = "park_swing_02_Swing";//秋千宝宝坐上动画
	public static string PARK_SWING_RISING = "park_swing_03_Swing";
	public static string PARK_SWING_AWAY = "park_swing_away_swing";
	public static string PARK_WANT_SWING_SWING = "park_want_swing_Swing";
	public static string PARK_ICE_BABY_CATCH_01 = "park_catch_ice_cream01";//接冰激凌动画1
	public static string PARK_ICE_BABY_CATCH_02 = "park_catch_ice_cream02";
	public static string PARK_ICE_BABY_CATCH_03 = "park_catch_ice_cream03";
	public static string PARK_ICE_BABY_CATCH_04 = "park_catch_ice_cream04";
	public static string PARK_ICE_BABY_CATCH_05 = "park_catch_ice_cream05";
	public static string PARK_ICE_BABY_FALL_DOWN = "park_fall_down";//宝宝高兴地往后翻动画

	public static string PARK_ICE_01_CATCH_01 = "icecream01_catch01";//fade in后手的动画1
	public static string PARK_ICE_01_CATCH_02 = "icecream01_catch02";//fade in后手的动画2
	public static string PARK_ICE_01_CATCH_03 = "icecream01_catch03";//fade in后手的动画3
	public static string PARK_ICE_01_CATCH_04 = "icecream01_catch04";//fade in后手的动画4
	public static string PARK_ICE_01_CATCH_05 = "icecream01_catch05";//fade in动画5
	public static string PARK_ICE_02_CATCH_03 = "icecream02_catch03";//fade in后手的动画3
	public static string PARK_ICE_02_CATCH_04 = "icecream02_catch04";//fade in后手的动画4
	public static string PARK_ICE_02_CATCH_05 = "icecream02_catch05";//fade in动画5
	public static string PARK_ICE_03_CATCH_04 = "icecream03_catch04";//fade in后手的动画4
	public static string PARK_ICE_03_CATCH_05 = "icecream03_catch05";//fade in动画5
	public static string PARK_ICE_04_CATCH_05 = "icecream04_catch05";//fade in动画5

	public static string PARK_ICE_01_FALL_DOWN = "icecream01_fall_down";//冰激凌1宝宝高兴地往后翻动画
	public static string PARK_ICE_02_FALL_DOWN = "icecream02_fall_down";//冰激凌2宝宝高兴地往后翻动画
	public static string PARK_ICE_03_FALL_DOWN = "icecream03_fall_down";//冰激凌3宝宝高兴地往后翻动画
	public static string PARK_ICE_04_FALL_DOWN = "icecream04_fall_down";//冰激凌4宝宝高兴地往后翻动画
	public static string PARK_ICE_05_FALL_DOWN = "icecream05_fall_down";//冰激凌5宝宝高兴地往后翻动画

	/// <summary>
	/// When this state ends, the guide is placed above the truck, truck clicks are allowed and the
	/// ice cream want emoji shows.
	/// </summary>
	public static string PARK_ICE_TRUCK_CHUXIAN = "icecream_truck_chuxian";//雪糕车出现
	public static string PARK_ICE_TRUCK_DIANJI = "icecream_truck_dianji";//雪糕车点击
	/// <summary>
	/// Requested when park_fall_down ends; after one full play the update controller disables its
	/// Animator and dispatches parkIceBeginDisappear.
	/// </summary>
	public static string PARK_ICE_TRUCK_XIAOSHI = "icecream_truck_xiaoshi";//雪糕车消失

	public static string PARK_BALLOON_A01 = "park_balloonA01";//宝宝抓气球颜色1无气球动画
	public static string PARK_BALLOON_A02 = "park_balloonA02";
	public static string PARK_BALLOON_A03 = "park_balloonA03";

	public static string PARK_BALLOON_B01 = "park_balloonB01";//宝宝抓气球颜色2无气球动画
	public static string PARK_BALLOON_B02 = "park_balloonB02";
	public static string PARK_BALLOON_B03 = "park_balloonB03";

	public static string PARK_BALLOON_C01 = "park_balloonC01";//宝宝抓气球颜色3无气球动画
	public static string PARK_BALLOON_C02 = "park_balloonC02";
	public static string PARK_BALLOON_C03 = "park_balloonC03";

	public static string PARK_BALLOON_D01 = "park_balloonD01";//宝宝抓气球颜色4无气球动画
	public static string PARK_BALLOON_D02 = "park_balloonD02";
	public static string PARK_BALLOON_D03 = "park_balloonD03";

	public static string PARK_BALLOON_E01 = "park_balloonE01";//宝宝抓气球颜色5无气球动画
	public static string PARK_BALLOON_E02 = "park_balloonE02";
	public static string PARK_BALLOON_STANDBY = "balloon_standby";//待机

	public static string PARK_FILL_BALLOON = "fill_balloon";//充气球

	public static string PARK_BALLOON_IN = "balloon_in";//气球装入
	public static string PARK_BALLOON_OUT = "balloon_out";//气球爆炸
//泡泡机气球
	public static string PARK_BALLOON_A = "balloonA01";//抓到气球颜色1
	public static string PARK_BALLOON_B = "balloonB01";
	public static string PARK_BALLOON_C = "balloonC01";
	public static string PARK_BALLOON_D = "balloonD01";
	public static string PARK_BALLOON_E = "balloonE01";

	public static string PARK_BALLOON_FLY_UP = "balloon_fly_up";//气球上升飘向天空
	public static string PARK_BALLOON_FLY_DOWN = "balloon_fly_down";//气球上升飘向天空轻微震颤动画

	public static string PARK_BALLOON_BABY_FLY_UP = "park_fly_up";//宝宝抓到气球上飘动画

	public static string PARK_JUMP_BABY_READY = "park_jump_ready";//宝宝跳床------------------//
	/// <summary>
	/// Started once three pump presses finish; after two full loops the player jump behaviour
	/// either sends baby and bouncer flying or returns the baby to wanting a fill.
	/// </summary>
	public static string PARK_JUMP_BABY_JUMP = "park_jump";
	public static string PARK_JUMP_BABY_WANT_FILL = "park_want_fill_bouncer";
	public static string PARK_JUMP_BABY_FLY = "park_jump_fly";
	public static string PARK_BOUNCER_PA = "jump_bouncer_pa";
	public static string PARK_BOUNCER_JUMP = "jump_bouncer_jump";
	public static string PARK_BOUNCER_WANT = "jump_bouncer_want";
	public static string PARK_BOUNCER_FLY = "jump_bouncer_fly";
	/// <summary>
	/// At the end of this state the guide points just left of and above the pump.
	/// </summary>
	public static string PARK_JUMP_PUMP_ENTER = "jump_pump_enter";//打气筒动画
	public static string PARK_JUMP_PUMP_PRESS = "jump_pump_press";
	public static string PARK_JUMP_PUMP_EXIT = "jump_pump_exit";

	/// <summary>
	/// Backing field for Instance; null until the first read.
	/// </summary>
	private static ParkData _this;
	//进入公园后是否是第一次
	public bool firstEnterPark;

	//气球在高达上面是否允许拖动
	public bool ballboonCanGetup;

	//跳床碎片是否大到可以拖动的状态
	public bool jumpPiecesCanGetup;

	//打气筒是否替代了冰棍
	public bool hasGiveFill;

	//跳床碎片是否开启拖动提示
	public bool jumpPiecesGuide;

	//气球碎片是否开启拖动提示
	public bool ballboonPiecesGuide;

	//是否给冰棍
	public bool hasGiveBall;

	//是否清洁脸蛋
	public bool hasClearFace = false;

	//当前携带的是谁
	public ParkToolType currentTool;

	//手机里面存储地气球颜色
	public Dictionary<int,Color> balloonColors = new Dictionary<int, Color> ();

	//当前携带的气球颜色
	public Color currentBalloonColor;

	//当前宝宝想要什么
	public ParkRoomWantSomething currentWant;

	//获得了多少冰棍
	public int getIceCount = 1;

	//获得了多少气球
	public int getBalloonCount;


	//摧毁冰棍只摧毁后两个，脸上第一个冰棍消失了
	public bool  ice1OnFaceDisappear = false;
	public bool ice2OnFaceDisappear = false;
	public bool ice3OnFaceDisappear = false;
	//冰糕车点击表现--》出现冰激凌--》消失
	public bool iceTruckCanClick = false;
	
	//是否第一次给气球
	public bool firstBallEnter = false;
	//是否进入清洁模式
	public bool inClearFace = false;
	//跳床上面是否显示了打气筒
	public bool hasShowJumpFill;

	//宝宝大的过程中是否让宝宝来气球
	public bool jumpInWant;

	//宝宝想要充气了：充气了几个气球：充气了几次：
	public int  jumpFillOnceTimes;
	/// <summary>
	/// Raised only by the jump behaviour's want branch, before its hint check. Trace: the first
	/// round makes it 1 and shows the hand; at 2 and 3 the guide points at the pump while
	/// hasShowJumpFill is false; with the value at 3, the next completed jump ends the game.
	/// </summary>
	public int  jumpTotalFillTimes;

	//宝宝是否在按打气筒
	public bool jumpPumpInPress;

	//宝宝心情
	public float changeMoodValue;

	//秋千说话的次数
	public int swingNoticeTimes;
	//旋转木马说话的次数
	public int carouselNoticeTimes;
	//宝宝是否跳转旋转木马
	public bool carouselCanYun;


	/// <summary>
	/// Projects through Camera.main, so it fits objects seen by the main camera.
	/// </summary>
	public static Vector2 WorldToScenePoint(Vector3 worldPosition){

		// Requires a Camera_UI/Canvas_UI object with a CanvasScaler in the scene on each call; if
		// the object is missing, this line throws.
		CanvasScaler canvasScaler = GameObject.Find ("Camera_UI/Canvas_UI").gameObject.GetComponent<CanvasScaler> ();
		// Linear blend of the width and height ratios by matchWidthOrHeight. Example: reference
		// 1280x720, screen 1920x1080 and match 0.5 give 1.5*0.5 + 1.5*0.5 = 1.5.
		float scaleRatio = ((Screen.width / canvasScaler.referenceResolution.x) * (1-canvasScaler.matchWidthOrHeight)) + ((Screen.height / canvasScaler.referenceResolution.y) * canvasScaler.matchWidthOrHeight);
		Vector2 ve = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPosition);
		// Screen pixels divided by the ratio give canvas units: in the example a screen point
		// (960, 540) becomes (640, 360), the space that parkShowGuide points use.
		return new Vector2(ve.x / scaleRatio,  ve.y / scaleRatio);

	}

	/// <summary>
	/// Same conversion, but projected through the camera passed in, used for objects drawn by the
	/// UI camera such as the balloon icon.
	/// </summary>
	public static Vector2 WorldToScenePointForUI(Camera uiCamera,Vector3 worldPosition){
		
		CanvasScaler canvasScaler = GameObject.Find ("Camera_UI/Canvas_UI").gameObject.GetComponent<CanvasScaler> ();
		float scaleRatio = ((Screen.width / canvasScaler.referenceResolution.x) * (1-canvasScaler.matchWidthOrHeight)) + ((Screen.height / canvasScaler.referenceResolution.y) * canvasScaler.matchWidthOrHeight);
		Vector2 ve = RectTransformUtility.WorldToScreenPoint(uiCamera, worldPosition);
		return new Vector2(ve.x / scaleRatio, ve.y / scaleRatio);
		
	}


	//使用道具
	public Signal<ParkToolType> parkUseTool = new Signal<ParkToolType>();

	//播放宝宝动画
	public Signal<ParkAnimationAvatar,string> parkPlayAnimation = new Signal<ParkAnimationAvatar,string> ();

	//使用道具，条件达成，可以进行使用工具

	public Signal<ParkToolType> parkGameReady = new Signal<ParkToolType>();

	//道具的拖拽是否生效
	public Signal<bool> parkToolsEnableDrag = new Signal<bool>();

	//通知那边说已经放下宝宝了

	public Signal parkSwingBabyBack = new Signal();


	//生成冰激凌的时候通知宝宝鼓掌

	public Signal parkAddIce = new Signal();

	//通知冰激凌开始消失
	public Signal parkIceBeginDisappear = new Signal();

	//显示手
	public Signal<bool> parkShowIcecreamHand = new Signal<bool>();
	/// <summary>
	/// True shows the balloon hint hand and false hides it: it is hidden when a balloon drag starts
	/// and shown again when a drag ends without a balloon given.
	/// </summary>
	public Signal<bool> parkShowBalloonHand = new Signal<bool>();
	/// <summary>
	/// Shown with true on the first want-fill round of the jump game.
	/// </summary>
	public Signal<bool> parkShowJumpHand = new Signal<bool>();

	//产生气球
	public Signal parkCreateBall = new Signal();

	//气球可以拖拽
	public Signal parkBallCanDrag = new Signal();

	//宝宝拿到气球
	public Signal parkBabyGetBalloon = new Signal();

	//宝宝和气球开始飘起来
	public Signal parkBabyAndBalloonStartFly = new Signal();

	//宝宝和气球飘走再也看不见 游戏结束
	public Signal parkBabyBalloonGameOver = new Signal();

	//宝宝的跳床可以在宝宝第三次按完打气筒以后变大
	public Signal parkJumpBedBigger = new Signal();

	//宝宝飞到天上游戏结束
	public Signal parkJumpGameOver = new Signal();

	//设置玩家的阴影在水面以上或者水面下
	public Signal<bool> playerShadowToggle = new Signal<bool>();

	//系统发送信书告诉场景里面的元素可以显示或者隐藏指示的emoji
	public Signal<ParkToolType,bool> toggleParkWant = new Signal<ParkToolType,bool>();
	//心情流失
	public Signal parkRequestMoodValue = new Signal ();
	//心情流失，回应
	public Signal<float> parkResponseMoodValue = new Signal<float> ();

	//反应给场景，pieces可以拖动了
	public Signal parkCanDragJumpPieces = new Signal();

	//pieces已经得到了拖动位置，开始拖动动画
	public Signal parkDragJumpPieces = new Signal();

	//棒棒糖点火完毕
	public Signal parkLollipopEnd = new Signal();

	//pieces可以拖动了
	public Signal parkCanDragBallboonPieces = new Signal();

	//告诉气球碎片开始拖动动画
	public Signal parkDragBallboonPieces = new Signal();

	//显示方向键的提示
	public Signal<bool,int> parkShowDirNotice = new Signal<bool,int>();

	//告诉场景getshi可以显示可以隐藏。0，隐藏,;1，隐藏，显示背景遮罩和高光，2，显示，1-2是三种情况一种，0是关闭场景中的手动画
	public Signal<bool,Vector2[],bool,bool> parkShowGuide = new Signal<bool,Vector2[],bool,bool>();

	//显示击打脑袋感应区域
	public Signal<bool> showParkHitHeadArea = new Signal<bool> ();

	//隐藏手的混合动画
	public Signal hideGuideHandImage = new Signal();

	//进入公园，让宝宝说话
	public Signal<string> parkPlaySound = new Signal<string>();

	//设置秋千上人的阴影
	public Signal<bool> parkSwingToggleShadow = new Signal<bool>();

}
