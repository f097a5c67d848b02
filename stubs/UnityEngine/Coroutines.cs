// Stand-in for Unity's API: coroutines and yield instructions, scheduled by Engine.Step.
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
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine,
            Async,
        }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool IsDone;
        internal WaitKind Kind;
        internal object WaitObject;
        internal double ResumeTime;
        internal int YieldFrame;
        internal Coroutine Awaited;
        internal Coroutine Child;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> _all = new List<Coroutine>();

        internal static void Clear()
        {
            foreach (Coroutine co in _all)
            {
                co.IsDone = true;
            }
            _all.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner._isDestroyed || owner._destroying || owner._gameObject is null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            owner._coroutines.Add(co);
            _all.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null || co.IsDone)
            {
                return;
            }
            co.IsDone = true;
            co.Owner._coroutines.Remove(co);
            if (co.Child != null)
            {
                Stop(co.Child);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.IsDone = true;
            co.Owner._coroutines.Remove(co);
        }

        private static void Advance(Coroutine co)
        {
            while (!co.IsDone)
            {
                bool moved;
                try
                {
                    moved = co.Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Engine.ReportException(e, co.Owner);
                    return;
                }
                if (co.IsDone)
                {
                    return;
                }
                if (!moved)
                {
                    Finish(co);
                    return;
                }
                if (!SetWait(co, co.Routine.Current))
                {
                    return;
                }
            }
        }

        // Records what the coroutine waits on; returns true when it can continue at once.
        private static bool SetWait(Coroutine co, object current)
        {
            co.YieldFrame = Time.frameCount;
            co.WaitObject = current;
            co.Awaited = null;
            co.Child = null;
            switch (current)
            {
                case null:
                    co.Kind = Coroutine.WaitKind.NextFrame;
                    return false;
                case WaitForSeconds w:
                    co.Kind = Coroutine.WaitKind.Seconds;
                    co.ResumeTime = Time.timeAsDouble + w.Seconds;
                    return false;
                case WaitForEndOfFrame _:
                    co.Kind = Coroutine.WaitKind.EndOfFrame;
                    return false;
                case Coroutine other:
                    co.Kind = Coroutine.WaitKind.Coroutine;
                    co.Awaited = other;
                    return other.IsDone;
                case AsyncOperation _:
                    co.Kind = Coroutine.WaitKind.Async;
                    return false;
                case IEnumerator nested:
                    Coroutine child = new Coroutine(co.Owner, nested);
                    co.Owner._coroutines.Add(child);
                    _all.Add(child);
                    co.Kind = Coroutine.WaitKind.Coroutine;
                    co.Awaited = child;
                    co.Child = child;
                    Advance(child);
                    return child.IsDone;
                default:
                    co.Kind = Coroutine.WaitKind.NextFrame;
                    return false;
            }
        }

        private static bool IsReady(Coroutine co)
        {
            GameObject go = co.Owner._gameObject;
            if (co.Owner._isDestroyed || co.Owner._destroying || go is null || !go.activeInHierarchy)
            {
                Stop(co);
                return false;
            }
            switch (co.Kind)
            {
                case Coroutine.WaitKind.NextFrame:
                    return Time.frameCount > co.YieldFrame;
                case Coroutine.WaitKind.Seconds:
                    return Time.frameCount > co.YieldFrame && Time.timeAsDouble >= co.ResumeTime - 1e-6;
                case Coroutine.WaitKind.Coroutine:
                    return co.Awaited.IsDone;
                case Coroutine.WaitKind.Async:
                    return ((AsyncOperation)co.WaitObject).isDone;
                default:
                    return false;
            }
        }

        // One coroutine pass: the main pass after Update, or the end-of-frame pass.
        internal static void RunPass(bool endOfFrame)
        {
            foreach (Coroutine co in _all.ToArray())
            {
                if (co.IsDone || (co.Kind == Coroutine.WaitKind.EndOfFrame) != endOfFrame)
                {
                    continue;
                }
                if (endOfFrame || IsReady(co))
                {
                    if (endOfFrame && !IsOwnerAlive(co))
                    {
                        Stop(co);
                        continue;
                    }
                    Advance(co);
                }
            }
            // Parents whose nested coroutine ended during this pass resume in the same frame.
            for (int guard = 0; guard < 10000; guard++)
            {
                Coroutine next = _all.Find(c => !c.IsDone && c.Kind == Coroutine.WaitKind.Coroutine && c.Awaited.IsDone);
                if (next == null)
                {
                    break;
                }
                if (!IsOwnerAlive(next))
                {
                    Stop(next);
                    continue;
                }
                Advance(next);
            }
            _all.RemoveAll(c => c.IsDone);
        }

        private static bool IsOwnerAlive(Coroutine co)
        {
            GameObject go = co.Owner._gameObject;
            return !co.Owner._isDestroyed && !co.Owner._destroying && go is not null && go.activeInHierarchy;
        }
    }
}
