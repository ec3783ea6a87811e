// Stand-in for Unity's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForFixedUpdate, WaitUntil ...): written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeAt;
        internal long tick;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.realtimeSinceStartupExact + waitTime;
                }
                bool wait = Time.realtimeSinceStartupExact < waitUntil;
                if (!wait)
                {
                    Reset();
                }
                return wait;
            }
        }

        public override void Reset()
        {
            waitUntil = -1;
        }
    }

    internal enum CoroutinePhase
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner && !c.done)
            {
                Finish(c);
            }
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == owner && c.routine == routine && !c.done)
                {
                    Finish(c);
                }
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && !c.done)
                {
                    Finish(c);
                }
            }
        }

        public static void StopAll(GameObject go)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner.gameObject, go) && !c.done)
                {
                    Finish(c);
                }
            }
        }

        public static void Clear()
        {
            running.Clear();
        }

        public static void Resume(CoroutinePhase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                if (IsReady(c, phase))
                {
                    Advance(c);
                }
            }
        }

        private static bool IsReady(Coroutine c, CoroutinePhase phase)
        {
            object w = c.waitFor;
            switch (w)
            {
                case WaitForFixedUpdate _:
                    return phase == CoroutinePhase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == CoroutinePhase.EndOfFrame;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return phase == CoroutinePhase.Update && op.isDone;
                case WaitForSeconds _:
                    return phase == CoroutinePhase.Update && c.tick < Time.frameCountValue && Time.timeExact >= c.resumeAt;
                default:
                    return phase == CoroutinePhase.Update && c.tick < Time.frameCountValue;
            }
        }

        private static void Advance(Coroutine c)
        {
            c.waitFor = null;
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
                    Engine.ReportException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(top is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done)
                {
                    continue;
                }
                c.waitFor = y;
                c.tick = Time.frameCountValue;
                if (y is WaitForSeconds wait)
                {
                    c.resumeAt = Time.timeExact + wait.seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            running.Remove(c);
            foreach (Coroutine waiter in running.ToArray())
            {
                if (!waiter.done && ReferenceEquals(waiter.waitFor, c) && waiter.owner && waiter.owner.gameObject.activeInHierarchy)
                {
                    Advance(waiter);
                }
            }
        }
    }
}
