// Stand-in for the SDK's modality manager: Add instantiates the popup prefab at the handle's
// Resources path under the "DialogCanvas" object (its views register with the context at once, as
// they wake, with the popup's AppModalView already on it), and AppModalView.Close destroys the
// popup and raises the handle's CloseCompleteEvent.
using System;
using UnityEngine;

namespace TabTale
{
    public enum IModalMaskType
    {
        NonMasked,
        Masked
    }

    public interface IModalHandle
    {
        GameObject Parent { get; }
        event Action<IModalHandle> CloseCompleteEvent;
    }

    public class AppModalHandle : IModalHandle
    {
        public AppModalHandle(string prefabPath, IModalMaskType maskType)
        {
            PrefabPath = prefabPath;
            MaskType = maskType;
        }

        public string PrefabPath { get; private set; }
        public IModalMaskType MaskType { get; private set; }

        /// <summary>The popup's instance.</summary>
        public GameObject Parent { get; internal set; }

        public event Action<IModalHandle> CloseCompleteEvent;

        internal void RaiseClosed() { CloseCompleteEvent?.Invoke(this); }
    }

    public interface IModalityManager
    {
        IModalHandle Add(AppModalHandle handle, bool showNow, bool closeOthers = true);
    }

    public class ModalityManager : IModalityManager
    {
        public IModalHandle Add(AppModalHandle handle, bool showNow, bool closeOthers = true)
        {
            GameObject prefab = Resources.Load<GameObject>(handle.PrefabPath);
            GameObject canvas = GameObject.Find("DialogCanvas");
            // The clone wakes only once it holds its AppModalView, so a view that closes its popup
            // while waking finds it.
            bool active = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject popup = UnityEngine.Object.Instantiate(prefab, canvas == null ? null : canvas.transform);
            prefab.SetActive(active);
            handle.Parent = popup;
            AppModalView view = popup.GetComponent<AppModalView>() ?? popup.AddComponent<AppModalView>();
            view.m_Handle = handle;
            popup.SetActive(active);
            return handle;
        }
    }

    /// <summary>Sits on a popup's root; Close ends the popup.</summary>
    public class AppModalView : MonoBehaviour
    {
        internal AppModalHandle m_Handle;
        bool m_Closed;

        public void Close()
        {
            if (m_Closed) return;
            m_Closed = true;
            Destroy(gameObject);
            m_Handle?.RaiseClosed();
        }
    }
}
