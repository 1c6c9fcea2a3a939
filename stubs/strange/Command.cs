// Stand-in for strange.io's commands: a new command for every dispatch of the signal it is bound
// to, its [Inject] members filled (the signal's payload by type), then Execute. Retain keeps it
// alive past Execute until Release.
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class Command
    {
        static readonly HashSet<Command> s_Retained = new HashSet<Command>();

        public bool retain { get; private set; }

        public virtual void Execute() { }

        public void Retain()
        {
            retain = true;
            s_Retained.Add(this);
        }

        public void Release()
        {
            retain = false;
            s_Retained.Remove(this);
        }
    }

    public class CommandBinding
    {
        internal readonly List<Type> m_Commands = new List<Type>();

        public CommandBinding To<T>() where T : Command
        {
            m_Commands.Add(typeof(T));
            return this;
        }
    }

    public class CommandBinder
    {
        readonly InjectionBinder m_InjectionBinder;

        public CommandBinder(InjectionBinder injectionBinder) { m_InjectionBinder = injectionBinder; }

        /// <summary>Binds the signal as a singleton, if it is not bound yet, and runs the commands on each dispatch.</summary>
        public CommandBinding Bind<TSignal>() where TSignal : BaseSignal
        {
            if (!m_InjectionBinder.HasBinding(typeof(TSignal))) m_InjectionBinder.Bind<TSignal>().ToSingleton();
            BaseSignal signal = m_InjectionBinder.GetInstance<TSignal>();
            CommandBinding binding = new CommandBinding();
            Type[] types = signal.GetTypes();
            signal.m_CommandListeners.Add(args => Run(binding, types, args));
            return binding;
        }

        void Run(CommandBinding binding, Type[] types, object[] args)
        {
            Dictionary<Type, object> payload = new Dictionary<Type, object>();
            for (int i = 0; i < args.Length; i++)
                if (!payload.ContainsKey(types[i])) payload[types[i]] = args[i];
            foreach (Type type in binding.m_Commands)
            {
                Command command = (Command)Activator.CreateInstance(type, true);
                m_InjectionBinder.Inject(command, payload);
                command.Execute();
            }
        }
    }
}
