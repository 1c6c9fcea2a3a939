// Stand-in for strange.io's context: a context owns the injection and command binders, is made by
// a ContextView (the root object of the game), and injects every View that registers with it.
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        void AddView(object view);
        void RemoveView(object view);
    }
}

namespace strange.extensions.context.impl
{
    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }
    }

    public class MVCSContext : IContext
    {
        /// <summary>The first context made; views register with it.</summary>
        public static MVCSContext firstContext { get; private set; }

        readonly List<object> m_Views = new List<object>();

        static MVCSContext()
        {
            EngineLoop.Resetting += () => firstContext = null;
        }

        public MVCSContext(MonoBehaviour view)
        {
            contextView = view;
            injectionBinder = new InjectionBinder();
            commandBinder = new CommandBinder(injectionBinder);
            if (firstContext == null) firstContext = this;
        }

        public MonoBehaviour contextView { get; private set; }
        public InjectionBinder injectionBinder { get; private set; }
        public CommandBinder commandBinder { get; private set; }

        /// <summary>Binds everything (mapBindings), then launches.</summary>
        public virtual MVCSContext Start()
        {
            mapBindings();
            Launch();
            return this;
        }

        protected virtual void mapBindings() { }

        public virtual void Launch() { }

        public virtual void AddView(object view)
        {
            injectionBinder.Inject(view);
            m_Views.Add(view);
        }

        public virtual void RemoveView(object view) { m_Views.Remove(view); }
    }
}

namespace strange.extensions.mediation.impl
{
    using strange.extensions.context.impl;

    /// <summary>A behaviour that registers with the context on Awake (or Start) and leaves it on OnDestroy.</summary>
    public class View : MonoBehaviour
    {
        public bool registeredWithContext { get; set; }

        public virtual bool autoRegisterWithContext { get { return true; } }

        protected virtual void Awake()
        {
            if (autoRegisterWithContext && !registeredWithContext) bubbleToContext(this, true, false);
        }

        protected virtual void Start()
        {
            if (autoRegisterWithContext && !registeredWithContext) bubbleToContext(this, true, true);
        }

        protected virtual void OnDestroy()
        {
            if (registeredWithContext) bubbleToContext(this, false, false);
        }

        protected virtual void bubbleToContext(MonoBehaviour view, bool toAdd, bool finalTry)
        {
            MVCSContext context = MVCSContext.firstContext;
            if (context == null)
            {
                if (finalTry) Debug.LogWarning("A view couldn't find a context: " + view.name);
                return;
            }
            if (toAdd)
            {
                registeredWithContext = true;
                context.AddView(view);
            }
            else
            {
                context.RemoveView(view);
                registeredWithContext = false;
            }
        }
    }
}

namespace strange.extensions.implicitBind.api
{
    /// <summary>Named in a using only.</summary>
    public interface IImplicitBinder
    {
    }
}

namespace strange.extensions.implicitBind.impl
{
    /// <summary>Named in a using only.</summary>
    public class ImplicitBinder : api.IImplicitBinder
    {
    }
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
    /// <summary>Named in a using only.</summary>
    public interface IEventDispatcher
    {
    }
}
