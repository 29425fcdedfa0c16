// Stand-in for the game engine's UnityEvent (outside library): listeners added at run time, called in the order they were added.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        // Kept outside the event's fields, so a copy made by Instantiate starts without them, as in the engine.
        static readonly ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>> s_Calls = new ConditionalWeakTable<UnityEvent<T0>, List<UnityAction<T0>>>();

        List<UnityAction<T0>> Calls
        {
            get { return s_Calls.GetValue(this, e => new List<UnityAction<T0>>()); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            Calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
