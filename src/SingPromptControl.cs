/*
 * Closes this popup from its close handler, first marking in BedRoomData that the sing prompt was
 * seen and should not show.
 */
using UnityEngine;
using UnityEngine.UI;

using TabTale;
using TabTale.Zenmenia;
using P31RestKit;


public class SingPromptControl : TabTale.Zenmenia.TallenorUIPopupView {
	public Button closeBtn;

    public void onCloseClick() {
        BedRoomData.Instance.hasKnowSingPrompt = true;
        BedRoomData.Instance.showKnowSingPrompt = false;
        DisappearPopupView();
    }
}
