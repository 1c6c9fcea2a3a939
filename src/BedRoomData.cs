/*
 * Lazily created singleton that holds the bedroom scene's shared signals, Animator state-name
 * strings and session state. Controllers, tools and buttons reach it through Instance and dispatch
 * and listen on the same Signal objects, so each subscriber adds and removes its own listeners.
 * The string constants name Animator states and clips that other code compares with IsName or
 * passes to bedRoomPlayAnimation. Two helpers pick random outcomes: a radio index that differs
 * from the previous one, and a like, unlike or throw reaction.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;

public class BedRoomData {
	#region action
	/// <summary>
	/// Each signal is created with the instance, so every listener and dispatcher shares the same
	/// object for the life of the singleton.
	/// </summary>
	public Signal<BedRoomToolType, int> bedRoomToolSelectOk = new Signal<BedRoomToolType, int>();
	public Signal<BedRoomToolType> bedRoomShowTool = new Signal<BedRoomToolType>();
	public Signal<BedRoomToolType, int> bedRoomSelectToolIndex = new Signal<BedRoomToolType, int>();
	public Signal<BedRoomToolType, bool, int> bedRoomUseTool = new Signal<BedRoomToolType, bool, int>();
	public Signal<bool> bedRoomToolsEnableDrag = new Signal<bool>();
	public Signal<BedRoomAnimationAvatar, String> bedRoomPlayAnimation = new Signal<BedRoomAnimationAvatar, string>();

	public Signal bedRoomUseToolFinish = new Signal();
	public Signal bedRoomBeginPopBook = new Signal();
	public Signal<bool> bedRoomReadBookState = new Signal<bool>();
	public Signal<bool> bedRoomBookRecordSoundStatus = new Signal<bool>();

	public Signal bedRoomReadBookEnd = new Signal();
	public Signal<BedRoomAnimationAvatar> bedRoomToolsAnimationEnd = new Signal<BedRoomAnimationAvatar>();
	public Signal<int> bedRoomShowWantPop = new Signal<int>();
	public Signal bedRoomReadyListenToTheRadio = new Signal();
	public Signal<bool> bedRoomToggleRightPanel = new Signal<bool>();
	public Signal<BedRoomToolType> bedRoomThrow = new Signal<BedRoomToolType>();

	public Signal bedroomRequestMoodValue = new Signal();
	public Signal<float> bedroomResponseMoodValue = new Signal<float>();
	public Signal bedroomLollipopEnd = new Signal();
	public Signal<BedRoomToolType, int> unLikeToolChangeColor = new Signal<BedRoomToolType, int>();

	public Signal showWantMilk = new Signal();
	public Signal<bool> showBedRoomHitHeadArea = new Signal<bool>();
	public Signal showBedroomBreakScreen = new Signal();
	public Signal showBedroomClearScreen = new Signal();
	public Signal<string, TabTale.SoundLayer> bedroomPlaySound = new Signal< string, TabTale.SoundLayer >();
	public Signal<TabTale.SoundLayer> bedroomStopSoundLayer = new Signal<TabTale.SoundLayer>();

	public Signal<bool, Vector2[], bool, bool> bedroomShowGuide = new Signal<bool, Vector2[], bool, bool>();
	public Signal hideGuideHandImage = new Signal();
	public Signal<BedRoomToolType, bool> toggleBedroomWant = new Signal<BedRoomToolType, bool>();

	#endregion

	public static float readBookTotalTime = 10f;

	/// <summary>
	/// Range with integer arguments excludes the upper bound, so v is 1 to 5. A repeat of the
	/// stored index redraws by recursion: with 3 stored, a draw of 3 redraws, and a draw of 5
	/// stores and returns 5. On the first call radioPlayIndex is 0, so any draw is accepted.
	/// </summary>
	public static int getRandomRadioPlayIndex() {
		int v = UnityEngine.Random.Range(1, 6);
		if (v == Instance.radioPlayIndex) {
			return getRandomRadioPlayIndex();
		}
		Instance.radioPlayIndex = v;
		return v;
	}

	public static string BED_SUCK_PACIFIER = "bedroom_suck_pacifier";

	public static string BED_PLAYTEDDYBEAR = "bedroom_play_teddy";
	public static string BED_SLEEP_0 = "bedroom_sleep_0";
	public static string BED_SLEEP_1 = "bedroom_sleep_1";
	public static string BED_SLEEP_2 = "bedroom_sleep_2";
	public static string BED_SLEEP_NIPPLE = "bedroom_nipple_sleep_nipple";
	public static string BED_SLEEP_BEAR = "bedroom_sleep_bear";
	public static string BED_FEED_MILK = "kitchen_drink_milk";
	public static string BED_LAYDOWN = "bedroom_lay_down";
	public static string BED_LAYDOWN_0 = "bedroom_lay_down_0";
	public static string COMMON_REFUSED_THINGS = "common_refused_things";
	public static string COMMON_REFUSED_RADIO = "common_refused_radio";
	/// <summary>
	/// These are the same state names the start controller and the once-end controller test for.
	/// </summary>
	public static string BED_RADIORISING = "bedroom_listen_radio_04";
	public static string BED_RADIOSET = "bedroom_listen_radio_05";
	public static string BED_READBOOK = "bedroom_look_book";
	public static string BED_LISTENTOBOOK = "bedroom_listen_book_start";
	public static string BED_LISTENTOBOOK_LOOP = "bedroom_listen_book_loop";
	public static string BED_LISTENTOBOOK_End = "bedroom_listen_book_end";
	public static string BED_PILLOW_GET_UP = "bedroom_get_up_Pillow";
	
	/// <summary>
	/// Clip names for the radio object, passed with BedRoomAnimationAvatar.Radio to
	/// bedRoomPlayAnimation.
	/// </summary>
	public static string BED_RADIO_SET = "bedroom_listen_radio_04_radio";
	public static string BED_RADIO_RISING = "bedroom_listen_radio_05_radio";
	public static string BED_RADIO_PLAY_LOOP = "bedroom_listen_radio_06_radio";

	public static string BED_BOOK_LISTEN = "listen_book_start";
	public static string BED_BOOK_LISTEN_END = "listen_book_end";

	public static string BED_BABY_THROW_RADIO = "bedroom_throw_radio";
	public static string BED_BABY_THROW_Bear = "bedroom_throw_teddy";
	public static string BED_BABY_THROW_MILK = "kitchen_throw_milk";
	public static string BED_BABY_THROW_BOOK = "bedroom_throw_book";
	public static string BED_BABY_THROW_PACIFIER = "bedroom_throw_pacifier";

	public static string BED_THROW_BEAR = "bedroom_throw_teddy_teddy";
	public static string BED_THROW_RADIO = "bedroom_throw_radio_radio";
	public static string BED_THROW_MILK = "milk_throw_milk";
	public static string BED_THROW_BOOK = "book_throw_book";
	public static string BED_THROW_PACIFIER = "pacifier_throw_pacifier";

	public static string COMMON_SCREAM = "common_scream";

	public static string COMMON_SPEAK = "common_speak";

	public static string COMMON_STANDBY = "common_standby";
	public static string COMMON_STANDBY_2 = "common_standby_2";
	public static string COMMON_EAT_LOLLIPOP = "common_eat_lollipop";

	public static string MILK = "milk";
	public static string PACIFIER = "pacifier";
	/// <summary>
	/// Same string as BED_PLAYTEDDYBEAR.
	/// </summary>
	public static string BEAR = "bedroom_play_teddy";
	public static string BOOK = "look_book";

	/// <summary>
	/// Created on first access and kept for the rest of the run; nothing here resets the field.
	/// </summary>
	public static BedRoomData Instance {
		get {
			if (_this == null) {
				_this = new BedRoomData();
			}

			return _this;
		}
	}

	private static BedRoomData _this;

	/// <summary>
	/// Read by the start controller to choose the pillow get-up clip.
	/// </summary>
	public BedRoomToolType currentUseToolType;
	public BedRoomWantSomething currentWant;

	public BedRoomBabyIsLike listenToTheRadioResult;

	public bool inListenToTheRadio;
	public bool inClearScreen;
	public bool hasKnowSingPrompt;
	public bool androidHasKnowSingPrompt;
	public bool showKnowSingPrompt;

	public bool inPlayRadioMusic;
	/// <summary>
	/// Set when the book-end state is entered.
	/// </summary>
	public bool inBookPlayBgMusic;

	public int radioPlayIndex;

	public float recordClipPlayTime;
	public float moodAddValue;

	/// <summary>
	/// Range with float arguments includes both ends. Below 0.3 gives Throw, 0.3 up to 0.6 gives
	/// Unlike, and the rest gives Like, about 30, 30 and 40 percent; for example v = 0.45 returns
	/// Unlike.
	/// </summary>
	public BedRoomBabyIsLike getIsLike() {
		float v = UnityEngine.Random.Range(0f, 1f);
		if (v < 0.3f) {
			return BedRoomBabyIsLike.Throw;
		} else if (v >= 0.3f && v < 0.6f) {
			return BedRoomBabyIsLike.Unlike;
		} else {
			return BedRoomBabyIsLike.Like;
		}
	}
}
