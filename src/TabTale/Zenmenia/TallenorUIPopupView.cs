namespace TabTale.Zenmenia
{
    using UnityEngine;

    /// <summary>
    /// A popup that scales in when it is shown and scales out when it goes; then its modal view
    /// closes it, or, outside the modality manager, it is hidden.
    /// </summary>
    public class TallenorUIPopupView : GameView
    {
        private const float popupTime = 0.3f;

        protected override void OnEnable()
        {
            base.OnEnable();
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, Vector3.one, popupTime).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
        }

        protected void DisappearPopupView()
        {
            LeanTween.scale(gameObject, Vector3.zero, popupTime).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true).setOnComplete(ClosePopupView);
        }

        private void ClosePopupView()
        {
            AppModalView pModalView = GetComponent<AppModalView>();
            if (pModalView != null)
            {
                pModalView.Close();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
