// Stand-in for strange.io's injection binder: Bind<T>().To<TImpl>().ToSingleton() or
// .ToValue(instance); GetInstance builds what is bound and fills its [Inject] members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace strange.extensions.injector.impl
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message) { }
    }

    public class InjectionBinding
    {
        internal Type m_Implementation;
        internal bool m_Singleton;
        internal object m_Value;
        internal bool m_HasValue;

        internal InjectionBinding(Type key) { m_Implementation = key; }

        public InjectionBinding To<T>() { m_Implementation = typeof(T); return this; }
        public InjectionBinding ToSingleton() { m_Singleton = true; return this; }
        public InjectionBinding ToValue(object value)
        {
            m_Value = value;
            m_HasValue = true;
            return this;
        }
    }

    public class InjectionBinder
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly Dictionary<Type, InjectionBinding> m_Bindings = new Dictionary<Type, InjectionBinding>();

        public InjectionBinding Bind<T>() { return Bind(typeof(T)); }

        public InjectionBinding Bind(Type type)
        {
            InjectionBinding binding = new InjectionBinding(type);
            m_Bindings[type] = binding;
            return binding;
        }

        public void Unbind<T>() { m_Bindings.Remove(typeof(T)); }

        public bool HasBinding(Type type) { return m_Bindings.ContainsKey(type); }

        public T GetInstance<T>() { return (T)GetInstance(typeof(T)); }

        public object GetInstance(Type type) { return GetInstance(type, null); }

        /// <summary>The extras (a command's payload) come first, by type.</summary>
        internal object GetInstance(Type type, IDictionary<Type, object> extras)
        {
            if (extras != null && extras.TryGetValue(type, out object extra)) return extra;
            if (!m_Bindings.TryGetValue(type, out InjectionBinding binding))
                throw new InjectionException("No binding for " + type.FullName);
            if (binding.m_HasValue) return binding.m_Value;
            // Builds only through the parameterless constructor (non-public allowed) in this stub,
            // while strange.io's injector can also fill constructor parameters.
            object instance = Activator.CreateInstance(binding.m_Implementation, true);
            if (binding.m_Singleton) binding.ToValue(instance);
            Inject(instance, extras);
            return instance;
        }

        public void Inject(object target) { Inject(target, null); }

        internal void Inject(object target, IDictionary<Type, object> extras)
        {
            Type type = target.GetType();
            foreach (PropertyInfo p in type.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), true) && p.CanWrite))
                p.SetValue(target, GetInstance(p.PropertyType, extras));
            foreach (MethodInfo m in type.GetMethods(Members).Where(m => m.IsDefined(typeof(PostConstructAttribute), true)))
                m.Invoke(target, null);
        }
    }
}
