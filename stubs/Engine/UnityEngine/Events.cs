// Stand-in for UnityEngine.Events: events with runtime listeners and the persistent calls the
// editor would have stored (target, method name, fixed or passed-on argument), which are copied
// with their object and call the copy's component.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public int argumentKind;

        internal object Argument
        {
            get
            {
                switch (argumentKind)
                {
                    case 1: return intArgument;
                    case 2: return floatArgument;
                    case 3: return stringArgument;
                    default: return boolArgument;
                }
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>The editor's persistent call: with an argument it is fixed, without one the event's own value is passed on when the method takes it.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument = null)
        {
            var call = new PersistentCall { target = target, methodName = methodName, hasArgument = argument != null };
            if (argument is int i) { call.argumentKind = 1; call.intArgument = i; }
            else if (argument is float f) { call.argumentKind = 2; call.floatArgument = f; }
            else if (argument is string s) { call.argumentKind = 3; call.stringArgument = s; }
            else if (argument is bool b) { call.argumentKind = 4; call.boolArgument = b; }
            m_PersistentCalls.Add(call);
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] callArgs = call.hasArgument ? new[] { call.Argument } : args;
                var type = call.target.GetType();
                // Methods are matched by name and parameter count only, with a parameterless
                // method as the fallback. Unity resolves a persistent call by its stored argument
                // types.
                var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == callArgs.Length)
                    ?? type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == 0);
                if (m == null) { Debug.LogError("Persistent call " + type.Name + "." + call.methodName + " not found"); continue; }
                var target = call.target;
                Host.Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : callArgs));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only persistent calls run: this UnityEvent has no AddListener, unlike Unity's.
        /// </summary>
        public void Invoke()
        {
            InvokePersistent(new object[0]);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            // Each call is guarded, so a throwing listener is logged and the rest still run. In
            // Unity, an exception leaves Invoke and later listeners are not called.
            foreach (var l in listeners.ToArray()) Host.Guard(() => l(arg0));
        }
    }
}
