// A plain stand-in for the Unity engine (not Unity's code): UnityEvent with listeners, including
// the inspector's kinds: a call with a fixed argument and a call that takes no argument.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    class PersistentCall {
        public Delegate call;
        public bool hasArgument;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase {
        readonly List<PersistentCall> calls = new List<PersistentCall>();

        internal void AddCall(Delegate call, bool hasArgument, object argument) {
            calls.Add(new PersistentCall { call = call, hasArgument = hasArgument, argument = argument });
        }

        // Calls every listener in order; one whose target object was destroyed is skipped.
        protected void InvokeCalls(object[] args) {
            foreach (PersistentCall c in calls.ToArray()) {
                var target = c.call.Target as Object;
                if (c.call.Target is Object && target == null) continue;
                if (c.hasArgument) c.call.DynamicInvoke(c.argument);
                else c.call.DynamicInvoke(c.call.Method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { AddCall(call, false, null); }

        public void Invoke() { InvokeCalls(null); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { AddCall(call, false, null); }

        public void Invoke(T0 arg0) { InvokeCalls(new object[] { arg0 }); }
    }

    public static class UnityEventTools {
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.AddCall(call, false, null); }

        public static void AddFloatPersistentListener(UnityEventBase unityEvent, UnityAction<float> call, float argument) { unityEvent.AddCall(call, true, argument); }
    }
}
