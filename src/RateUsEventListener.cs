/*
 * Rate-us button handlers. Close, later and now each play the common click sound and dispatch
 * RateUsCloseSignal, so all three have the same effect here.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class RateUsEventListener : GameView {

    [Inject]
    public RateUsCloseSignal rateUsClose { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; } 

    protected override void Awake()
    {
        base.Awake();
    }

    public void RateUsClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
        rateUsClose.Dispatch();
    }

    public void RateUsLater()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
        rateUsClose.Dispatch();
    }

    public void RateUsNow()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
        // Rating now does nothing beyond what closing does.
        rateUsClose.Dispatch();
    }
}
