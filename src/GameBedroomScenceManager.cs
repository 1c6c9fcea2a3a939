/*
 * Runs the bedroom scene. On register it subscribes handlers to game-wide and BedRoomData signals,
 * turns off multi-touch and starts InitCharacter. That coroutine hides the dressed character,
 * builds a separate enlarged character, then creates five tool props placed on that character's
 * transform. Most handlers turn incoming signals into animation plays on the character or a prop,
 * or into showing and hiding the right tool panel, the head tap area and the guide hand. The prop
 * objects and animators stay null until InitCharacter creates them. OnUnRegister must undo every
 * subscription, and PlayEnd restores the original character and resets the BedRoomData fields.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TabTale;
using TabTale.Zenmenia;

public class GameBedroomScenceManager : GameSceneManagerBase
{
    /// <summary>
    /// Holds the Input.multiTouchEnabled value from before OnRegister turned it off, so
    /// OnUnRegister can restore it.
    /// </summary>
    private bool allMultiTouch = false;
    /// <summary>
    /// Local scale the new character had before InitCharacter enlarged it to 1.15; PlayEnd writes
    /// it back.
    /// </summary>
    private Vector3 recordScale;
    /// <summary>
    /// 切换一个主角对象
    /// </summary>
    /// 
    private GameCharacterController mainCharacterController;

    /// <summary>
    /// InitCharacter gives this controller to the character's Animator and PlayEnd clears it, so
    /// every Body animation name sent through bedRoomPlayAnimation must be a state in it.
    /// </summary>
    public RuntimeAnimatorController animatorController;
    /// <summary>
    /// BedRoomEntry场景下的枕头动画
    /// </summary>
    public Animator pillowAnimator;

    /// <summary>
    /// 使用当前工具的时候, 主角的动画
    /// </summary>
    private Animator characterAnimator;
    /// <summary>
    /// 需要播放动画的奶嘴
    /// </summary>
    private Animator pacifierAnimator;
    /// <summary>
    /// 需要播放动画的收音机
    /// </summary>
    private Animator radioAnimator;
    /// <summary>
    /// 需要播放动画的书
    /// </summary>
    private Animator bookAnimator;
    /// <summary>
    /// 需要播放动画的小熊
    /// </summary>
    private Animator bearAnimator;

    /// <summary>
    /// 奶瓶
    /// </summary>
    private Animation bottleAnimator;

    /// <summary>
    /// Tool panel slid by LeanTween: x 4 is the shown position used by showRightUiBar, x 146 the
    /// hidden one used by hideRightUIBar.
    /// </summary>
    public RectTransform rightBarRect;

    /// <summary>
    /// 奶嘴
    /// </summary>
    private GameObject bedRoomPacifier;
    /// <summary>
    /// 小熊
    /// </summary>
    private GameObject bedRoomBear;
    /// <summary>
    /// 收音机
    /// </summary>
    private GameObject bedRoomRadio;
    /// <summary>
    /// 书
    /// </summary>
    private GameObject bedRoomBook;
    /// <summary>
    /// 奶瓶
    /// </summary>
    private GameObject bedRoomBottle;

    /// <summary>
    /// 开始游戏之前换装备状态栏的状态
    /// </summary>
    private bool recordStatus = false;

    /// <summary>
    /// Hidden in OnRegister; onMoodGoodHandler is the only place in this class that shows it.
    /// </summary>
    public GameLoadLevelButtonView nextButton;

    /// <summary>
    /// Clicks go to onHeadHitAreaHandler; the showBedRoomHitHeadArea signal shows or hides it, and
    /// a completed tap streak hides it.
    /// </summary>
    public CUIBaseButton headHitArea;
    /// <summary>
    /// Time of the previous head tap, compared with Time.time to decide whether a tap continues the
    /// streak.
    /// </summary>
    private float lastHitHeadTime = 0f;
    /// <summary>
    /// Quick taps counted after the first one in the current streak; three triggers the fall
    /// animation.
    /// </summary>
    private int hasHitHeadCount = 0;

    /// <summary>
    /// Guide hand and target circle, both positioned by onBedroomShowGuideHandler.
    /// </summary>
    public BedroomTipsHandControl tipsHandControl;
    public Image circle_tips;

    /// <summary>
    /// InitCharacter dispatches this with false once every prop has been built.
    /// </summary>
    [Inject]
    public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

    /// <summary>
    /// Every AddListener here has a matching RemoveListener in OnUnRegister, so a new subscription
    /// here needs its removal added there as well.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();
        gameData.playAnimSignal.AddListener(ProcessPlayAnimEvent);
        gameData.MoodBadSignal.AddListener(onMoodBadHandler);
        gameData.MoodGoodSignal.AddListener(onMoodGoodHandler);
        gameData.lollipopDragSuccessSignal.AddListener(onLollipopDragSuccessHandler);
        gameData.moodValueBelowHalfSignal.AddListener(onMoodValueBelowHalfSignalHandler);
        gameData.startDragLollipopSignal.AddListener(onStartDragLollipopSignalHandler);
        gameData.endDragLollipopSignal.AddListener(onEndDragLollipopSignalHandler);
        gameData.FeedMiniGameOverSignal.AddListener(ProcessMiniGameFinished);

        BedRoomData.Instance.bedRoomPlayAnimation.AddListener(onBedRoomPlayAnimationHandler);
        BedRoomData.Instance.bedRoomToolsAnimationEnd.AddListener(onBedRoomToolsAnimationEndHandler);
        BedRoomData.Instance.bedRoomUseTool.AddListener(onBedRoomUseToolHandler);
        BedRoomData.Instance.bedRoomUseToolFinish.AddListener(onBedRoomUseToolFinishHandler);
        BedRoomData.Instance.bedRoomToggleRightPanel.AddListener(onBedRoomToggleRightPanelHandler);
        BedRoomData.Instance.bedroomRequestMoodValue.AddListener(onBedroomRequestMoodValueHandler);
        BedRoomData.Instance.bedroomLollipopEnd.AddListener(onBedroomLollipopEndHandler);

        BedRoomData.Instance.unLikeToolChangeColor.AddListener(onUnLikeToolChangeColorHandler);

        BedRoomData.Instance.showBedRoomHitHeadArea.AddListener(onShowBedRoomHitHeadArea);
        BedRoomData.Instance.showBedroomBreakScreen.AddListener(onShowBedroomBreakScreen);
        BedRoomData.Instance.showBedroomClearScreen.AddListener(onShowBedroomClearScreen);

        BedRoomData.Instance.bedroomShowGuide.AddListener(onBedroomShowGuideHandler);


        headHitArea.onClick = onHeadHitAreaHandler;

        gameData.currentSceneId = GameSceneID.Bedroom;

        // Saved before it is overwritten so that OnUnRegister can put the old value back.
        allMultiTouch = Input.multiTouchEnabled;        
        Input.multiTouchEnabled = false;

        // The coroutine runs over several frames, so signals handled before it finishes see null
        // props and a null characterAnimator.
        StartCoroutine(InitCharacter());
        nextButton.gameObject.SetActive(false);
        if (pillowAnimator != null)
        {
            // Normalized time 1 jumps to the end of the get-up state, so the pillow starts in that
            // state's final pose rather than playing it.
            pillowAnimator.Play(BedRoomData.BED_PILLOW_GET_UP, 0, 1f);
        }
    }

    protected override void OnUnRegister()
    {
        // Multi-touch is restored first, before the listeners are removed and the base
        // unregisters.
        Input.multiTouchEnabled = allMultiTouch;
        
        gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
        gameData.MoodBadSignal.RemoveListener(onMoodBadHandler);
        gameData.MoodGoodSignal.RemoveListener(onMoodGoodHandler);
        gameData.lollipopDragSuccessSignal.RemoveListener(onLollipopDragSuccessHandler);
        gameData.moodValueBelowHalfSignal.RemoveListener(onMoodValueBelowHalfSignalHandler);
        gameData.startDragLollipopSignal.RemoveListener(onStartDragLollipopSignalHandler);
        gameData.endDragLollipopSignal.RemoveListener(onEndDragLollipopSignalHandler);
        gameData.FeedMiniGameOverSignal.RemoveListener(ProcessMiniGameFinished);

        BedRoomData.Instance.bedRoomPlayAnimation.RemoveListener(onBedRoomPlayAnimationHandler);
        BedRoomData.Instance.bedRoomToolsAnimationEnd.RemoveListener(onBedRoomToolsAnimationEndHandler);
        BedRoomData.Instance.bedRoomUseTool.RemoveListener(onBedRoomUseToolHandler);
        BedRoomData.Instance.bedRoomUseToolFinish.RemoveListener(onBedRoomUseToolFinishHandler);
        BedRoomData.Instance.bedRoomToggleRightPanel.RemoveListener(onBedRoomToggleRightPanelHandler);
        BedRoomData.Instance.bedroomRequestMoodValue.RemoveListener(onBedroomRequestMoodValueHandler);
        BedRoomData.Instance.bedroomLollipopEnd.RemoveListener(onBedroomLollipopEndHandler);

        BedRoomData.Instance.unLikeToolChangeColor.RemoveListener(onUnLikeToolChangeColorHandler);

        BedRoomData.Instance.showBedRoomHitHeadArea.RemoveListener(onShowBedRoomHitHeadArea);
        BedRoomData.Instance.showBedroomBreakScreen.RemoveListener(onShowBedroomBreakScreen);
        BedRoomData.Instance.showBedroomClearScreen.RemoveListener(onShowBedroomClearScreen);

        BedRoomData.Instance.bedroomShowGuide.RemoveListener(onBedroomShowGuideHandler);

        // Detaches the click delegate set in OnRegister.
        headHitArea.onClick = null;

        base.OnUnRegister();
    }

    /// <summary>
    /// Records and hides the existing character, then creates and dresses a new one. It polls until
    /// its clothes are ready and instantiates the prop prefabs from Resources. It then waits for
    /// the scene transition plus half a second before starting mood auto-reduction.
    /// </summary>
    private IEnumerator InitCharacter()
    {
		// If there is no existing character, recordStatus keeps its default false, which PlayEnd
		// uses when restoring visibility.
		if (dressController.mCharacterTrans != null) {
			recordStatus = dressController.mCharacterTrans.gameObject.activeSelf;
			dressController.mCharacterTrans.gameObject.SetActive(false);
		}
		// PlayEnd later points dressController's current character and controller back to the
		// original pair.
		mainCharacterController = dressController.CreateNewCharacterTrans("bathCharacter", DressPersonType.tallenor, 0);
        recordScale = mainCharacterController.mCharacterTrans.localScale;
        // The scale of 1.15, the -6 degree tilt about x and the offset are copied onto every prop
        // below, so props and character share one placement.
        mainCharacterController.mCharacterTrans.localScale = Vector3.one * 1.15f;
        mainCharacterController.mCharacterTrans.localEulerAngles = new Vector3(-6f, 0, 0);
        mainCharacterController.mCharacterTrans.localPosition = new Vector3(-0.09f, 0.211f, 0.21f);

        string[] pAllBasicDress = gameData.GameDesignDressInfos(gameData.curRole);

        // Applies each design dress item for gameData.curRole; an empty array leaves the character
        // with only the nightgown requested below.
        for (int i = 0; i < pAllBasicDress.Length; i++)
        {
            mainCharacterController.RequestNewClothByDesign(pAllBasicDress[i], false);
        }
        //获取主角身上的动画组件，用于设置动画
        characterAnimator = mainCharacterController.GetComponent<Animator>();
        characterAnimator.runtimeAnimatorController = animatorController;
        dressController.mCurCharacterController.RequestNewClothByDesign("Bedgown_001_1", false);
        // Checked once per frame; if the clothes never report ready, the props are never created
        // and mood auto-reduction is never enabled here.
        while (!mainCharacterController.IsAllClothReady)
        {
            yield return new WaitForEndOfFrame();
        }
        // Each prop is instantiated without a parent, so its local transform equals its world
        // transform, and it copies the character's scale, rotation and position so its animation
        // lines up with the body. Props start inactive and are shown by
        // onBedRoomPlayAnimationHandler.
        GameObject go = Resources.Load("BedRoomPacifier", typeof(GameObject)) as GameObject;
        bedRoomPacifier = Instantiate(go);
        bedRoomPacifier.transform.localScale = mainCharacterController.mCharacterTrans.localScale;
        bedRoomPacifier.transform.localEulerAngles = mainCharacterController.mCharacterTrans.localEulerAngles;
        bedRoomPacifier.transform.localPosition = mainCharacterController.mCharacterTrans.localPosition;
        pacifierAnimator = bedRoomPacifier.GetComponentInChildren<Animator>();
        bedRoomPacifier.gameObject.SetActive(false);

        go = Resources.Load("BedRoomBear", typeof(GameObject)) as GameObject;
        bedRoomBear = Instantiate(go);
        bedRoomBear.transform.localScale = mainCharacterController.mCharacterTrans.localScale;
        bedRoomBear.transform.localEulerAngles = mainCharacterController.mCharacterTrans.localEulerAngles;
        bedRoomBear.transform.localPosition = mainCharacterController.mCharacterTrans.localPosition;
        bearAnimator = bedRoomBear.GetComponentInChildren<Animator>();
        bedRoomBear.gameObject.SetActive(false);

        go = Resources.Load("BedRoomRadio", typeof(GameObject)) as GameObject;
        bedRoomRadio = Instantiate(go);
        bedRoomRadio.transform.localScale = mainCharacterController.mCharacterTrans.localScale;
        bedRoomRadio.transform.localEulerAngles = mainCharacterController.mCharacterTrans.localEulerAngles;
        bedRoomRadio.transform.localPosition = mainCharacterController.mCharacterTrans.localPosition;
        radioAnimator = bedRoomRadio.GetComponentInChildren<Animator>();
        bedRoomRadio.gameObject.SetActive(false);

        go = Resources.Load("BedRoomBook", typeof(GameObject)) as GameObject;
        bedRoomBook = Instantiate(go);
        bedRoomBook.transform.localScale = mainCharacterController.mCharacterTrans.localScale;
        bedRoomBook.transform.localEulerAngles = mainCharacterController.mCharacterTrans.localEulerAngles;
        bedRoomBook.transform.localPosition = mainCharacterController.mCharacterTrans.localPosition;
        bookAnimator = bedRoomBook.GetComponentInChildren<Animator>();

        go = Resources.Load("BedRoomBottle", typeof(GameObject)) as GameObject;
        bedRoomBottle = Instantiate(go);
        bedRoomBottle.transform.localScale = mainCharacterController.mCharacterTrans.localScale;
        bedRoomBottle.transform.localEulerAngles = mainCharacterController.mCharacterTrans.localEulerAngles;
        bedRoomBottle.transform.localPosition = mainCharacterController.mCharacterTrans.localPosition;
        // The bottle uses a legacy Animation component, so onBedRoomPlayAnimationHandler plays it
        // by clip name instead of by Animator state.
        bottleAnimator = bedRoomBottle.GetComponentInChildren<Animation>();
        bedRoomBottle.gameObject.SetActive(false);

        delayLoadLevelSignal.Dispatch(false);

        // Waiting for the transition and an extra 0.5 seconds keeps the mood from starting to drop
        // while the scene is still coming in.
        while (!mainController.SceneTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.5f);
        gameData.EnableMoodAutoReduceSignal.Dispatch(true);
    }

    /// <summary>
    /// Undoes InitCharacter's changes to the dress controller and character and resets the
    /// BedRoomData flags, so the next visit to the bedroom starts from a clean state.
    /// </summary>
    protected override void PlayEnd(GameSceneID pSceneId)
    {
		dressController.mCurCharacterTrans = dressController.mCharacterTrans;
		dressController.mCurCharacterController = dressController.mCharacterController;
		// Restores the visibility recorded in InitCharacter.
		if (dressController.mCharacterTrans != null) {		
			dressController.mCharacterTrans.gameObject.SetActive (recordStatus);
		}
        // Skipped when InitCharacter never created the character, which also means
        // characterAnimator was never set.
        if (mainCharacterController != null)
        {
            mainCharacterController.mCharacterTrans.localScale = recordScale;
            characterAnimator.runtimeAnimatorController = null;
        }
        mainCharacterController = null;

        BedRoomData.Instance.currentUseToolType = BedRoomToolType.None;
        BedRoomData.Instance.currentWant = null;
        BedRoomData.Instance.inListenToTheRadio = false;
        BedRoomData.Instance.inClearScreen = false;
        BedRoomData.Instance.moodAddValue = 0f;
        BedRoomData.Instance.hasKnowSingPrompt = false;
        BedRoomData.Instance.showKnowSingPrompt = false;
        BedRoomData.Instance.androidHasKnowSingPrompt = false;
        BedRoomData.Instance.inPlayRadioMusic = false;

        // Removes the close handler of a clean-screen popup that is still open, so
        // ProcessCleanScreenFinished does not run after the scene has ended.
        if (curAppModalHandle != null)
        {
            curAppModalHandle.CloseCompleteEvent -= ProcessCleanScreenFinished;
            curAppModalHandle = null;
        }
        // Stops the mood reduction that InitCharacter and the panel handlers turn on.
        gameData.EnableMoodAutoReduceSignal.Dispatch(false);
        base.PlayEnd(pSceneId);
    }

    /// <summary>
    /// Only the "EatLolipop" state, spelled as it arrives, is mapped to the Body lollipop
    /// animation; any other string is ignored.
    /// </summary>
    private void ProcessPlayAnimEvent(string pAnimState)
    {
        switch (pAnimState)
        {
            case "EatLolipop":
                {
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_EAT_LOLLIPOP);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Hiding the panel also sends bedRoomShowTool with None. The guide is hidden with a
    /// two-element array because onBedroomShowGuideHandler reads ps[0] and ps[1] even when hiding.
    /// </summary>
    private void onMoodBadHandler()
    {
        hideRightUIBar();
        gameData.startLollipopGameSignal.Dispatch();
        BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(false);
        BedRoomData.Instance.bedroomShowGuide.Dispatch(false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
    }

    private void onMoodGoodHandler()
    {
        nextButton.gameObject.SetActive(true);
    }

    private void onLollipopDragSuccessHandler()
    {
        // Each successful lollipop drag asks for a mood increase of 0.5.
        gameData.StartMoodAddSignal.Dispatch(0.5f);
    }

    private void onMoodValueBelowHalfSignalHandler()
    {
        BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
    }

    private void onStartDragLollipopSignalHandler()
    {
        BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_STANDBY_2);
    }

    /// <summary>
    /// Picks a body reaction by mood band: exactly 0 cries, (0, 0.25) screams, [0.25, 0.5) speaks,
    /// and anything else, including 0.5 and above or a negative value, plays standby. For example,
    /// 0.3 plays speak.
    /// </summary>
    private void onEndDragLollipopSignalHandler()
    {
        if (gameData.curMoodValue == 0)
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_CRY);
        }
        else if (gameData.curMoodValue > 0f && gameData.curMoodValue < 0.25f)
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_SCREAM);
        }
        else if (gameData.curMoodValue >= 0.25f && gameData.curMoodValue < 0.5f)
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
        }
        else
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_STANDBY);
        }
    }

    /// <summary>
    /// Only Milk is handled; it brings up the feeding bottle tool, and other food types do nothing.
    /// </summary>
    private void ProcessMiniGameFinished(FeedFoodType pType)
    {
        switch (pType)
        {
            case FeedFoodType.Milk:
                {
                    BedRoomData.Instance.bedRoomShowTool.Dispatch(BedRoomToolType.FeedingBottle);
                    break;
                }
        }
    }

    /// <summary>
    /// Play(name, 0, 0f) restarts the named state from its beginning on layer 0. Every prop case
    /// activates its object before playing. Pacifier, radio and book skip the play when the
    /// animator is missing or the name is null or empty, so such a dispatch only shows the prop.
    /// Bear and bottle play without these checks.
    /// </summary>
    private void onBedRoomPlayAnimationHandler(BedRoomAnimationAvatar avatarType, string aniName)
    {
        switch (avatarType)
        {
            case BedRoomAnimationAvatar.Body:
                {
                    // Body dispatches that arrive before InitCharacter has set the animator are
                    // dropped.
                    if (characterAnimator == null)
                    {
                        return;
                    }
                    characterAnimator.Play(aniName, 0, 0f);
                    break;
                }
            case BedRoomAnimationAvatar.Pillow:
                {
                    if (pillowAnimator != null)
                    {
                        pillowAnimator.Play(aniName, 0, 0f);
                    }
                    break;
                }
            case BedRoomAnimationAvatar.Pacifier:
                {
                    bedRoomPacifier.gameObject.SetActive(true);
                    if (pacifierAnimator != null)
                    {
                        if (aniName != null && aniName != string.Empty)
                        {
                            pacifierAnimator.Play(aniName, 0, 0f);
                        }
                    }
                    break;
                }
            case BedRoomAnimationAvatar.Bear:
                {
                    bedRoomBear.gameObject.SetActive(true);
                    bearAnimator.Play(aniName, 0, 0f);
                    break;
                }
            case BedRoomAnimationAvatar.Radio:
                {
                    bedRoomRadio.gameObject.SetActive(true);
                    if (radioAnimator != null)
                    {
                        if (aniName != null && aniName != string.Empty)
                        {
                            radioAnimator.Play(aniName, 0, 0f);
                            // Particles run only during the play-loop state; any other radio
                            // animation stops them. The first ParticleSystem under the radio
                            // animator's object is used.
                            if (aniName == BedRoomData.BED_RADIO_PLAY_LOOP)
                            {
                                radioAnimator.GetComponentInChildren<ParticleSystem>().Play();
                            }
                            else
                            {
                                radioAnimator.GetComponentInChildren<ParticleSystem>().Stop();
                            }
                        }
                    }
                    break;
                }
            case BedRoomAnimationAvatar.Book:
                {
                    bedRoomBook.gameObject.SetActive(true);
                    if (bookAnimator != null)
                    {
                        if (aniName != null && aniName != string.Empty)
                        {
                            bookAnimator.Play(aniName, 0, 0f);
                        }
                    }
                    break;
                }
            case BedRoomAnimationAvatar.Bottle:
                {
                    bedRoomBottle.gameObject.SetActive(true);
                    bottleAnimator.Play(aniName);
                    break;
                }
        }
    }

    /// <summary>
    /// Only the pacifier hides itself when its animation ends; the other props stay visible until
    /// showRightUiBar or onBedRoomUseToolFinishHandler hides them.
    /// </summary>
    private void onBedRoomToolsAnimationEndHandler(BedRoomAnimationAvatar type)
    {
        switch (type)
        {
            case BedRoomAnimationAvatar.Pacifier:
                {
                    bedRoomPacifier.gameObject.SetActive(false);
                    break;
                }
        }
    }

    /// <summary>
    /// On success, selectIndex is appended to a fixed prefix to pick the texture. For example, 2
    /// loads ".../bedroom_nipple_002". GetComponentInChildren is passed true so it also finds
    /// renderers on inactive props.
    /// </summary>
    private void onBedRoomUseToolHandler(BedRoomToolType type, bool success, int selectIndex)
    {
        switch (type)
        {
            case BedRoomToolType.Pacifier:
                {
                    if (success)
                    {
                        MeshRenderer renderer = bedRoomPacifier.GetComponentInChildren<MeshRenderer>(true);
                        renderer.material.mainTexture = Resources.Load("bedroomItemsTextures/nipple/bedroom_nipple_00" + selectIndex,
                            typeof(Texture)) as Texture;
                    }
                    break;
                }
            case BedRoomToolType.BabyBear:
                {
                    if (success)
                    {
                        SkinnedMeshRenderer renderer = bedRoomBear.GetComponentInChildren<SkinnedMeshRenderer>(true);
                        renderer.material.mainTexture = Resources.Load("bedroomItemsTextures/bear/bedroom_teddy_bear_00" + selectIndex,
                            typeof(Texture)) as Texture;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Hides the book and bottle, and showRightUiBar then deactivates every prop as well.
    /// </summary>
    private void onBedRoomUseToolFinishHandler()
    {
        if (bedRoomBook != null && bedRoomBook.activeSelf)
        {
            bedRoomBook.gameObject.SetActive(false);
        }
        if (bedRoomBottle != null && bedRoomBottle.activeSelf)
        {
            bedRoomBottle.gameObject.SetActive(false);
        }
        showRightUiBar();
    }

    private void onBedRoomToggleRightPanelHandler(bool b)
    {
        if (b)
        {
            showRightUiBar();
        }
        else
        {
            hideRightUIBar();
        }
    }

    /// <summary>
    /// Answers the mood request by dispatching the current mood value on bedroomResponseMoodValue.
    /// </summary>
    private void onBedroomRequestMoodValueHandler()
    {
        BedRoomData.Instance.bedroomResponseMoodValue.Dispatch(gameData.curMoodValue);
    }

    private void onBedroomLollipopEndHandler()
    {
        // Enables auto-reduction only when it is not already running; showRightUiBar below makes
        // the same check.
        if (!gameData.isProcessingAutoReduce)
        {
            gameData.EnableMoodAutoReduceSignal.Dispatch(true);
        }
        
        showRightUiBar();
    }

    /// <summary>
    /// Applies the colour index as if the tool had been used successfully, reusing the texture swap
    /// in onBedRoomUseToolHandler.
    /// </summary>
    private void onUnLikeToolChangeColorHandler(BedRoomToolType type, int index)
    {
        onBedRoomUseToolHandler(type, true, index);
    }

    /// <summary>
    /// 隐藏右侧经验面板
    /// </summary>
    private void hideRightUIBar()
    {
        // Deselects any shown tool first, then slides the panel out to x 146 over 0.4 seconds.
        BedRoomData.Instance.bedRoomShowTool.Dispatch(BedRoomToolType.None);
        LeanTween.move(rightBarRect, new Vector3(146f, 0, 0), 0.4f).setEase(LeanTweenType.easeInBack);
    }
    
    /// <summary>
    /// 当右侧有一些功能的时候, 显示右侧的面板
    /// </summary>
    private void showRightUiBar()
    {
        // Slides the panel in over 0.4 seconds, hides all props, restores the looping background
        // track when needed, clears the current tool and turns auto-reduction back on if it is
        // off.
        LeanTween.move(rightBarRect, new Vector3(4f, 0, 0), 0.4f).setEase(LeanTweenType.easeOutBack);
        if (bedRoomPacifier != null)
        {
            bedRoomPacifier.gameObject.SetActive(false);
        }
        if (bedRoomBear != null)
        {
            bedRoomBear.gameObject.SetActive(false);
        }
        if (bedRoomRadio != null)
        {
            bedRoomRadio.gameObject.SetActive(false);
        }
        if (bedRoomBook != null)
        {
            bedRoomBook.gameObject.SetActive(false);
        }
        if (bedRoomBottle != null)
        {
            bedRoomBottle.gameObject.SetActive(false);
        }
        // The radio always takes over the music, and the book does so unless inBookPlayBgMusic is
        // set, so leaving either restarts "activities_music" on the Music layer.
        if (BedRoomData.Instance.currentUseToolType == BedRoomToolType.Radio ||
            (BedRoomData.Instance.currentUseToolType == BedRoomToolType.Book && !BedRoomData.Instance.inBookPlayBgMusic))
        {
            soundManager.PlaySound(new List<string>() { "activities_music" }, SoundLayer.Music, true);
        }
        BedRoomData.Instance.currentUseToolType = BedRoomToolType.None;
        if (!gameData.isProcessingAutoReduce)
        {
            gameData.EnableMoodAutoReduceSignal.Dispatch(true);
        }
    }
    
    private void onHeadHitAreaHandler(CUIBaseButton btn)
    {
        // A tap within 1 second of the previous tap adds to the streak; a slower one starts a new
        // streak. Because the streak starts at 0, the fall animation comes on the fourth quick tap,
        // counting the first one.
        if (Time.time - lastHitHeadTime < 1)
        {
            hasHitHeadCount++;
        }
        else
        {
            hasHitHeadCount = 0;
        }
        lastHitHeadTime = Time.time;
        // Clearing lastHitHeadTime to 0 makes the next tap start a fresh streak, because Time.time
        // minus 0 is at least 1 once the first second has passed.
        if (hasHitHeadCount >= 3)
        {
            hasHitHeadCount = 0;
            lastHitHeadTime = 0;
            // Below half mood, the variants ending in _1 are used for both the fall and the plain
            // tap reactions.
            if (gameData.curMoodValue < 0.5f)
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_TAP_FALL_DOWN_1);
            }
            else
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_TAP_FALL_DOWN);
            }
            // The area stays hidden until showBedRoomHitHeadArea is dispatched with true.
            headHitArea.gameObject.SetActive(false);
        }
        else
        {
            if (gameData.curMoodValue < 0.5f)
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_TAP_HEAD_1);
            }
            else
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_TAP_HEAD);
            }
        }
        
    }
    private void onShowBedRoomHitHeadArea(bool b)
    {
        headHitArea.gameObject.SetActive(b);
    }

    private void onShowBedroomBreakScreen()
    {
        // The break-screen handle is not kept, so nothing in this class reacts when that popup
        // closes.
        modalityManager.Add(new AppModalHandle("Kitchen/Feed_BreakScreen_Popup", IModalMaskType.NonMasked), true, false);
    }

    /// <summary>
    /// Set only while a clean-screen popup is open; cleared by ProcessCleanScreenFinished or
    /// PlayEnd.
    /// </summary>
    private IModalHandle curAppModalHandle;
    private void onShowBedroomClearScreen()
    {
        // Opens the popup, listens for its close, and tells the clean-screen game that the food is
        // Milk.
        curAppModalHandle = modalityManager.Add(new AppModalHandle("Kitchen/Feed_CleanScreen_Popup", IModalMaskType.NonMasked), true, false);
        curAppModalHandle.CloseCompleteEvent += ProcessCleanScreenFinished;
        gameData.initCleanScreenFoodSignal.Dispatch(FeedFoodType.Milk);
    }

    /// <summary>
    /// Runs when the clean-screen popup closes. It unsubscribes, clears inClearScreen, enables tool
    /// dragging and dispatches bedRoomUseToolFinish, which this class also handles through
    /// onBedRoomUseToolFinishHandler, bringing the panel back.
    /// </summary>
    private void ProcessCleanScreenFinished(IModalHandle pModalHandle)
    {
        if (curAppModalHandle != null)
        {
            curAppModalHandle.CloseCompleteEvent -= ProcessCleanScreenFinished;
            curAppModalHandle = null;
        }
        BedRoomData.Instance.inClearScreen = false;
        BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch(true);
        BedRoomData.Instance.bedRoomUseToolFinish.Dispatch();
    }

    private void onBedroomShowGuideHandler(bool isShow, Vector2[] ps, bool isMove, bool showTarget)
    {
        // ps must hold at least two points, since both are read before isShow is checked, even
        // when hiding.
        Vector2 p1 = ps[0];
        Vector2 p2 = ps[1];
        if (!isShow)
        {
            tipsHandControl.gameObject.SetActive(false);
            circle_tips.gameObject.SetActive(false);
        }
        else
        {
            tipsHandControl.gameObject.SetActive(true);

            tipsHandControl.isMove = isMove;

            Color c = Color.white;

            // A still hint places the hand at p1 with showHandMove set; a moving hint asks
            // tipsHandControl to move from p1 to p2. The colour is reset to white in both cases.
            if (!isMove)
            {
                tipsHandControl.img.color = c;
                tipsHandControl.showHandMove = true;
                tipsHandControl.rect.anchoredPosition = p1;
            }
            else
            {
                tipsHandControl.img.color = c;
                tipsHandControl.move(p1, p2);
            }

            // The target circle is placed at p2; when showTarget is false it keeps its previous
            // visibility.
            if (showTarget)
            {
                circle_tips.gameObject.SetActive(true);
                circle_tips.GetComponent<RectTransform>().anchoredPosition = p2;
            }
        }
    }

}
