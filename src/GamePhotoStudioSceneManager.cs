using System.Collections;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// The PhotoStudio scene's manager: it sets the current scene, shows the picture backgrounds when
/// the scene starts, hands the finger's drag on to the background strip, and has the methods the
/// scene's buttons call: the background kind and the shutter.
/// </summary>
public class GamePhotoStudioSceneManager : GameSceneManagerBase
{
    [Inject]
    public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }
    [Inject]
    public PhotoStudioBgImageMoveSignal bgImageMoveSignal { get; set; }
    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    private Vector2 mLastDragPos;

    protected override void OnRegister()
    {
        base.OnRegister();
        dragGestureSignal.AddListener(ProcessDragGesture);
        gameData.currentSceneId = GameSceneID.PhotoStudio;
        StartCoroutine(ShowBackgrounds());
    }

    protected override void OnUnRegister()
    {
        dragGestureSignal.RemoveListener(ProcessDragGesture);
        base.OnUnRegister();
    }

    private IEnumerator ShowBackgrounds()
    {
        // The strip's slots are all in once the scene's transition has ended.
        while (!mainController.SceneTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        initBgImageSignal.Dispatch(PhotoBgType.ImageBg, false);
    }

    /// <summary>A button's background kind, as PhotoBgType: 0 pictures, 1 front camera, 2 back camera.</summary>
    public void ChooseBgType(int pType)
    {
        initBgImageSignal.Dispatch((PhotoBgType)pType, true);
    }

    /// <summary>The shutter: the photo popup captures the screen while time is paused.</summary>
    public void TakePhoto()
    {
        pluginManager.PauseTimeWhenTakeScreenShot = true;
        modalityManager.Add(new AppModalHandle("PhotoStudio/PhotoStudio_Photo", IModalMaskType.Masked), true);
    }

    /// <summary>While the drag goes the strip gets the move since the last one; at its end, the whole move.</summary>
    private void ProcessDragGesture(DragGesture pGesture)
    {
        if (pGesture.Phase == ContinuousGesturePhase.Ended)
        {
            bgImageMoveSignal.Dispatch(pGesture.Position - pGesture.StartPosition, true);
            return;
        }
        if (pGesture.Phase == ContinuousGesturePhase.Started)
        {
            mLastDragPos = pGesture.StartPosition;
        }
        bgImageMoveSignal.Dispatch(pGesture.Position - mLastDragPos, false);
        mLastDragPos = pGesture.Position;
    }
}
