// Stand-in for UltEvents' UltEvent, UltEvent<T0> and UltEvent<T0, T1> (persistent calls, then dynamic calls, in order): written from the callers in src/.
using System;

namespace UltEvents
{
    [Serializable]
    public class UltEvent : UltEventBase
    {
        private Action dynamicCalls;

        public event Action DynamicCalls
        {
            add => dynamicCalls += value;
            remove => dynamicCalls -= value;
        }

        public void Invoke()
        {
            InvokePersistentCalls(Array.Empty<object>());
            InvokeDynamicCalls(dynamicCalls, call => call());
        }

        public static UltEvent operator +(UltEvent ultEvent, Action method)
        {
            if (ultEvent == null)
                ultEvent = new UltEvent();
            ultEvent.DynamicCalls += method;
            return ultEvent;
        }

        public static UltEvent operator -(UltEvent ultEvent, Action method)
        {
            if (ultEvent != null)
                ultEvent.DynamicCalls -= method;
            return ultEvent;
        }
    }

    [Serializable]
    public class UltEvent<T0> : UltEventBase
    {
        private Action<T0> dynamicCalls;

        public event Action<T0> DynamicCalls
        {
            add => dynamicCalls += value;
            remove => dynamicCalls -= value;
        }

        public void Invoke(T0 parameter0)
        {
            InvokePersistentCalls(new object[] { parameter0 });
            InvokeDynamicCalls(dynamicCalls, call => call(parameter0));
        }
    }

    [Serializable]
    public class UltEvent<T0, T1> : UltEventBase
    {
        private Action<T0, T1> dynamicCalls;

        public event Action<T0, T1> DynamicCalls
        {
            add => dynamicCalls += value;
            remove => dynamicCalls -= value;
        }

        public void Invoke(T0 parameter0, T1 parameter1)
        {
            InvokePersistentCalls(new object[] { parameter0, parameter1 });
            InvokeDynamicCalls(dynamicCalls, call => call(parameter0, parameter1));
        }
    }
}
