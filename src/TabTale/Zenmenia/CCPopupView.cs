namespace TabTale.Zenmenia
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// A popup that shows itself when it starts; ClosePopup hides it and, once the hide has run,
    /// OnDelayClose ends it. Show and Hide return how long they take.
    /// </summary>
    public class CCPopupView : GameView
    {
        private const float popupTime = 0.3f;

        protected override void Start()
        {
            base.Start();
            Show();
        }

        protected virtual float Show()
        {
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, Vector3.one, popupTime).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
            return popupTime;
        }

        protected virtual float Hide()
        {
            LeanTween.scale(gameObject, Vector3.zero, popupTime).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true);
            return popupTime;
        }

        public void ClosePopup()
        {
            StartCoroutine(DelayClose(Hide()));
        }

        private IEnumerator DelayClose(float pDelay)
        {
            yield return new WaitForSecondsRealtime(pDelay);
            OnDelayClose();
        }

        public virtual void OnDelayClose()
        {
            AppModalView pModalView = GetComponent<AppModalView>();
            if (pModalView != null)
            {
                pModalView.Close();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
