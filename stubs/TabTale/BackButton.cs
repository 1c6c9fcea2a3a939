// Stand-in for the SDK's back button service: listeners register while they are on screen, and the
// device's back key (Press, from the host or a test) goes to the one registered last.
using System.Collections.Generic;

namespace TabTale
{
    public interface IBackButtonListener
    {
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
    }

    public class BackButtonService : IBackButtonService
    {
        readonly List<IBackButtonListener> m_Listeners = new List<IBackButtonListener>();

        public void AddListener(IBackButtonListener listener) { m_Listeners.Add(listener); }

        public void RemoveListener(IBackButtonListener listener) { m_Listeners.Remove(listener); }

        /// <summary>The back key: the last listener handles it, if there is one.</summary>
        public bool Press()
        {
            return m_Listeners.Count > 0 && m_Listeners[m_Listeners.Count - 1].HandleBackButtonPress();
        }
    }
}
