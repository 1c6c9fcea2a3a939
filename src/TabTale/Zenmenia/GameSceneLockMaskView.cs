/*
 * Runs a modal mask over a locked scene. It counts down the Park scene's daily lock, closes itself
 * once the lock ends, and opens the mini store either on tap or when an injected signal carries a
 * positive time. OnRegister subscribes to that signal and starts the countdown coroutine, and
 * OnUnRegister removes the listener. The shared isClick flag, once set by a tap, the delayed
 * signal or the unlock, stops later attempts from closing the modal and dispatching the store
 * signal again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSceneLockMaskView : GameView
    {
        public Text timeText;


        bool isClick;

        [Inject]
        public GameShowMiniStoreSignal showMiniStoreSignal {
            get;
            set;
        }

        [Inject]
        public SoundManager soundManager
        {
            get;
            set;
        }

		[Inject]
		public GameSceneLockAutoToMiniStore toMiniStore{
			get;
			set;
		}

		[Inject]
		public GameData gameData
		{
			get;
			set;
		}

		[Inject]
		public GameMainController mainController {
			get;
			set;
		}

		[Inject]
		public GameRecordStateModel recordStateModel{
			get;
			set;
		}

		[Inject]
		public GamePluginManager pluginManager {
			get;
			set;
		}


        protected override void OnRegister()
        {
			base.OnRegister ();
            // The listener is removed again in OnUnRegister, so a signal after teardown starts no
            // coroutine here.
            toMiniStore.AddListener(ToMiniStoreCallback);

			StartCoroutine (StartTimeTextUpdate ());
        }
        protected override void OnUnRegister()
        {
            toMiniStore.RemoveListener(ToMiniStoreCallback);
            base.OnUnRegister();
        }

        public void OnLockClick()
        {
            if (isClick)
            {
                return;
            }
            isClick = true;

            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            transform.GetComponent<AppModalView>().Close();
            showMiniStoreSignal.Dispatch(true);
        }

        /// <summary>
        /// Only a positive pTime schedules the store; zero or negative is ignored.
        /// </summary>
        private void ToMiniStoreCallback(int pTime)
        {
            if (pTime>0)
            {
                StartCoroutine(OpenMiniStore());
            }
        }

        IEnumerator OpenMiniStore()
        {
            yield return new WaitForSeconds(0.5f);

            // Checked after the half-second wait, so a tap during the delay wins and the store is
            // dispatched once.
            if (isClick)
                yield break;
            isClick = true;
            transform.GetComponent<AppModalView>().Close();
            showMiniStoreSignal.Dispatch(true);
        }

		IEnumerator StartTimeTextUpdate (){

			//Update Remaining Time for Park
			if (gameData.currentSceneId != GameSceneID.Park) {
				// Outside Park the timer is hidden, no countdown runs, and the mask stays open.
				timeText.transform.parent.localScale = Vector3.zero;
				yield break;
			} else {
				timeText.transform.parent.localScale = Vector3.zero;
			}

			// Both parts must hold: with zero seconds remaining the scene counts as unlocked even
			// if GetSceneIsLocked returns true.
			bool isLocked = mainController.GetSceneIsLocked (GameSceneID.Park) && mainController.dailyRemaining.TotalSeconds > 0;

			if (!isLocked) {
				isClick = true;
				//消费了邀请.
				recordStateModel.dailyInvitationCount=Mathf.Clamp(recordStateModel.dailyInvitationCount+1,0,int.MaxValue);
				pluginManager.LogEvent("Park_Scene_Unlocked","unlocked","unlocked");
				transform.GetComponent<AppModalView>().Close();
				yield break;
			} else {
				timeText.transform.parent.localScale = Vector3.one;
			}

			//一直刷新停留在遮罩UI上的倒计时时间.
			while (isLocked) {
				// The label is refreshed on both sides of the one-second wait, so it shows the
				// current time as soon as the loop resumes.
				timeText.text = GetRemainingTimeString();
				yield return new WaitForSeconds(1);
				timeText.text = GetRemainingTimeString();

				isLocked = mainController.GetSceneIsLocked (GameSceneID.Park) && mainController.dailyRemaining.TotalSeconds > 0;
			}
			// This blocks a pending OpenMiniStore or a tap while the modal waits 0.5 seconds
			// before closing.
			isClick = true;
            recordStateModel.dailyInvitationCount = Mathf.Clamp(recordStateModel.dailyInvitationCount + 1, 0, int.MaxValue);
            pluginManager.LogEvent("Park_Scene_Unlocked","unlocked","unlocked");
			yield return new WaitForSeconds(0.5f);
			transform.GetComponent<AppModalView>().Close();




		}
			

		string GetRemainingTimeString(){
			// Each part is padded to two digits, e.g. 3 h 5 m 9 s gives "03:05:09"; the TimeSpan's
			// days are not shown.
			return string.Format("{0:D2}:{1:D2}:{2:D2}",mainController.dailyRemaining.Hours,mainController.dailyRemaining.Minutes,mainController.dailyRemaining.Seconds );

		}

    }

	/// <summary>
	/// Its int payload decides, in ToMiniStoreCallback, whether the store opens.
	/// </summary>
	public class GameSceneLockAutoToMiniStore : strange.extensions.signal.impl.Signal<int>
	{
	}
}
