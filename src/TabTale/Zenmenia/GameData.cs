/*
 * Holds shared game state and fixed lookup tables for a Unity game that talks through StrangeIoC
 * signals. The tables cover scene names, store product identifiers and prices, animation audio
 * ids, character default outfits, face weights and skin data, dress-up UI categories, painting
 * palettes and photo studio images. The constructor creates its signals and then fills the tables
 * through a chain of Init methods. Most public methods afterwards are dictionary or array lookups:
 * some fall back to an empty value and some also log an error when a key is missing. Mutable state
 * such as the current role, dress records, mood values and prices lives in the instance, while
 * makeup records sit in a static dictionary. Race first-visit flags come from PlayerPrefs and from
 * an injected record model, which is only usable after injection.
 */
namespace TabTale.Zenmenia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using strange.extensions.signal.impl;
    using UnityEngine;
    using UnityEngine.Purchasing;

    /// <summary>
    /// Shared state object. Signal fields and most lists are created in the constructor, but
    /// curFeedDragModelItem, curFeedAddFoodParent, lollipopPathPoints, lollipopModel,
    /// lastSceneUICategoryData and selectPlastSprite start null and stay null until other code
    /// assigns them.
    /// </summary>
    public class GameData
    {
        private EnteySceneClickType mClickEnteySceneType;
        /// <summary>
        /// Maps an animation name to an audio id string. InitAudioData fills it once and nothing
        /// here changes it later, so both GetCharacterAnimAudio methods read a fixed table.
        /// </summary>
        private Dictionary<string, string> dicCharacterAnimAudio;
        public bool delayEndScene { get; set; }
        /// <summary>
        /// Store identifier for each product, filled in InitProductsData and handed out whole by
        /// GetGameProductIdsDic.
        /// </summary>
        private Dictionary<GameProductId, string> dicGameProductIds;
        public bool AppIsNewInstalled { get; set; }
        /// <summary>
        /// Which product a scene's mini store maps to; scenes without an entry fall back to NoAds
        /// in SceneMiniStoreMappingProduct.
        /// </summary>
        private Dictionary<GameSceneID, GameProductId> sceneIdMappingProductId;
        /// <summary>
        /// Starts empty and is only filled by AddProductPrice, so GetProductPrice returns
        /// string.Empty until a price has been added.
        /// </summary>
        private Dictionary<GameProductId, string> dicGameProductPrices;
        /// <summary>
        /// Ten dress codes built by InitDressCodesData; RandomProperties picks one of them by
        /// index.
        /// </summary>
        private DressCode[] mDressCodes;
        /// <summary>
        /// mCurMasterProperty and mCurDeputyProperty are always written together by
        /// RandomProperties, from the same DressCode entry.
        /// </summary>
        private string mCurMasterProperty;
        private string mCurDeputyProperty;
        /// <summary>
        /// Scene id to the scene name string, filled in InitSceneData and read by GetSceneName.
        /// </summary>
        private Dictionary<GameSceneID, string> targetSceneName;
        public Signal<TeachStep> processTeachStepSignal;
        public Signal refreshUISelectSignal;
        public Signal<string> clickItemByNameSignal;
        public Signal<GameSceneID> switchSceneByIdSignal;
        public Signal<GameSceneID> endSceneSignal;
        public Signal<int, Vector3> dragUISignal;
        public Signal<Vector2> pinchUISignal;
        public Signal<string> playAnimSignal;
        public Signal<string> playRefuseAni;
        public Signal changedClothSignal;
        public Signal<int> number;
        public Signal hideThinkBubbleSignal;
        private ArrayList EnterTShowArr;
        public Signal<bool> muteGameMusicSignal;
        public Signal<bool> pauseGameSignal;
        public Signal playGameMusicSignal;
        public Signal MoodBadSignal;
        public Signal MoodGoodSignal;
        public Signal<float> SetMoodValueSignal;
        public Signal<float> StartMoodReduceSignal;
        public Signal<float> StartMoodAddSignal;
        public Signal<bool> EnableMoodAutoReduceSignal;
        public Signal StopMoodChangeSignal;
        public Signal moodValueBelowHalfSignal;
        public Signal moodValueUponHalfSignal;
        /// <summary>
        /// Starts at 2 in the constructor. RateusSceneList starts empty, and ClearRateusLimitData
        /// empties it again without touching this limit.
        /// </summary>
        public int rateusSceneNumberLimit;
        public double giftTime;
        public int clickNumVbutton;
        public bool firstEnterDance;
        public List<GameSceneID> RateusSceneList;
        /// <summary>
        /// Starts as Ada; CurRoleName compares random picks against it.
        /// </summary>
        private GameCharacterTypes mCurRole;
        public Signal curRoleChangedSignal;
        /// <summary>
        /// Set to Ada in the constructor; recordRole exposes it read-only and nothing in this class
        /// assigns it again.
        /// </summary>
        private GameCharacterTypes mRecordRole;
        /// <summary>
        /// Default dress ids per character. IsDefaultDress searches it, and InitCharacterRecordDic
        /// seeds the dress records from it.
        /// </summary>
        private Dictionary<GameCharacterTypes, string[]> mGameDesignDressInfos;
        /// <summary>
        /// For each character and face part, a three-element weight array; see
        /// InitDesignFaceliftData for the values.
        /// </summary>
        private Dictionary<GameCharacterTypes, Dictionary<RoleMegaTypes, float[]>> mGameDesignFaceliftInfos;
        private Dictionary<GameCharacterTypes, Color> mGameDesignColorInfosByColor;
        private Dictionary<GameCharacterTypes, Dictionary<RoleMegaTypes, string>> mGameDesignColorInfosByTexture;
        /// <summary>
        /// Face part to a name prefix, read through MegaMapping.
        /// </summary>
        private Dictionary<RoleMegaTypes, string> mMegaMapping;
        /// <summary>
        /// Current dress record per character. It is seeded from the defaults, and
        /// AddCharacterRecord replaces an entry by removing it and adding a new one.
        /// </summary>
        private Dictionary<GameCharacterTypes, TallenorCharacterRecordData> recordCharacterDic;
        public Signal<GameCharacterTypes> selectCharacterByTypeSignal;
        public bool selectCharacterPopup;
        /// <summary>
        /// Six dress-up categories, in the order InitSceneUIData adds them.
        /// </summary>
        private List<TallenorUICategoryData> mSceneUIBigCategoryGroup;
        public bool processNewCategoryItem;
        public TallenorUICategoryData lastSceneUICategoryData;
        public const string mStickerPath = "sticker/";
        /// <summary>
        /// Static, so it is shared by every GameData instance and keeps its entries when a new
        /// GameData is constructed; entries leave only through replacement or
        /// RemoveRecordMakeupItemData.
        /// </summary>
        private static Dictionary<AssetCategoryType, TallenorAssetData> dicRecordMakeupItemData = new Dictionary<AssetCategoryType, TallenorAssetData>();
        public string lastPaintingData { get; set; }
        /// <summary>
        /// Reward-unlocked button ids and paint item ids; the Add methods keep each list free of
        /// duplicates.
        /// </summary>
        private List<string> listRvGetButtonDatas;
        private List<GamePaintItemID> listRvGetPaintItemData;
        public const string DressUpBibIconPath = "dressup_bib_icon";
        private float mBrushSize;
        /// <summary>
        /// Brush and bucket palettes, 24 entries each, built by InitPaintingData; the get methods
        /// index straight into them.
        /// </summary>
        private Vector3[] mBrushColors;
        private Vector3[] mBucketColors;
        /// <summary>
        /// Twelve sticker icon names, indices 0 to 11.
        /// </summary>
        private string[] mStickerIconNames;
        private bool mCanSavePainting;
        public Signal<FeedFoodType> startFeedGameSignal;
        public Signal<FeedFoodType> FeedMiniGameOverSignal;
        public Signal FeedMiniGameCompleteSignal;
        public Signal showFeedGameTopUISignal;
        public Signal<FeedFoodType, int> useShapeItemSignal;
        public Signal<FeedFoodType, int> beginUseShapeItemSignal;
        public Signal<bool> enableUIShieldSignal;
        public bool isUsingShapeItem { get; set; }
        public float curMilkAddPowderTime { get; set; }
        public GameObject curFeedDragModelItem;
        public GameObject curFeedAddFoodParent;
        public Signal<int, Vector3> feedDragModelItemSignal;
        public List<GameObject> icecreamFirstPartFoods;
        public List<GameObject> icecreamSecondPartFoods;
        public List<GameObject> porridgeAddFoods;
        public Signal<bool> stopTipRotateSignal;
        public Signal feedStartUseItemSignal;
        public Signal<int, bool, Vector3[]> showFeedTipHandSignal;
        public Signal<int> hideFeedTipHandSignal;
        public Signal<int> feedTipHandFinishedSignal;
        public Signal<FeedFoodType> initCleanScreenFoodSignal;
        public Signal closeCleanScreenGameSignal;
        public Signal finishedCleanScreenGameSignal;
        public List<FeedFoodType> rvUnlockedTypes;
        /// <summary>
        /// Not created in the constructor, unlike the food lists above, so it reads null until
        /// other code assigns a list.
        /// </summary>
        public List<Transform> lollipopPathPoints;
        public GameObject lollipopModel;
        public Signal lollipopDragSuccessSignal;
        public Signal startLollipopGameSignal;
        public Signal startDragLollipopSignal;
        public Signal endDragLollipopSignal;
        public Signal<ClinicToolType> clinicToolFinishedSignal;
        public Signal sceneStartSignal;
        public List<int> allScarThornTypeList;
        public Signal<Transform> markPlastOnScarSignal;
        public List<Transform> plastOnScarTransList;
        public List<Transform> plastOnScarModelTransList;
        public Signal plastOnScarFinishedSignal;
        public List<ClinicToolType> clinicToolFinishedList;
        public Signal<bool> clinicToolInUseSignal;
        public List<TallenorAssetData> listPhotoImageData;
        /// <summary>
        /// Set to (0, -0.36, 0, 0) by initRaceAnimsInfo during construction.
        /// </summary>
        public Vector4 Offset;
        public List<Material> needChangeWithTimeList;
        private RaceDifficulty mDifficulty;
        private bool mIsFirstEnterRaceScene;
        /// <summary>
        /// Filled by property injection, which can only happen after the constructor returns. The
        /// constructor and every Init method it calls therefore must not touch this property or
        /// needGuide, which reads it.
        /// </summary>
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        /// <summary>
        /// Creates the signals first, then runs each Init method to fill one group of tables.
        /// Construction also reads the photo album folder from disk through InitPhotoStudioData.
        /// </summary>
        public GameData()
        {
            this.processTeachStepSignal = new Signal<TeachStep>();
            this.refreshUISelectSignal = new Signal();
            this.clickItemByNameSignal = new Signal<string>();
            this.switchSceneByIdSignal = new Signal<GameSceneID>();
            this.endSceneSignal = new Signal<GameSceneID>();
            this.dragUISignal = new Signal<int, Vector3>();
            this.pinchUISignal = new Signal<Vector2>();
            this.playAnimSignal = new Signal<string>();
            this.playRefuseAni = new Signal<string>();
            this.changedClothSignal = new Signal();
            this.number = new Signal<int>();
            this.hideThinkBubbleSignal = new Signal();
            this.giftTime = 6.0;
            this.EnterTShowArr = new ArrayList();
            this.muteGameMusicSignal = new Signal<bool>();
            this.pauseGameSignal = new Signal<bool>();
            this.playGameMusicSignal = new Signal();
            this.MoodBadSignal = new Signal();
            this.MoodGoodSignal = new Signal();
            this.SetMoodValueSignal = new Signal<float>();
            this.StartMoodReduceSignal = new Signal<float>();
            this.StartMoodAddSignal = new Signal<float>();
            this.EnableMoodAutoReduceSignal = new Signal<bool>();
            this.StopMoodChangeSignal = new Signal();
            this.moodValueBelowHalfSignal = new Signal();
            this.moodValueUponHalfSignal = new Signal();
            this.rateusSceneNumberLimit = 2;
            this.RateusSceneList = new List<GameSceneID>();
            this.curRoleChangedSignal = new Signal();
            // Both roles start as Ada, so CurRoleName(true) returns "Ada" until curRole is set.
            this.mCurRole = GameCharacterTypes.Ada;
            this.mRecordRole = GameCharacterTypes.Ada;
            this.selectCharacterByTypeSignal = new Signal<GameCharacterTypes>();
            // InitPaintingData sets mBrushSize to 1 again later in this constructor.
            this.mBrushSize = 1f;
            this.startFeedGameSignal = new Signal<FeedFoodType>();
            this.FeedMiniGameOverSignal = new Signal<FeedFoodType>();
            this.FeedMiniGameCompleteSignal = new Signal();
            this.showFeedGameTopUISignal = new Signal();
            this.useShapeItemSignal = new Signal<FeedFoodType, int>();
            this.beginUseShapeItemSignal = new Signal<FeedFoodType, int>();
            this.enableUIShieldSignal = new Signal<bool>();
            this.feedDragModelItemSignal = new Signal<int, Vector3>();
            this.icecreamFirstPartFoods = new List<GameObject>();
            this.icecreamSecondPartFoods = new List<GameObject>();
            this.porridgeAddFoods = new List<GameObject>();
            this.stopTipRotateSignal = new Signal<bool>();
            this.feedStartUseItemSignal = new Signal();
            this.showFeedTipHandSignal = new Signal<int, bool, Vector3[]>();
            this.hideFeedTipHandSignal = new Signal<int>();
            this.feedTipHandFinishedSignal = new Signal<int>();
            this.initCleanScreenFoodSignal = new Signal<FeedFoodType>();
            this.closeCleanScreenGameSignal = new Signal();
            this.finishedCleanScreenGameSignal = new Signal();
            this.rvUnlockedTypes = new List<FeedFoodType>();
            this.lollipopDragSuccessSignal = new Signal();
            this.startLollipopGameSignal = new Signal();
            this.startDragLollipopSignal = new Signal();
            this.endDragLollipopSignal = new Signal();
            this.clinicToolFinishedSignal = new Signal<ClinicToolType>();
            this.sceneStartSignal = new Signal();
            this.allScarThornTypeList = new List<int>();
            this.markPlastOnScarSignal = new Signal<Transform>();
            this.plastOnScarTransList = new List<Transform>();
            this.plastOnScarModelTransList = new List<Transform>();
            this.plastOnScarFinishedSignal = new Signal();
            this.clinicToolFinishedList = new List<ClinicToolType>();
            this.clinicToolInUseSignal = new Signal<bool>();
            // The Init order only matters inside InitRoleData, where the character records are
            // built from the default dress table filled just before them.
            this.InitProductsData();
            this.InitSceneData();
            this.InitSceneUIData();
            this.InitRoleData();
            this.InitDressCodesData();
            this.InitAudioData();
            this.InitSignalsRelatedData();
            this.InitPaintingData();
            // A missing album folder leaves only the six built-in backgrounds in
            // listPhotoImageData.
            this.InitPhotoStudioData();
            // Runs last and sets Difficulty to Easy and Offset, so no earlier Init call may rely
            // on those two values.
            this.initRaceAnimsInfo();
        }

        public Sprite selectPlastSprite { get; set; }

        public string selectPlastTextureName { get; set; }

        public int spliceBoneFinishedNum { get; set; }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so listing an animation name
        /// twice would make the constructor throw. Distinct names may share an id, for example
        /// common_refuse, common_refused_things and kitchen_refuse all map to "2.13".
        /// </summary>
        private void InitAudioData()
        {
            this.dicCharacterAnimAudio = new Dictionary<string, string>();
            this.dicCharacterAnimAudio.Add("common_cry_circulation", "2.01");
            this.dicCharacterAnimAudio.Add("common_cry", "2.02");
            this.dicCharacterAnimAudio.Add("common_evil_smile", "2.03");
            this.dicCharacterAnimAudio.Add("common_face", "2.04");
            this.dicCharacterAnimAudio.Add("common_happy", "2.05");
            this.dicCharacterAnimAudio.Add("common_make_face", "2.06");
            this.dicCharacterAnimAudio.Add("common_pose01", "2.10");
            this.dicCharacterAnimAudio.Add("common_pose02", "2.08");
            this.dicCharacterAnimAudio.Add("common_pose03", "2.09");
            this.dicCharacterAnimAudio.Add("common_pose04", "2.07");
            this.dicCharacterAnimAudio.Add("common_pose05", "2.11");
            this.dicCharacterAnimAudio.Add("common_pose06", "2.12");
            this.dicCharacterAnimAudio.Add("common_refuse", "2.13");
            this.dicCharacterAnimAudio.Add("common_refused_things", "2.13");
            this.dicCharacterAnimAudio.Add("common_scream", "2.14");
            this.dicCharacterAnimAudio.Add("common_speak", "2.15");
            this.dicCharacterAnimAudio.Add("common_tap_fall_down02", "2.17");
            this.dicCharacterAnimAudio.Add("common_tap_head", "2.18");
            this.dicCharacterAnimAudio.Add("common_unhappy", "2.19");
            this.dicCharacterAnimAudio.Add("common_want_something", "2.20");
            this.dicCharacterAnimAudio.Add("common_want _things", "2.20");
            this.dicCharacterAnimAudio.Add("common_eat_lollipop", "2.44");
            this.dicCharacterAnimAudio.Add("bathroom_dive", "2.21");
            this.dicCharacterAnimAudio.Add("bathroom_foam", "2.22");
            this.dicCharacterAnimAudio.Add("bathroom_play_duck", "2.23");
            this.dicCharacterAnimAudio.Add("bathroom_pose0102", "2.24");
            this.dicCharacterAnimAudio.Add("bathroom_showering", "2.26");
            this.dicCharacterAnimAudio.Add("bathroom_splash_water", "2.94");
            this.dicCharacterAnimAudio.Add("bedroom_throw_book", "2.29");
            this.dicCharacterAnimAudio.Add("bedroom_throw_pacifier", "2.30");
            this.dicCharacterAnimAudio.Add("bedroom_throw_radio", "2.31");
            this.dicCharacterAnimAudio.Add("bedroom_throw_teddy", "2.32");
            this.dicCharacterAnimAudio.Add("dressup_satisfy", "2.34");
            this.dicCharacterAnimAudio.Add("dressup_unsatisfy", "2.89");
            this.dicCharacterAnimAudio.Add("hospital_eat_medicine", "2.35");
            this.dicCharacterAnimAudio.Add("hospital_pain", "2.36");
            this.dicCharacterAnimAudio.Add("hospital_pose", "2.37");
            this.dicCharacterAnimAudio.Add("hospital_stethoscope", "2.38");
            this.dicCharacterAnimAudio.Add("hospital_win", "2.39");
            this.dicCharacterAnimAudio.Add("kitchen_drink_milk", "2.40");
            this.dicCharacterAnimAudio.Add("kitchen_eat_apple", "2.41");
            this.dicCharacterAnimAudio.Add("kitchen_eat_banana", "2.42");
            this.dicCharacterAnimAudio.Add("kitchen_eat_ice_cream", "2.43");
            // Shares its id with common_eat_lollipop. In the same way, kitchen_pose04 and
            // kitchen_pose05 reuse the ids of common_pose05 and common_pose03.
            this.dicCharacterAnimAudio.Add("kitchen_eat_lollipop", "2.44");
            this.dicCharacterAnimAudio.Add("kitchen_eat_porridge", "2.45");
            this.dicCharacterAnimAudio.Add("kitchen_eat_whole_apple", "2.46");
            this.dicCharacterAnimAudio.Add("kitchen_eat_whole_banana", "2.47");
            this.dicCharacterAnimAudio.Add("kitchen_pose01", "2.48");
            this.dicCharacterAnimAudio.Add("kitchen_pose02", "2.49");
            this.dicCharacterAnimAudio.Add("kitchen_pose03", "2.95");
            this.dicCharacterAnimAudio.Add("kitchen_pose04", "2.11");
            this.dicCharacterAnimAudio.Add("kitchen_pose05", "2.09");
            this.dicCharacterAnimAudio.Add("kitchen_refuse", "2.13");
            this.dicCharacterAnimAudio.Add("kitchen_throw_apple", "2.50");
            this.dicCharacterAnimAudio.Add("kitchen_throw_ice_cream", "2.51");
            this.dicCharacterAnimAudio.Add("kitchen_throw_porridge", "2.52");
            this.dicCharacterAnimAudio.Add("kitchen_throw_milk", "2.53");
            this.dicCharacterAnimAudio.Add("kitchen_throw_banana", "2.88");
            this.dicCharacterAnimAudio.Add("kitchen_scream", "2.14");
            this.dicCharacterAnimAudio.Add("kitchen_speak", "2.15");
            this.dicCharacterAnimAudio.Add("kitchen_want_something", "2.20");
            this.dicCharacterAnimAudio.Add("park_carousel_throw_up1", "2.54");
            this.dicCharacterAnimAudio.Add("park_carousel06", "2.59");
            this.dicCharacterAnimAudio.Add("park_catch_ice_cream01", "2.60");
            this.dicCharacterAnimAudio.Add("park_catch_ice_cream02", "2.61");
            this.dicCharacterAnimAudio.Add("park_catch_ice_cream03", "2.62");
            this.dicCharacterAnimAudio.Add("park_catch_ice_cream04", "2.63");
            this.dicCharacterAnimAudio.Add("park_catch_ice_cream05", "2.64");
            this.dicCharacterAnimAudio.Add("park_fall_down", "2.66");
            this.dicCharacterAnimAudio.Add("park_ready_to_catch02", "2.73");
            this.dicCharacterAnimAudio.Add("park_swing_away_01", "2.74");
            this.dicCharacterAnimAudio.Add("park_want_swing", "2.77");
            this.dicCharacterAnimAudio.Add("race_accelerate", "2.78");
            this.dicCharacterAnimAudio.Add("race_crash_banana_skin", "2.79");
            this.dicCharacterAnimAudio.Add("race_crash_block", "2.80");
            this.dicCharacterAnimAudio.Add("race_win", "2.84");
            this.dicCharacterAnimAudio.Add("race_fail", "2.87");
            this.dicCharacterAnimAudio.Add("slice_apple01", "2.85");
        }

        /// <summary>
        /// Wraps the single lookup in a list. A known name gives a one-element list and an unknown
        /// one gives an empty list, never null: "race_win" gives ["2.84"], while "race_lose" gives
        /// [].
        /// </summary>
        public List<string> GetCharacterAnimAudioList(string pTargetAnimName)
        {
            List<string> list = new List<string>();
            if (this.dicCharacterAnimAudio.ContainsKey(pTargetAnimName))
            {
                list.Add(this.dicCharacterAnimAudio[pTargetAnimName]);
            }
            return list;
        }

        /// <summary>
        /// Same lookup as GetCharacterAnimAudioList, but a missing name returns string.Empty, so
        /// callers test for the empty string. The default dictionary comparer is case-sensitive, so
        /// "Race_Win" is not found.
        /// </summary>
        public string GetCharacterAnimAudio(string pTargetAnimName)
        {
            return (this.dicCharacterAnimAudio.ContainsKey(pTargetAnimName) ? this.dicCharacterAnimAudio[pTargetAnimName] : string.Empty);
        }

        private void InitSignalsRelatedData()
        {
        }

        /// <summary>
        /// Plain wrapper around mClickEnteySceneType with no checks; it starts at the enum's
        /// default value.
        /// </summary>
        public EnteySceneClickType ClickEnteySceneType
        {
            get
            {
                return this.mClickEnteySceneType;
            }
            set
            {
                this.mClickEnteySceneType = value;
            }
        }

        /// <summary>
        /// currentSceneId and lastSceneId are independent auto-properties; setting one does not
        /// update the other.
        /// </summary>
        public GameSceneID currentSceneId { get; set; }

        public GameSceneID lastSceneId { get; set; }

        /// <summary>
        /// The stored names do not always match the enum names: Dress maps to "Dressup" and
        /// PaintPage to "PaintGame", so calling ToString on the id would give a different string
        /// for those two.
        /// </summary>
        private void InitSceneData()
        {
            this.targetSceneName = new Dictionary<GameSceneID, string>();
            this.targetSceneName.Add(GameSceneID.Bath, "Bath");
            this.targetSceneName.Add(GameSceneID.Bedroom, "Bedroom");
            this.targetSceneName.Add(GameSceneID.Clinic, "Clinic");
            this.targetSceneName.Add(GameSceneID.CoverPage, "CoverPage");
            this.targetSceneName.Add(GameSceneID.Dress, "Dressup");
            this.targetSceneName.Add(GameSceneID.Feed, "Feed");
            this.targetSceneName.Add(GameSceneID.Map, "Map");
            this.targetSceneName.Add(GameSceneID.Park, "Park");
            this.targetSceneName.Add(GameSceneID.Race, "Race");
            this.targetSceneName.Add(GameSceneID.PhotoStudio, "PhotoStudio");
            this.targetSceneName.Add(GameSceneID.Home, "Home");
            this.targetSceneName.Add(GameSceneID.PaintPage, "PaintGame");
            this.targetSceneName.Add(GameSceneID.Party, "Party");
        }

        /// <summary>
        /// An id missing from InitSceneData returns string.Empty instead of throwing.
        /// </summary>
        public string GetSceneName(GameSceneID pTargetSceneId)
        {
            return this.targetSceneName.ContainsKey(pTargetSceneId) ? this.targetSceneName[pTargetSceneId] : string.Empty;
        }

        /// <summary>
        /// Fills the identifier table, creates an empty price table and maps scenes to products.
        /// Dress, Feed and Bedroom all map to AllItems, and no scene maps to FullVersion or NoAds.
        /// </summary>
        private void InitProductsData()
        {
            this.dicGameProductIds = new Dictionary<GameProductId, string>();
            this.dicGameProductIds.Add(GameProductId.AllItems, "com.zenmenia.babyboss.allitems");
            this.dicGameProductIds.Add(GameProductId.Park, "com.zenmenia.babyboss.park");
            this.dicGameProductIds.Add(GameProductId.FullVersion, "com.zenmenia.babyboss.fullversion");
            this.dicGameProductIds.Add(GameProductId.Bath, "com.zenmenia.babyboss.bath");
            this.dicGameProductIds.Add(GameProductId.NoAds, "com.zenmenia.babyboss.noads");
            this.dicGameProductIds.Add(GameProductId.Photobooth, "com.zenmenia.babyboss.photobooth");
            this.dicGameProductIds.Add(GameProductId.Doctor, "com.zenmenia.babyboss.doctor");
            this.dicGameProductPrices = new Dictionary<GameProductId, string>();
            this.sceneIdMappingProductId = new Dictionary<GameSceneID, GameProductId>();
            this.sceneIdMappingProductId.Add(GameSceneID.Park, GameProductId.Park);
            this.sceneIdMappingProductId.Add(GameSceneID.PhotoStudio, GameProductId.Photobooth);
            this.sceneIdMappingProductId.Add(GameSceneID.Clinic, GameProductId.Doctor);
            this.sceneIdMappingProductId.Add(GameSceneID.Bath, GameProductId.Bath);
            this.sceneIdMappingProductId.Add(GameSceneID.Dress, GameProductId.AllItems);
            this.sceneIdMappingProductId.Add(GameSceneID.Feed, GameProductId.AllItems);
            this.sceneIdMappingProductId.Add(GameSceneID.Bedroom, GameProductId.AllItems);
        }

        public bool isLimitShowScene { get; set; }

        public GameProductId LimitShowSceneProductId { get; set; }

        /// <summary>
        /// Of the ids listed in InitSceneData, CoverPage, Map, Race, Home, PaintPage and Party have
        /// no entry and so return NoAds. For example, Race gives NoAds, while Park gives Park.
        /// </summary>
        public GameProductId SceneMiniStoreMappingProduct(GameSceneID pId)
        {
            if (this.sceneIdMappingProductId.ContainsKey(pId))
            {
                return this.sceneIdMappingProductId[pId];
            }
            return GameProductId.NoAds;
        }

        /// <summary>
        /// Returns the identifier string, or string.Empty for an id not added in InitProductsData;
        /// TryGetValue keeps this to a single lookup.
        /// </summary>
        public string GetProductBundleIdentifier(GameProductId productId)
        {
            string str;
            if (this.dicGameProductIds.TryGetValue(productId, out str))
            {
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the live dictionary, so a caller that adds or removes entries changes what
        /// GetProductBundleIdentifier returns afterwards.
        /// </summary>
        public Dictionary<GameProductId, string> GetGameProductIdsDic
        {
            get
            {
                return this.dicGameProductIds;
            }
        }

        /// <summary>
        /// string.Empty here can mean either an unknown id or an id whose price has not been added
        /// yet.
        /// </summary>
        public string GetProductPrice(GameProductId productId)
        {
            string str;
            if (this.dicGameProductPrices.TryGetValue(productId, out str))
            {
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// The first write wins: a later call for the same id is ignored and does not update the
        /// price. For example, adding "0.99" and then "1.99" for Park leaves "0.99".
        /// </summary>
        public void AddProductPrice(GameProductId productId, string productPrice)
        {
            if (!this.dicGameProductPrices.ContainsKey(productId))
            {
                this.dicGameProductPrices.Add(productId, productPrice);
            }
        }

        private void InitDressCodesData()
        {
            // Each entry is a name plus a style list. BlackTie and RedCarpet have identical style
            // lists, and Elegant, Floral, Romantic and Vintage appear both as entry names and
            // inside other lists.
            this.mDressCodes = new DressCode[] { new DressCode("BlackTie", new string[] { "Elegant", "Floral", "Romantic", "Lace" }), new DressCode("Cocktail", new string[] { "Floral", "Vintage", "Lace", "Metallic" }), new DressCode("RedCarpet", new string[] { "Elegant", "Floral", "Romantic", "Lace" }), new DressCode("AttheOffice", new string[] { "Elegant", "Vintage", "PolkaDots" }), new DressCode("Streetwear", new string[] { "Floral", "Vintage", "Nautical", "Boho", "Sporty", "Beachy", "Lace", "Leopard", "Denim", "PolkaDots", "Prints", "Neutral" }), new DressCode("Punk", new string[] { "Leather", "Metallic", "Neutral" }), new DressCode("Elegant", new string[] { "AttheOffice", "Floral", "Romantic", "Vintage" }), new DressCode("Floral", new string[] { "Streetwear", "Elegant", "Romantic", "Vintage", "Beachy" }), new DressCode("Romantic", new string[] { "Elegant", "Floral" }), new DressCode("Vintage", new string[] { "AttheOffice", "Streetwear", "Elegant", "Floral", "Nautical", "Boho", "Lace", "PolkaDots", "Prints" }) };
        }

        /// <summary>
        /// Picks one dress code at random and stores the two values that that entry's DressCode
        /// methods return. Calling it again replaces both values.
        /// </summary>
        public void RandomProperties()
        {
            // The int overload of Random.Range excludes the upper bound, so with ten codes the
            // index runs from 0 to 9 and stays inside the array.
            int index = UnityEngine.Random.Range(0, this.mDressCodes.Length);
            this.mCurMasterProperty = this.mDressCodes[index].getMasterProperty();
            this.mCurDeputyProperty = this.mDressCodes[index].randomDeputyProperty();
        }

        /// <summary>
        /// Throws if RandomProperties has not been called yet, because mCurMasterProperty is still
        /// null. The key is the lower-cased property, for example "AttheOffice" becomes
        /// "txt_dress_style_attheoffice".
        /// </summary>
        public string CurMasterProperty
        {
            get
            {
                return GameLocalization.Get("txt_dress_style_" + this.mCurMasterProperty.ToLower());
            }
        }

        /// <summary>
        /// Same rule as CurMasterProperty: it needs RandomProperties first, and it lower-cases the
        /// deputy property into the localization key.
        /// </summary>
        public string CurDeputyProperty
        {
            get
            {
                return GameLocalization.Get("txt_dress_style_" + this.mCurDeputyProperty.ToLower());
            }
        }

        /// <summary>
        /// Raw property names without localization, for comparing against DressCode data. They are
        /// null until RandomProperties runs.
        /// </summary>
        public string CurDefaultMasterProperty
        {
            get
            {
                return this.mCurMasterProperty;
            }
        }

        public string CurDefaultDeputyProperty
        {
            get
            {
                return this.mCurDeputyProperty;
            }
        }

        /// <summary>
        /// curMoodValue, isProcessingAutoReduce and feedMoodFullToRace are plain stored values with
        /// no range checks; they start at 0 and false.
        /// </summary>
        public float curMoodValue { get; set; }

        public bool isProcessingAutoReduce { get; set; }

        public bool feedMoodFullToRace { get; set; }

        /// <summary>
        /// Empties RateusSceneList only; rateusSceneNumberLimit keeps its value.
        /// </summary>
        public void ClearRateusLimitData()
        {
            this.RateusSceneList.Clear();
        }

        public GameCharacterTypes recordRole
        {
            get
            {
                return this.mRecordRole;
            }
        }

        /// <summary>
        /// Setting curRole does not dispatch curRoleChangedSignal; listeners hear of the change
        /// only if a caller dispatches that signal separately.
        /// </summary>
        public GameCharacterTypes curRole
        {
            get
            {
                return this.mCurRole;
            }
            set
            {
                this.mCurRole = value;
            }
        }

        /// <summary>
        /// Builds the name from the enum name: Bella gives "AvatarImage_Bella".
        /// </summary>
        public string GetImageNameByRoleType(GameCharacterTypes pType)
        {
            return ("AvatarImage_" + pType.ToString());
        }

        /// <summary>
        /// With pIsCur true, returns the current role's name. Otherwise it keeps drawing random
        /// roles until one has a nonzero value and differs from the current role, then returns that
        /// role's name.
        /// </summary>
        public string CurRoleName(bool pIsCur)
        {
            if (pIsCur)
            {
                return this.mCurRole.ToString();
            }
            GameCharacterTypes role = GameCharacterTypes.Ada;
            // The test runs before any draw. If Ada's numeric value is not 0 and Ada is not the
            // current role, the body never runs and "Ada" is returned.
            while (((int)role == 0) || (role == this.mCurRole))
            {
                // Int Random.Range(1, 5) yields 1 to 4, so 0 is never drawn. At least three of
                // those four values differ from mCurRole, so each draw has a chance to end the
                // loop.
                role = (GameCharacterTypes)UnityEngine.Random.Range(1, 5);
            }
            return role.ToString();
        }

        /// <summary>
        /// InitDesignDressData must run before InitCharacterRecordDic, which loops over the dress
        /// table; run in the other order, that loop would meet a null dictionary and throw.
        /// </summary>
        private void InitRoleData()
        {
            this.InitDesignDressData();
            this.InitDesignFaceliftData();
            this.InitDesignColorInfos();
            this.InitMegaMapping();
            this.InitCharacterRecordDic();
        }

        /// <summary>
        /// Returns the stored array itself, so writing into it also changes what IsDefaultDress
        /// sees. An unknown type logs an error and returns an empty array.
        /// </summary>
        public string[] GameDesignDressInfos(GameCharacterTypes pTypes)
        {
            if (this.mGameDesignDressInfos.ContainsKey(pTypes))
            {
                return this.mGameDesignDressInfos[pTypes];
            }
            UnityEngine.Debug.LogError("can't find " + pTypes);
            return new string[0];
        }

        /// <summary>
        /// Each array has seven ids with the prefixes Body, Eye, Head, Torus, Hair, EyeBlow and
        /// Diapers, in that order. Torus_001_1 and Diapers_001_1 are shared by all four characters.
        /// </summary>
        private void InitDesignDressData()
        {
            this.mGameDesignDressInfos = new Dictionary<GameCharacterTypes, string[]>();
            this.mGameDesignDressInfos.Add(GameCharacterTypes.Ada, new string[] { "Body_001_1", "Eye_001_1", "Head_001_1", "Torus_001_1", "Hair_001_1", "EyeBlow_001_1", "Diapers_001_1" });
            this.mGameDesignDressInfos.Add(GameCharacterTypes.Bella, new string[] { "Body_002_1", "Eye_001_2", "Head_002_1", "Torus_001_1", "Hair_002_1", "EyeBlow_002_1", "Diapers_001_1" });
            this.mGameDesignDressInfos.Add(GameCharacterTypes.Kelly, new string[] { "Body_003_1", "Eye_001_1", "Head_003_1", "Torus_001_1", "Hair_003_1", "EyeBlow_003_1", "Diapers_001_1" });
            this.mGameDesignDressInfos.Add(GameCharacterTypes.Regina, new string[] { "Body_004_1", "Eye_001_2", "Head_004_1", "Torus_001_1", "Hair_004_1", "EyeBlow_004_1", "Diapers_001_1" });
        }

        /// <summary>
        /// Scans every character's default list, so an id counts as default if any character uses
        /// it, not just the current role. For example, "Eye_001_2" returns true because Bella and
        /// Regina both list it. Matching is exact string equality.
        /// </summary>
        public bool IsDefaultDress(string pDressId)
        {
            foreach (KeyValuePair<GameCharacterTypes, string[]> pair in this.mGameDesignDressInfos)
            {
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    if (pair.Value[i] == pDressId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A known type gets the stored dictionary. An unknown type logs an error and gets a new
        /// empty dictionary, so a caller looping over the result sees no parts rather than null.
        /// </summary>
        public Dictionary<RoleMegaTypes, float[]> GameDesignFaceliftInfos(GameCharacterTypes pTypes)
        {
            if (this.mGameDesignFaceliftInfos.ContainsKey(pTypes))
            {
                return this.mGameDesignFaceliftInfos[pTypes];
            }
            UnityEngine.Debug.LogError("can't find " + pTypes);
            return new Dictionary<RoleMegaTypes, float[]>();
        }

        /// <summary>
        /// Each character gets four face parts with three weights each. Ada's new float[3] arrays
        /// are all zeros, while Bella, Kelly and Regina put 100 in the first, second and third slot
        /// respectively and 0 in the other two.
        /// </summary>
        private void InitDesignFaceliftData()
        {
            this.mGameDesignFaceliftInfos = new Dictionary<GameCharacterTypes, Dictionary<RoleMegaTypes, float[]>>();
            Dictionary<RoleMegaTypes, float[]> dictionary = new Dictionary<RoleMegaTypes, float[]>();
            dictionary.Add(RoleMegaTypes.Head, new float[3]);
            dictionary.Add(RoleMegaTypes.Eye, new float[3]);
            dictionary.Add(RoleMegaTypes.Eyebrow, new float[3]);
            dictionary.Add(RoleMegaTypes.Eyelash, new float[3]);
            this.mGameDesignFaceliftInfos.Add(GameCharacterTypes.Ada, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, float[]>();
            dictionary.Add(RoleMegaTypes.Head, new float[] { 100f, 0f, 0f });
            dictionary.Add(RoleMegaTypes.Eye, new float[] { 100f, 0f, 0f });
            dictionary.Add(RoleMegaTypes.Eyebrow, new float[] { 100f, 0f, 0f });
            dictionary.Add(RoleMegaTypes.Eyelash, new float[] { 100f, 0f, 0f });
            this.mGameDesignFaceliftInfos.Add(GameCharacterTypes.Bella, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, float[]>();
            dictionary.Add(RoleMegaTypes.Head, new float[] { 0f, 100f, 0f });
            dictionary.Add(RoleMegaTypes.Eye, new float[] { 0f, 100f, 0f });
            dictionary.Add(RoleMegaTypes.Eyebrow, new float[] { 0f, 100f, 0f });
            dictionary.Add(RoleMegaTypes.Eyelash, new float[] { 0f, 100f, 0f });
            this.mGameDesignFaceliftInfos.Add(GameCharacterTypes.Kelly, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, float[]>();
            dictionary.Add(RoleMegaTypes.Head, new float[] { 0f, 0f, 100f });
            dictionary.Add(RoleMegaTypes.Eye, new float[] { 0f, 0f, 100f });
            dictionary.Add(RoleMegaTypes.Eyebrow, new float[] { 0f, 0f, 100f });
            dictionary.Add(RoleMegaTypes.Eyelash, new float[] { 0f, 0f, 100f });
            this.mGameDesignFaceliftInfos.Add(GameCharacterTypes.Regina, dictionary);
        }

        /// <summary>
        /// An unknown type logs an error and returns Color.white.
        /// </summary>
        public Color GameDesignSkinColorByColor(GameCharacterTypes pType)
        {
            if (this.mGameDesignColorInfosByColor.ContainsKey(pType))
            {
                return this.mGameDesignColorInfosByColor[pType];
            }
            UnityEngine.Debug.LogError("can't find");
            return Color.white;
        }

        /// <summary>
        /// Unlike the other lookups here, a missing type returns null, so callers must check the
        /// result before indexing it. Known types give a dictionary with a Body and a Head texture
        /// path.
        /// </summary>
        public Dictionary<RoleMegaTypes, string> GameDesignSkinColorByTexture(GameCharacterTypes pType)
        {
            if (this.mGameDesignColorInfosByTexture.ContainsKey(pType))
            {
                return this.mGameDesignColorInfosByTexture[pType];
            }
            UnityEngine.Debug.LogError("can't find");
            return null;
        }

        /// <summary>
        /// Only Body and Head have texture paths, so using the indexer on a returned dictionary
        /// with Eye would throw KeyNotFoundException.
        /// </summary>
        private void InitDesignColorInfos()
        {
            this.mGameDesignColorInfosByColor = new Dictionary<GameCharacterTypes, Color>();
            this.mGameDesignColorInfosByColor.Add(GameCharacterTypes.Ada, Color.black);
            this.mGameDesignColorInfosByColor.Add(GameCharacterTypes.Bella, Color.red);
            this.mGameDesignColorInfosByColor.Add(GameCharacterTypes.Kelly, Color.green);
            this.mGameDesignColorInfosByColor.Add(GameCharacterTypes.Regina, Color.blue);
            this.mGameDesignColorInfosByTexture = new Dictionary<GameCharacterTypes, Dictionary<RoleMegaTypes, string>>();
            Dictionary<RoleMegaTypes, string> dictionary = new Dictionary<RoleMegaTypes, string>();
            dictionary.Add(RoleMegaTypes.Body, "Skin/body_000");
            dictionary.Add(RoleMegaTypes.Head, "Skin/head_000");
            this.mGameDesignColorInfosByTexture.Add(GameCharacterTypes.Ada, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, string>();
            dictionary.Add(RoleMegaTypes.Body, "Skin/body_001");
            dictionary.Add(RoleMegaTypes.Head, "Skin/head_001");
            this.mGameDesignColorInfosByTexture.Add(GameCharacterTypes.Bella, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, string>();
            dictionary.Add(RoleMegaTypes.Body, "Skin/body_002");
            dictionary.Add(RoleMegaTypes.Head, "Skin/head_002");
            this.mGameDesignColorInfosByTexture.Add(GameCharacterTypes.Kelly, dictionary);

            dictionary = new Dictionary<RoleMegaTypes, string>();
            dictionary.Add(RoleMegaTypes.Body, "Skin/body_003");
            dictionary.Add(RoleMegaTypes.Head, "Skin/head_003");
            this.mGameDesignColorInfosByTexture.Add(GameCharacterTypes.Regina, dictionary);
        }

        /// <summary>
        /// Returns the stored prefix lower-cased; the prefixes are already lower case, so Eye gives
        /// "eyecolor_". Only Head, Eye, Eyebrow and Eyelash are mapped; Body logs an error and
        /// gives string.Empty.
        /// </summary>
        public string MegaMapping(RoleMegaTypes pType)
        {
            if (this.mMegaMapping.ContainsKey(pType))
            {
                return this.mMegaMapping[pType].ToLower();
            }
            UnityEngine.Debug.LogError("can't find");
            return string.Empty;
        }

        private void InitMegaMapping()
        {
            this.mMegaMapping = new Dictionary<RoleMegaTypes, string>();
            this.mMegaMapping.Add(RoleMegaTypes.Head, "head_");
            this.mMegaMapping.Add(RoleMegaTypes.Eye, "eyecolor_");
            this.mMegaMapping.Add(RoleMegaTypes.Eyebrow, "eyebrow_");
            this.mMegaMapping.Add(RoleMegaTypes.Eyelash, "eyelash_");
        }

        /// <summary>
        /// Public, and it rebuilds the dictionary from scratch, so a later call discards every
        /// record stored through AddCharacterRecord and restores the defaults. ToList gives each
        /// record its own list, so editing a record's list does not change mGameDesignDressInfos.
        /// </summary>
        public void InitCharacterRecordDic()
        {
            this.recordCharacterDic = new Dictionary<GameCharacterTypes, TallenorCharacterRecordData>();
            foreach (KeyValuePair<GameCharacterTypes, string[]> pair in this.mGameDesignDressInfos)
            {
                this.AddCharacterRecord(pair.Key, pair.Value.ToList<string>());
            }
        }

        /// <summary>
        /// Removes any existing record first because the overload below uses Dictionary.Add, which
        /// throws on a key already present. That makes this overload a replace.
        /// </summary>
        public void AddCharacterRecord(GameCharacterTypes pCharacterType, List<string> pDressList)
        {
            this.RemoveCharacterDressRecord(pCharacterType);
            TallenorCharacterRecordData data = new TallenorCharacterRecordData();
            data.selfCharacterType = pCharacterType;
            data.clothRecordList = pDressList;
            this.AddCharacterRecord(pCharacterType, data);
        }

        /// <summary>
        /// Also public. Called directly for a type that already has a record, it throws
        /// ArgumentException, because nothing removes the old entry first.
        /// </summary>
        public void AddCharacterRecord(GameCharacterTypes pCharacterType, TallenorCharacterRecordData pRecordData)
        {
            this.recordCharacterDic.Add(pCharacterType, pRecordData);
        }

        /// <summary>
        /// Does nothing for a type that has no record.
        /// </summary>
        public void RemoveCharacterDressRecord(GameCharacterTypes pCharacterType)
        {
            if (this.recordCharacterDic.ContainsKey(pCharacterType))
            {
                this.recordCharacterDic.Remove(pCharacterType);
            }
        }

        /// <summary>
        /// A missing type returns a new empty list; adding to that list does not create a record.
        /// </summary>
        public List<string> GetCharacterDressRecord(GameCharacterTypes pCharacterType)
        {
            if (this.recordCharacterDic.ContainsKey(pCharacterType))
            {
                return this.recordCharacterDic[pCharacterType].clothRecordList;
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it skip the remove-then-add step of
        /// AddCharacterRecord.
        /// </summary>
        public Dictionary<GameCharacterTypes, TallenorCharacterRecordData> GetCharacterDic
        {
            get
            {
                return this.recordCharacterDic;
            }
        }

        /// <summary>
        /// Returns the list built in InitSceneUIData, in the order it was filled.
        /// </summary>
        public List<TallenorUICategoryData> SceneUIBigCategoryGroup
        {
            get
            {
                return this.mSceneUIBigCategoryGroup;
            }
        }

        /// <summary>
        /// Also creates the two reward lists, which start empty. All six categories target the
        /// Dress scene and share one item prefab, a cell size of 132 by 140 and spacing Vector2.up
        /// * 20, which is (0, 20).
        /// </summary>
        private void InitSceneUIData()
        {
            this.listRvGetButtonDatas = new List<string>();
            this.listRvGetPaintItemData = new List<GamePaintItemID>();
            this.mSceneUIBigCategoryGroup = new List<TallenorUICategoryData>();

            TallenorUICategoryData item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Shirt";
            item.categoryPrefabName = "Dressup/Dressup_Category_Shirt";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Top };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            item.cameraPos = new Vector3(-0.15f, 0.49f, 1.3f);
            item.characterPos = new Vector3(0f, 0f, 0f);
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);

            item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Pants";
            item.categoryPrefabName = "Dressup/Dressup_Category_Pants";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Bottom };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            item.cameraPos = new Vector3(-0.15f, 0.49f, 1.3f);
            item.characterPos = Vector3.zero;
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);

            item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Bib";
            item.categoryPrefabName = "Dressup/Dressup_Category_Bib";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Bib };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            // Bib and Accessories use camera position (-0.15, 0.42, 1); Shirt, Pants, Shoes and
            // Costumes use (-0.15, 0.49, 1.3).
            item.cameraPos = new Vector3(-0.15f, 0.42f, 1f);
            item.characterPos = Vector3.zero;
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);

            item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Accessories";
            item.categoryPrefabName = "Dressup/Dressup_Category_Accessories";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            // A single category can cover several asset types; this one lists three.
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Glasser, AssetCategoryType.DU_Ornament, AssetCategoryType.DU_Hat };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            item.cameraPos = new Vector3(-0.15f, 0.42f, 1f);
            item.characterPos = Vector3.zero;
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);
            item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Shoes";
            item.categoryPrefabName = "Dressup/Dressup_Category_Shoes";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Shoes };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            item.cameraPos = new Vector3(-0.15f, 0.49f, 1.3f);
            item.characterPos = Vector3.zero;
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);

            item = new TallenorUICategoryData();
            item.targetSceneId = GameSceneID.Dress;
            item.categoryName = "DU_Costumes";
            item.categoryPrefabName = "Dressup/Dressup_Category_Costumes";
            item.itemPrefabName = "Dressup/Dressup_Item_button";
            item.assetCategoryTypes = new AssetCategoryType[] { AssetCategoryType.DU_Suit };
            item.itemGridCellVec = new Vector2(132f, 140f);
            item.itemGridSpace = Vector2.up * 20f;
            item.cameraPos = new Vector3(-0.15f, 0.49f, 1.3f);
            item.characterPos = Vector3.zero;
            item.canChangeColor = false;
            this.mSceneUIBigCategoryGroup.Add(item);
        }

        /// <summary>
        /// Starts from a default position and switches to a second one only for the four Makeup
        /// types in the case labels; every other type, makeup or not, gets the default.
        /// </summary>
        public UnityEngine.Vector3 GetCategoryTypeCamPos(AssetCategoryType pTargetType)
        {
            UnityEngine.Vector3 vector = new UnityEngine.Vector3(-0.07f, 1.44f, 0.53f);
            switch (pTargetType)
            {
                case AssetCategoryType.Makeup_Eye:
                case AssetCategoryType.Makeup_Eyelash:
                case AssetCategoryType.Makeup_Eyebrow:
                case AssetCategoryType.Makeup_Painting:
                    vector = new UnityEngine.Vector3(-0.09f, 1.46f, 0.59f);
                    break;
            }
            return vector;
        }

        /// <summary>
        /// An existing entry for pType is removed before the add, so Dictionary.Add cannot throw
        /// and the call acts as a replace. Because the dictionary is static, a record written
        /// through one instance is visible through every other.
        /// </summary>
        public void AddRecordMakeupItemData(AssetCategoryType pType, TallenorAssetData pData)
        {
            if (dicRecordMakeupItemData.ContainsKey(pType))
            {
                dicRecordMakeupItemData.Remove(pType);
            }
            dicRecordMakeupItemData.Add(pType, pData);
        }

        /// <summary>
        /// Removes the entry by type alone; nothing happens when pType has no entry.
        /// </summary>
        public void RemoveRecordMakeupItemData(AssetCategoryType pType, TallenorAssetData pData)
        {
            if (dicRecordMakeupItemData.ContainsKey(pType))
            {
                dicRecordMakeupItemData.Remove(pType);
            }
        }

        /// <summary>
        /// Contains keeps the list free of duplicates, which makes each call a linear scan with
        /// exact string comparison.
        /// </summary>
        public void AddRvGetButtonDatas(string pTargetId)
        {
            if (this.listRvGetButtonDatas.Contains(pTargetId))
            {
                return;
            }
            this.listRvGetButtonDatas.Add(pTargetId);
        }

        public bool GetExistRvButtonData(string pTargetId)
        {
            return this.listRvGetButtonDatas.Contains(pTargetId);
        }

        /// <summary>
        /// Same duplicate rule as AddRvGetButtonDatas, applied to paint item ids.
        /// </summary>
        public void AddRvPaintItemDatas(GamePaintItemID pPaintItemId)
        {
            if (this.listRvGetPaintItemData.Contains(pPaintItemId))
            {
                return;
            }
            this.listRvGetPaintItemData.Add(pPaintItemId);
        }

        public bool GetExistRvPaintItemData(GamePaintItemID pPaintItemId)
        {
            return this.listRvGetPaintItemData.Contains(pPaintItemId);
        }

        /// <summary>
        /// Public, so calling it again resets the brush size to 1, rebuilds both palettes and sets
        /// CanSavePainting back to false. The two palettes hold the same 24 values, but as separate
        /// arrays, so a change to one does not affect the other.
        /// </summary>
        public void InitPaintingData()
        {
            this.mBrushSize = 1f;
            this.mBrushColors = new Vector3[] { new Vector3(1.1333333f, 0.38039216f, 0.3254902f), new Vector3(1.1333333f, 0f, 0f), new Vector3(0.69777775f, 0f, 0.14509805f), new Vector3(1.1333333f, 0.94509804f, 0f), new Vector3(1.1333333f, 0.80784315f, 0f), new Vector3(1.0666667f, 0.60784316f, 0.11372549f), new Vector3(0.6888889f, 0.92156863f, 0f), new Vector3(0.057777777f, 0.7019608f, 0f), new Vector3(0.008888889f, 0.41568628f, 0.37254903f), new Vector3(0.82222223f, 1f, 0.91764706f), new Vector3(0.017777778f, 0.6627451f, 0.78431374f), new Vector3(0.04888889f, 0.5254902f, 0.85882354f), new Vector3(0f, 0.21568628f, 0.9529412f), new Vector3(0f, 0.21568628f, 0.5764706f), new Vector3(1.1333333f, 0f, 0.7058824f), new Vector3(0.6844444f, 0f, 0.3647059f), new Vector3(0.5377778f, 0.14509805f, 0.5294118f), new Vector3(1.1333333f, 0.90588236f, 0.6431373f), new Vector3(0.8711111f, 0.6f, 0.09803922f), new Vector3(0.71555555f, 0.30980393f, 0.09019608f), new Vector3(0.38666666f, 0.105882354f, 0.003921569f), new Vector3(1.1333333f, 1f, 1f), new Vector3(0.81333333f, 0.7137255f, 0.69803923f), new Vector3(0f, 0f, 0f) };
            this.mBucketColors = new Vector3[] { new Vector3(1.1333333f, 0.38039216f, 0.3254902f), new Vector3(1.1333333f, 0f, 0f), new Vector3(0.69777775f, 0f, 0.14509805f), new Vector3(1.1333333f, 0.94509804f, 0f), new Vector3(1.1333333f, 0.80784315f, 0f), new Vector3(1.0666667f, 0.60784316f, 0.11372549f), new Vector3(0.6888889f, 0.92156863f, 0f), new Vector3(0.057777777f, 0.7019608f, 0f), new Vector3(0.008888889f, 0.41568628f, 0.37254903f), new Vector3(0.82222223f, 1f, 0.91764706f), new Vector3(0.017777778f, 0.6627451f, 0.78431374f), new Vector3(0.04888889f, 0.5254902f, 0.85882354f), new Vector3(0f, 0.21568628f, 0.9529412f), new Vector3(0f, 0.21568628f, 0.5764706f), new Vector3(1.1333333f, 0f, 0.7058824f), new Vector3(0.6844444f, 0f, 0.3647059f), new Vector3(0.5377778f, 0.14509805f, 0.5294118f), new Vector3(1.1333333f, 0.90588236f, 0.6431373f), new Vector3(0.8711111f, 0.6f, 0.09803922f), new Vector3(0.71555555f, 0.30980393f, 0.09019608f), new Vector3(0.38666666f, 0.105882354f, 0.003921569f), new Vector3(1.1333333f, 1f, 1f), new Vector3(0.81333333f, 0.7137255f, 0.69803923f), new Vector3(0f, 0f, 0f) };
            this.mStickerIconNames = new string[] { "sticker_01", "sticker_02", "sticker_03", "sticker_04", "sticker_05", "sticker_06", "sticker_07", "sticker_08", "sticker_09", "sticker_10", "sticker_11", "sticker_12" };
            this.mCanSavePainting = false;
        }

        public bool CanSavePainting
        {
            get
            {
                return this.mCanSavePainting;
            }
            set
            {
                this.mCanSavePainting = value;
            }
        }

        public float BrushSize
        {
            get
            {
                return this.mBrushSize;
            }
            set
            {
                this.mBrushSize = value;
            }
        }

        /// <summary>
        /// No bounds check: pIndex must lie between 0 and getBrushNumber() - 1, which is 23, or the
        /// array access throws IndexOutOfRangeException.
        /// </summary>
        public Vector3 getBrushColor(int pIndex)
        {
            return this.mBrushColors[pIndex];
        }

        public int getBrushNumber()
        {
            return this.mBrushColors.Length;
        }

        /// <summary>
        /// Same range rule as getBrushColor, against the 24-entry bucket palette.
        /// </summary>
        public Vector3 getBucketColor(int pIndex)
        {
            return this.mBucketColors[pIndex];
        }

        public int getBucketNumber()
        {
            return this.mBucketColors.Length;
        }

        /// <summary>
        /// Index 0 gives "sticker_01" and index 11 gives "sticker_12"; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string getStickerIconName(int pIndex)
        {
            return this.mStickerIconNames[pIndex];
        }

        public int getStickerNumber()
        {
            return this.mStickerIconNames.Length;
        }

        /// <summary>
        /// Rebuilds the list from scratch. The backgrounds fill indices 0 to 5, and album photos,
        /// if any, start at index 6.
        /// </summary>
        private void InitPhotoStudioData()
        {
            // The backgrounds of the photo strip, in the order it shows them.
            this.listPhotoImageData = new List<TallenorAssetData>();
            for (int i = 1; i <= 6; i++)
            {
                TallenorAssetData item = new TallenorAssetData();
                item.targetCategoryType = AssetCategoryType.Photo_BgTxture;
                // The "00" format pads to two digits, so i = 1 gives "PhotoStudio/photo_bg_01" and
                // i = 6 gives "PhotoStudio/photo_bg_06".
                item.AssetsHolder.imageHolderList.Add(new TallenorAssetData.ImageHolder { imagePath = "PhotoStudio/photo_bg_" + i.ToString("00") });
                this.listPhotoImageData.Add(item);
            }
            // The album's kept photos follow, in the order they were saved.
            if (System.IO.Directory.Exists(this.PhotoAlbumPath))
            {
                // Only .png files directly inside the folder are listed; subfolders are not
                // searched.
                string[] pAlbumImages = System.IO.Directory.GetFiles(this.PhotoAlbumPath, "*.png");
                // The ordinal sort makes the order independent of how the file system returns
                // files. It compares character codes, so "photo_10.png" sorts before
                // "photo_2.png".
                Array.Sort(pAlbumImages, StringComparer.Ordinal);
                foreach (string pAlbumImage in pAlbumImages)
                {
                    this.AddPhotoAlbumImage(pAlbumImage);
                }
            }
        }

        /// <summary>The folder the photo album keeps its photos in.</summary>
        public string PhotoAlbumPath
        {
            // Built again on each read from Application.persistentDataPath, joined with
            // "PhotoAlbum" by Path.Combine using the platform's separator.
            get { return System.IO.Path.Combine(Application.persistentDataPath, "PhotoAlbum"); }
        }

        /// <summary>An album photo joins the end of the photo strip, read from its file.</summary>
        public void AddPhotoAlbumImage(string pImagePath)
        {
            // Album entries keep the file path in targetIconPaths, while backgrounds use
            // AssetsHolder.imageHolderList, so readers must pick the field that matches
            // targetCategoryType. Nothing checks for duplicates or for the file's existence, so
            // adding one path twice gives two entries.
            TallenorAssetData item = new TallenorAssetData();
            item.targetCategoryType = AssetCategoryType.Photo_AlbumImage;
            item.targetIconPaths = new string[] { pImagePath };
            this.listPhotoImageData.Add(item);
        }

        /// <summary>
        /// Plain stored index into listPhotoImageData with no range check; it starts at 0, the
        /// first background.
        /// </summary>
        public int PhotoStudioCenterImageIndex { get; set; }

        /// <summary>
        /// Reads and writes the first-visit flag for the Race scene through the injected
        /// recordStateModel, so it throws NullReferenceException before injection. It is stored
        /// apart from isFirstEnterRaceScene, and setting one does not change the other.
        /// </summary>
        public bool needGuide
        {
            get
            {
                return this.recordStateModel.firstEnterScene(GameSceneID.Race);
            }
            set
            {
                this.recordStateModel.SetFirstEnteredScene(GameSceneID.Race, value);
            }
        }

        /// <summary>
        /// Offset starts at (0, -0.36, 0, 0), Difficulty at Easy, and the material list starts
        /// empty.
        /// </summary>
        private void initRaceAnimsInfo()
        {
            this.needChangeWithTimeList = new List<Material>();
            this.Offset = new Vector4(0f, -0.36f, 0f, 0f);
            this.Difficulty = RaceDifficulty.Easy;
        }

        public RaceDifficulty Difficulty
        {
            get
            {
                return this.mDifficulty;
            }
            set
            {
                this.mDifficulty = value;
            }
        }

        /// <summary>
        /// Backed by the PlayerPrefs key "_IsFristEnterRace", spelled as it stands. The field only
        /// caches the last value; each get reloads it from PlayerPrefs.
        /// </summary>
        public bool isFirstEnterRaceScene
        {
            get
            {
                // When the key is missing, as on a fresh install, it is written as 0 first, so
                // reading the property has the side effect of creating the key and then returns
                // true.
                if (!PlayerPrefs.HasKey("_IsFristEnterRace"))
                {
                    PlayerPrefs.SetInt("_IsFristEnterRace", 0);
                }
                // Values at or below 0 count as a first entry: 0 gives true, 1 gives false, and a
                // negative value also gives true.
                this.mIsFirstEnterRaceScene = PlayerPrefs.GetInt("_IsFristEnterRace") <= 0;
                return this.mIsFirstEnterRaceScene;
            }
            set
            {
                this.mIsFirstEnterRaceScene = value;
                // Writing true stores 0 and writing false stores 1, which the getter then maps
                // back to the same boolean.
                if (value)
                {
                    PlayerPrefs.SetInt("_IsFristEnterRace", 0);
                }
                else
                {
                    PlayerPrefs.SetInt("_IsFristEnterRace", 1);
                }
            }
        }
    }
}
