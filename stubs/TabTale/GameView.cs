// Stand-in for the SDK's GameView: a strange View that, once the context has injected it, calls
// OnRegister (which adds the listeners) and, when it is destroyed, OnUnRegister.
using strange.extensions.mediation.impl;

namespace TabTale
{
    public class GameView : View
    {
        bool m_OnRegisterCalled;

        protected override void Awake()
        {
            base.Awake();
            CallOnRegister();
        }

        protected override void Start()
        {
            base.Start();
            CallOnRegister();
        }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        protected override void OnDestroy()
        {
            if (m_OnRegisterCalled)
            {
                m_OnRegisterCalled = false;
                OnUnRegister();
            }
            base.OnDestroy();
        }

        void CallOnRegister()
        {
            if (!registeredWithContext || m_OnRegisterCalled) return;
            m_OnRegisterCalled = true;
            OnRegister();
        }

        protected virtual void OnRegister() { AddListeners(); }

        protected virtual void OnUnRegister() { RemoveListeners(); }

        protected virtual void AddListeners() { }

        protected virtual void RemoveListeners() { }
    }
}
