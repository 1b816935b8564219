// Stand-in for UnityEngine.Events: listeners added at run time and invoked in order, after the
// persistent calls that a prefab sets (as the editor does: a target, a method, a fixed argument or
// the event's own).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events keep their run-time listeners in a list and, on Invoke, run the persistent calls
    /// first and then a copy of that list, so a listener may add or remove listeners while it runs.
    /// Each persistent call is matched by name on its target, taking the overload with the most
    /// parameters the arguments can fill, and convertible arguments are converted. A target that
    /// tests false is skipped, and a call's exception is rethrown unwrapped.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Calls set in the editor: target, method name, fixed arguments (null: the event's).</summary>
        internal readonly List<(UnityEngine.Object target, string method, object[] args)> persistent =
            new List<(UnityEngine.Object, string, object[])>();

        /// <summary>A copied object gets an event of its own, without the original's run-time listeners;
        /// its persistent calls point into the copy where the map has their targets.</summary>
        internal UnityEventBase CloneEvent(Dictionary<object, object> map = null)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method, args) in persistent)
                copy.persistent.Add((map != null && map.TryGetValue(target, out object t) ? (UnityEngine.Object)t : target, method, args));
            return copy;
        }

        public int GetPersistentEventCount() => persistent.Count;

        protected void InvokePersistent(params object[] eventArgs)
        {
            foreach (var (target, method, args) in persistent.ToList())
            {
                if (!target) continue;
                object[] a = args ?? eventArgs;
                MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == method).OrderByDescending(x => x.GetParameters().Length)
                    .FirstOrDefault(x => x.GetParameters().Length <= a.Length)
                    ?? throw new MissingMethodException(target.GetType().Name, method);
                ParameterInfo[] ps = m.GetParameters();
                object[] call = ps.Select((p, i) => a[i] is IConvertible && !p.ParameterType.IsInstanceOfType(a[i])
                    ? Convert.ChangeType(a[i], p.ParameterType) : a[i]).ToArray();
                try { m.Invoke(target, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke() { InvokePersistent(); foreach (UnityAction c in _calls.ToList()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in _calls.ToList()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> _calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 a, T1 b) { InvokePersistent(a, b); foreach (UnityAction<T0, T1> c in _calls.ToList()) c(a, b); }
    }
}
