// Not Unity API: the queue through which the plug-in stand-ins answer later, at the end of a frame,
// as their real counterparts answer from another thread.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class DeferredCalls
    {
        private static readonly List<KeyValuePair<double, Action>> pending = new List<KeyValuePair<double, Action>>();
        private static double clock;

        static DeferredCalls()
        {
            EngineHost.EndOfFrame += RunDue;
        }

        /// <summary>Runs action at the end of the frame once delaySeconds of unscaled time have
        /// passed; with 0, at the end of the current frame.</summary>
        public static void Add(Action action, float delaySeconds)
        {
            pending.Add(new KeyValuePair<double, Action>(clock + delaySeconds, action));
        }

        private static void RunDue()
        {
            clock += Time.unscaledDeltaTime;
            // Calls queued while these run wait for a later frame.
            List<KeyValuePair<double, Action>> due = pending.FindAll(p => p.Key <= clock + 1e-6);
            pending.RemoveAll(p => p.Key <= clock + 1e-6);
            foreach (KeyValuePair<double, Action> p in due)
                p.Value();
        }
    }
}
