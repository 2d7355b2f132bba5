// Stand-ins for UnityEngine coroutines: Coroutine, YieldInstruction, WaitForSecondsRealtime (unscaled time)
// and WaitForEndOfFrame, plus the scheduler EngineHost.RunFrame drives.
// StartCoroutine runs the routine up to its first yield at once. Yielding null (or anything unknown) resumes in the
// next frame after Update; an IEnumerator is run nested (the caller resumes when it ends); a Coroutine is waited
// for; WaitForEndOfFrame resumes after LateUpdate (and the engine ticks) of the same frame. A coroutine stops when
// its owner is destroyed or the owner's GameObject becomes inactive; enabled=false does not stop it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float waitTime { get; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal Coroutine m_WaitFor;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Realtime, EndOfFrame, Other }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    co.m_Done = true;
                    EngineHost.ReportException(e, co.m_Owner, "coroutine");
                    return;
                }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        co.m_Wait = Wait.Other; co.m_WaitFor = other;
                        return;
                    case WaitForSecondsRealtime r:
                        co.m_Wait = Wait.Realtime; co.m_Until = Time.s_UnscaledTime + r.waitTime;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Wait.EndOfFrame;
                        co.m_Frame = EngineHost.s_InFrame && !EngineHost.s_EndOfFrame ? EngineHost.FrameCount : EngineHost.FrameCount + 1;
                        return;
                    default:
                        co.m_Wait = Wait.NextFrame; co.m_Frame = EngineHost.FrameCount + 1;
                        return;
                }
            }
        }

        static bool OwnerAlive(Coroutine co) =>
            !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject != null && co.m_Owner.m_GameObject.activeInHierarchy;

        /// <summary>Resumes what is due: endOfFrame=false after Update, true after LateUpdate.</summary>
        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                if (!OwnerAlive(co)) { co.m_Done = true; continue; }
                bool due;
                switch (co.m_Wait)
                {
                    case Wait.EndOfFrame: due = endOfFrame && EngineHost.FrameCount >= co.m_Frame; break;
                    case Wait.NextFrame: due = !endOfFrame && EngineHost.FrameCount >= co.m_Frame; break;
                    case Wait.Realtime: due = !endOfFrame && Time.s_UnscaledTime >= co.m_Until - 1e-6; break;
                    default: due = !endOfFrame && co.m_WaitFor.m_Done; break;
                }
                if (due) Advance(co);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        internal static void StopOwner(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_All)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_All) co.m_Done = true;
            s_All.Clear();
        }
    }
}
