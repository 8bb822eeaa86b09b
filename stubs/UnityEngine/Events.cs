// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>A new event with the same listeners (Object.Instantiate gives each clone its own).</summary>
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToList())
                call();
        }

        internal override UnityEventBase Copy()
        {
            var e = (UnityEvent)MemberwiseClone();
            // Listeners added with AddListener are carried into the copy; in Unity, Instantiate
            // keeps only persistent listeners, because runtime ones are not serialized.
            e.listeners = listeners.ToList();
            return e;
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToList())
                call(arg0);
        }

        internal override UnityEventBase Copy()
        {
            var e = (UnityEvent<T0>)MemberwiseClone();
            e.listeners = listeners.ToList();
            return e;
        }
    }
}
