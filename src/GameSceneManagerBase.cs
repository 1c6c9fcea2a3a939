/*
 * Base view for a game scene. On start it caches the scene id from GameData and starts that
 * scene's looping background music. Once the main controller reports that the scene transition has
 * finished, it records scene entry and duration analytics through the plugin manager, split by
 * whether the scene is locked. For a locked scene it then polls every frame until the scene
 * unlocks and changes the duration record. PlayEnd closes the duration record and detaches the end
 * and lollipop listeners. The lollipop signal opens one popup at a time, tracked until it closes,
 * and focus loss or quit reports an app close together with the current lock state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;

public class GameSceneManagerBase : GameView
{
    /// <summary>
    /// Captured once in Start, and every handler below reads this rather than gameData; PlayEnd
    /// also uses it in place of its own argument.
    /// </summary>
    private GameSceneID curSceneId;
    /// <summary>
    /// Set only when the scene was locked at entry, so PlayEnd can stop the unlock watcher once the
    /// scene has ended.
    /// </summary>
    private Coroutine waitSceneUnlockCoro;
    /// <summary>
    /// Non-null while the lollipop popup is open; StartLollipopGameEvent uses it to refuse a second
    /// popup.
    /// </summary>
    private IModalHandle curModalHandle = null;

    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameMainController mainController { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public GamePlayerDressController dressController { get; set; }
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        gameData.endSceneSignal.AddListener(PlayEnd);
        gameData.startLollipopGameSignal.AddListener(StartLollipopGameEvent);
        gameData.playGameMusicSignal.AddListener(PlayBgMusic);
    }
    protected override void OnUnRegister()
    {
        gameData.endSceneSignal.RemoveListener(PlayEnd);
        gameData.startLollipopGameSignal.RemoveListener(StartLollipopGameEvent);
        gameData.playGameMusicSignal.RemoveListener(PlayBgMusic);

        base.OnUnRegister();
    }

    void Start()
    {   
        // Fixing the id here makes the music and analytics refer to the scene that was current
        // when this view started.
        curSceneId = gameData.currentSceneId;
        Debug.LogWarning("GameSceneManagerBase " + gameData.currentSceneId);
        // The coroutine waits for the scene transition before recording anything.
        StartCoroutine(StartSceneDurationFlurry());

        PlayBgMusic();
    }

    protected virtual void PlayEnd(GameSceneID pSceneId)
    {
        // The lock state is read at end time, so a scene that unlocked during play reports false
        // here even if it entered locked.
        if (mainController.GetSceneIsLocked(curSceneId))
        {
            if (waitSceneUnlockCoro != null)
            {
                // Stopping the watcher keeps ChangeCurSceneDurationFlurry from firing after the
                // duration record has already ended.
                StopCoroutine(waitSceneUnlockCoro);
            }
            pluginManager.EndCurSceneDurationFlurry(true, curSceneId);
        }
        else
        {
            pluginManager.EndCurSceneDurationFlurry(false, curSceneId);
        }
        // Detaching here means a repeated end signal records nothing more; the music listener
        // stays attached until OnUnRegister.
        gameData.startLollipopGameSignal.RemoveListener(StartLollipopGameEvent);
        gameData.endSceneSignal.RemoveListener(PlayEnd);
    }

    private void PlayBgMusic()
    {
        // The music layer is stopped first so tracks never overlap. Any scene id without a case
        // below, such as Party, is left with no music.
        soundManager.StopSoundLayer(SoundLayer.Music);

        switch (curSceneId)
        {
            case GameSceneID.PhotoStudio:
            case GameSceneID.Feed:
            case GameSceneID.Clinic:
            case GameSceneID.Bath:
            case GameSceneID.Bedroom:
            case GameSceneID.Dress:
                {
                    soundManager.PlaySound(new List<string>() { "activities_music" }, SoundLayer.Music, true);
                }
                break;
            case GameSceneID.Map:
            case GameSceneID.CoverPage:
                {
                    soundManager.PlaySound(new List<string>() { "map_music" }, SoundLayer.Music, true);
                }
                break;
            case GameSceneID.Park:
                {
                    soundManager.PlaySound(new List<string>() { "activities_music" }, SoundLayer.Music, true);
                }
                break;
            case GameSceneID.Race:
                {
                    soundManager.PlaySound(new List<string>() { "race_music" }, SoundLayer.Music, true);
                }
                break;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            // Only losing focus is reported; regaining focus does nothing. The lock state is taken
            // at that moment.
            pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(curSceneId), curSceneId);
        }
    }
    void OnApplicationQuit()
    {
        pluginManager.StartAppCloseFlurry(mainController.GetSceneIsLocked(curSceneId), curSceneId);
    }

    IEnumerator StartSceneDurationFlurry()
    {
        // Polling at the end of each frame keeps entry analytics from starting while a transition
        // is still running.
        while (!mainController.SceneTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        pluginManager.StartSceneEntryFlurry(mainController.GetSceneIsLocked(curSceneId), curSceneId);
        if (mainController.GetSceneIsLocked(curSceneId))
        {
            pluginManager.RecordSecondFlowSceneEntry(true, curSceneId,2);
            pluginManager.RecordSceneEntryTimesFlurry(true, curSceneId);
            pluginManager.StartCurSceneDurationFlurry(true, curSceneId);
            // The handle is kept so that PlayEnd can stop this watcher.
            waitSceneUnlockCoro = StartCoroutine(waitSceneUnlock());
        }
        else
        {
            pluginManager.RecordSecondFlowSceneEntry(false, curSceneId,2);
            pluginManager.RecordSceneEntryTimesFlurry(false, curSceneId);
            pluginManager.StartCurSceneDurationFlurry(false, curSceneId);
        }
    }
    IEnumerator waitSceneUnlock()
    {
        // The loop exits on the first frame the scene reads as unlocked; if that never happens, it
        // runs until PlayEnd stops it.
        while (mainController.GetSceneIsLocked(curSceneId))
        {
            yield return new WaitForEndOfFrame();
        }
        pluginManager.ChangeCurSceneDurationFlurry(curSceneId);
    }

    private void StartLollipopGameEvent()
    {
        // Ignored while a popup from an earlier signal is still open.
        if (curModalHandle != null)
            return;
        curModalHandle = modalityManager.Add(new AppModalHandle("Commons/Game_Lollipop_Popup", IModalMaskType.NonMasked),true);
        // Clearing the handle on close is what lets a later signal open the popup again.
        curModalHandle.CloseCompleteEvent += EndLollipopGame;
    }

    void EndLollipopGame(IModalHandle pModalHandle)
    {
        if (curModalHandle != null)
        {
            // The handler is unsubscribed before the handle is dropped, so the closed modal keeps
            // no reference to this view.
            curModalHandle.CloseCompleteEvent -= EndLollipopGame;
        }
        curModalHandle = null;
    }

    protected void EnterNextScene(GameSceneID ID)
    {
        // Lets subclasses move on to another scene by dispatching the load signal with the
        // requested id.
        loadLevelSignal.Dispatch(ID);
    }
}
