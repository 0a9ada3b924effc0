// Stand-in for Unity's engine core: UnityEngine.Events (UnityAction and UnityEvent with runtime
// listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Unity also defines two- and four-argument UnityAction and UnityEvent forms, absent here.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        /// <summary>The listeners as they are now, so listeners may change the list while invoked.</summary>
        protected Delegate[] Listeners() => _listeners.ToArray();

        /// <summary>A copy with the same listeners (used when an object is instantiated).</summary>
        internal UnityEventBase CloneEvent()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._listeners = new List<Delegate>(_listeners);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unity's UnityEvent also has RemoveListener, RemoveAllListeners and persistent listeners
        /// set in the Inspector; this stub has none of them.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate d in Listeners())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Listeners())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
