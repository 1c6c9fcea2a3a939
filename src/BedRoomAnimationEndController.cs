/*
 * Animator state callbacks that turn bedroom animation milestones into signals on the shared
 * BedRoomData instance. Each behaviour is attached to an Animator state and acts only when that
 * state's name matches its inspector-set animationName. It then switches on the name to choose
 * which signals to dispatch. The end controller reacts when a state is left after playing through,
 * the once-end controller reacts a single time per visit while the state is still running, and the
 * start controller reacts on entry.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class BedRoomAnimationEndController : StateMachineBehaviour {
	public string animationName = string.Empty;
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit(animator, stateInfo, layerIndex);

		// normalizedTime reaches 1 only after one full pass, so a state cut short by a transition
		// dispatches nothing.
		if (stateInfo.normalizedTime >= 1 && stateInfo.IsName(animationName)) {
			switch (animationName) {	
				case "bedroom_get_up_1":
					BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio, BedRoomData.BED_RADIO_SET);
					BedRoomData.Instance.bedroomStopSoundLayer.Dispatch(TabTale.SoundLayer.Main);
					break;
				case "common_refused_things":
					BedRoomData.Instance.bedRoomShowWantPop.Dispatch(1);
					break;
				case "common_want _things":
					BedRoomData.Instance.bedRoomShowWantPop.Dispatch(2);
					break;
				case "common_smile01":	
					BedRoomData.Instance.bedroomLollipopEnd.Dispatch();
					break;

			}
		}
	}
}

public class BedRoomAnimationOnceEndController : StateMachineBehaviour {
	private bool radioReadySent = false;
	public string animationName = string.Empty;
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateUpdate(animator, stateInfo, layerIndex);
		// OnStateUpdate runs every frame, and normalizedTime stays at or above 1 after the first
		// pass, so this test stays true for the rest of the visit; radioReadySent limits the
		// dispatch to once.
		if (stateInfo.normalizedTime >= 1 && stateInfo.IsName(animationName)) {
			switch (animationName) {
				case "bedroom_listen_radio_05":
					if(radioReadySent){
						return;
					}
					radioReadySent = true;
					BedRoomData.Instance.bedRoomReadyListenToTheRadio.Dispatch();
					break;
			}
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit (animator, stateInfo, layerIndex);
		// Cleared on exit so the next visit to the state can dispatch again.
		this.radioReadySent = false;
	}
}

public class BedRoomAnimationStartController : StateMachineBehaviour {
	public string animationName = string.Empty;
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);

		// No time check here: these signals fire on the state's first frame.
		if (stateInfo.IsName(animationName)) {
			switch (animationName) {
				case "bedroom_lay_down":
				case "bedroom_lay_down_0":
				case "bedroom_play_teddy_lay_down":
				case "bedroom_nipple_lay_down":
					BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Pillow, "common_crawl_down_Pillow");
					break;
				case "bedroom_get_up":
				case "bedroom_get_up_1":
				case "bedroom_get_up_0":
				case "bedroom_nipple_get_up":			
				case "bedroom_play_teddy_get_up":
					// The teddy get-up shares the pillow logic below but plays no sound.
					if(animationName != "bedroom_play_teddy_get_up"){
						BedRoomData.Instance.bedroomPlaySound.Dispatch ("2.27", TabTale.SoundLayer.Main);
					}
					// For example, any listed get-up state entered while currentUseToolType is
					// BabyBear plays "bedroom_play_teddy_get_up_Pillow" on the pillow.
					if (BedRoomData.Instance.currentUseToolType == BedRoomToolType.BabyBear) {
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Pillow, "bedroom_play_teddy_get_up_Pillow");
					} else {
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Pillow, BedRoomData.BED_PILLOW_GET_UP);
					}
					
					break;
				case "bedroom_listen_radio_04":
					BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio, BedRoomData.BED_RADIO_SET);
					BedRoomData.Instance.bedroomStopSoundLayer.Dispatch(TabTale.SoundLayer.Main);

					break;
				case "common_cry":
					BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch (false);
					break;
				case "bedroom_listen_book_end":
					BedRoomData.Instance.bedroomPlaySound.Dispatch ("activities_music", TabTale.SoundLayer.Music);
					BedRoomData.Instance.inBookPlayBgMusic = true;
					break;
			}
		}
	}
}
