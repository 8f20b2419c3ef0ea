// Stands in for UnityEngine.Events: UnityEvent and UnityAction. The listeners a scene or prefab wires
// (persistent, set by the host) are called first, then those added in code, in order, by Invoke (a
// copy of the list, so a listener may add or remove others). RemoveAllListeners removes only those
// added in code; Instantiate copies only the persistent ones, pointed at the copy where their target
// is inside it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> persistent = new List<Delegate>();
        readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { listeners.Remove(d); }
        protected Delegate[] Current() { return persistent.Concat(listeners).ToArray(); }

        protected void AddPersistent(Delegate d) { persistent.Add(d); }

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>A copy for an instantiated object: the persistent listeners, each pointed at the copy
        /// of its target where the target was copied too.</summary>
        internal UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in persistent)
            {
                object target = remap(d.Target);
                copy.persistent.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        /// <summary>The wiring a scene or prefab holds, which the host sets.</summary>
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction a in Current()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Current()) a(arg0); }
    }
}
