/*
 * Keeps the baby's mood in GameData and turns changes to it into threshold signals. GameData's
 * signals drive it: the end of a scene resets it, and the enable signal toggles draining. The add,
 * reduce and set signals all lead into ChangeMood, which clamps the value and fires a signal only
 * when a threshold is crossed.
 */
namespace TabTale.Zenmenia
{
    using UnityEngine;

    /// <summary>
    /// The baby's mood, from 0 (empty) to 1 (full), kept in gameData.curMoodValue. It drains while
    /// auto-reduce is on, moves by the amounts the scenes send, and tells when it empties, fills
    /// and crosses one half. Every scene starts at half, with auto-reduce off.
    /// </summary>
    public class GameMoodBarView : GameView
    {
        private const float startMoodValue = 0.5f;
        // A full bar drains in 100 seconds.
        private const float autoReduceSpeed = 0.01f;

        [Inject]
        public GameData gameData { get; set; }

        /// <summary>
        /// The mood is reset before any listener is attached, so a new bar starts at half without
        /// firing any crossing signal.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            ResetMood(GameSceneID.None);
            gameData.endSceneSignal.AddListener(ResetMood);
            gameData.EnableMoodAutoReduceSignal.AddListener(EnableAutoReduce);
            gameData.StartMoodAddSignal.AddListener(ChangeMood);
            gameData.StartMoodReduceSignal.AddListener(ReduceMood);
            gameData.SetMoodValueSignal.AddListener(SetMood);
            gameData.StopMoodChangeSignal.AddListener(StopMoodChange);
        }

        protected override void OnUnRegister()
        {
            gameData.endSceneSignal.RemoveListener(ResetMood);
            gameData.EnableMoodAutoReduceSignal.RemoveListener(EnableAutoReduce);
            gameData.StartMoodAddSignal.RemoveListener(ChangeMood);
            gameData.StartMoodReduceSignal.RemoveListener(ReduceMood);
            gameData.SetMoodValueSignal.RemoveListener(SetMood);
            gameData.StopMoodChangeSignal.RemoveListener(StopMoodChange);
            base.OnUnRegister();
        }

        /// <summary>
        /// Each frame drains speed times frame time, about 0.000167 per frame at 60 frames a
        /// second. The null check covers frames before injection.
        /// </summary>
        void Update()
        {
            if (gameData != null && gameData.isProcessingAutoReduce)
            {
                ChangeMood(-autoReduceSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Writes the value directly rather than through ChangeMood, so a reset fires no crossing
        /// signals.
        /// </summary>
        private void ResetMood(GameSceneID pSceneId)
        {
            gameData.isProcessingAutoReduce = false;
            gameData.curMoodValue = startMoodValue;
        }

        private void EnableAutoReduce(bool pEnable)
        {
            gameData.isProcessingAutoReduce = pEnable;
        }

        private void StopMoodChange()
        {
            gameData.isProcessingAutoReduce = false;
        }

        /// <summary>
        /// Turns the target into a delta so that crossings still fire: from 0.6, setting 0.3 gives
        /// -0.3 and the below-half signal.
        /// </summary>
        private void SetMood(float pValue)
        {
            ChangeMood(pValue - gameData.curMoodValue);
        }

        private void ReduceMood(float pValue)
        {
            ChangeMood(-pValue);
        }

        /// <summary>
        /// Signals fire only on a crossing, so a bar held at 0 sends MoodBadSignal once, not every
        /// frame: 0.05 with -0.1 clamps to 0 and fires it once.
        /// </summary>
        private void ChangeMood(float pDelta)
        {
            float pOld = gameData.curMoodValue;
            float pNew = Mathf.Clamp01(pOld + pDelta);
            gameData.curMoodValue = pNew;

            if (pOld >= 0.5f && pNew < 0.5f)
            {
                gameData.moodValueBelowHalfSignal.Dispatch();
            }
            else if (pOld < 0.5f && pNew >= 0.5f)
            {
                gameData.moodValueUponHalfSignal.Dispatch();
            }

            if (pOld > 0f && pNew <= 0f)
            {
                gameData.MoodBadSignal.Dispatch();
            }
            else if (pOld < 1f && pNew >= 1f)
            {
                gameData.MoodGoodSignal.Dispatch();
            }
        }
    }
}
