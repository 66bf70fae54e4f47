// Stand-in for part of the Unity engine: coroutines and the yield instructions (YieldInstruction,
// Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits for scaled time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes after OnGUI, at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits for unscaled time (Time.realtimeSinceStartup), counted from the yield.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                    waitUntil = Time.realtimeSinceStartup + waitTime;
                // Once the time has passed, waitUntil stays set, so yielding the same instance
                // again ends at once, while Unity's version resets it when the wait ends so the
                // instance can be reused.
                return Time.realtimeSinceStartup < waitUntil;
            }
        }
    }

    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Custom, OtherCoroutine }

        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int yieldFrame;
        internal double waitUntil;
        internal CustomYieldInstruction custom;
        internal Coroutine other;

        internal Coroutine()
        {
        }
    }

    /// <summary>Steps the coroutines from the frame loop.</summary>
    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.owner = owner;
            coroutine.stack.Push(routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (ReferenceEquals(c.owner, owner))
                    c.done = true;
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running)
                c.done = true;
            running.Clear();
        }

        /// <summary>One pass: the end-of-frame waits, or every other wait that is over.</summary>
        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if ((c.wait == Coroutine.Wait.EndOfFrame) != endOfFrame)
                    continue;
                if (IsOver(c))
                    Advance(c);
            }
            running.RemoveAll(c => c.done);
        }

        static bool IsOver(Coroutine c)
        {
            switch (c.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return Engine.frameCount > c.yieldFrame;
                case Coroutine.Wait.Seconds:
                    return Time.timeAsDouble >= c.waitUntil - 1e-9;
                case Coroutine.Wait.EndOfFrame:
                    return true;
                case Coroutine.Wait.OtherCoroutine:
                    return c.other.done;
                case Coroutine.Wait.Custom:
                    try
                    {
                        return !c.custom.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        c.done = true;
                        return false;
                    }
            }
            return true;
        }

        // Those that yielded the finished coroutine go on in the same frame.
        static void ResumeWaitersOn(Coroutine finished)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && c.wait == Coroutine.Wait.OtherCoroutine && ReferenceEquals(c.other, finished)
                    && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy)
                    Advance(c);
            }
        }

        // Runs the coroutine until its next wait (nested enumerators run in place).
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        ResumeWaitersOn(c);
                    }
                    continue;
                }

                object yielded = top.Current;
                c.yieldFrame = Engine.frameCount;
                switch (yielded)
                {
                    case null:
                        c.wait = Coroutine.Wait.NextFrame;
                        return;
                    case WaitForSeconds seconds:
                        c.wait = Coroutine.Wait.Seconds;
                        c.waitUntil = Time.timeAsDouble + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case Coroutine other:
                        if (other.done)
                            continue;
                        c.wait = Coroutine.Wait.OtherCoroutine;
                        c.other = other;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting)
                            continue;
                        c.wait = Coroutine.Wait.Custom;
                        c.custom = custom;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }
    }
}
