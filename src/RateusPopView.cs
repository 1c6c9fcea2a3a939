/*
 * Rate-us popup view. Each of its three button ids plays the click sound, and CloseRateusPopup
 * then hides the view and dispatches RateUsCloseSignal. It listens on the shared id-button signal,
 * so ids that belong to other views fall to the default case and are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using TabTale;
using TabTale.Zenmenia;

public class RateusPopView : TallenorUIPopupView
{
    [Inject]
    public GameCommonIdButtonSignal idButtonSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public RateUsCloseSignal rateUsClose { get; set; }
   
    protected override void OnRegister()
    {
        base.OnRegister();

        idButtonSignal.AddListener(processButtonClick);
    }

	protected override void OnUnRegister ()
	{
        idButtonSignal.RemoveListener(processButtonClick);
		
		base.OnUnRegister();
	}

	private void processButtonClick (GameButtonID pButtonID)
	{
		switch(pButtonID)
		{
		case GameButtonID.RateUs_Close:
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                CloseRateusPopup();
                break;
            }
		case GameButtonID.RateUs_Later:
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                CloseRateusPopup();
                break;
            }
		case GameButtonID.RateUs_RateNow:
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                CloseRateusPopup();
                break;
            }
		default:
			break;
		}
	}

    /// <summary>
    /// Public so that other code can close the popup the same way. The signal is dispatched right
    /// after DisappearPopupView is called, without waiting on it.
    /// </summary>
    public void CloseRateusPopup()
    {
        DisappearPopupView();
        rateUsClose.Dispatch();
    }
}
