// Stand-in for UltEvents' UltEventBase (the persistent calls and the invoke loop shared by every arity): written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UltEvents
{
    [Serializable]
    public abstract class UltEventBase
    {
        private readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public PersistentCall AddPersistentCall(UnityEngine.Object target, string methodName, params object[] arguments)
        {
            PersistentCall call = new PersistentCall(target, methodName, arguments);
            persistentCalls.Add(call);
            return call;
        }

        protected void InvokePersistentCalls(object[] arguments)
        {
            PersistentCall[] calls = persistentCalls.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                try
                {
                    calls[i].Invoke(arguments);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
        }

        protected static void InvokeDynamicCalls<TDelegate>(TDelegate calls, Action<TDelegate> invoke) where TDelegate : Delegate
        {
            if (calls == null)
                return;
            Delegate[] list = calls.GetInvocationList();
            for (int i = 0; i < list.Length; i++)
            {
                try
                {
                    invoke((TDelegate)list[i]);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
        }
    }
}
