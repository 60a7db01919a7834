// Stand-in for the engine's coroutines and yield instructions: they run on the simulated frames
// and stop with their object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual bool IsWaiting() { return false; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float seconds;
        double until = -1;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }

        internal override bool IsWaiting()
        {
            // The deadline is fixed on the first wait, so a cached instance yielded a second time
            // no longer waits, unlike Unity, where one WaitForSeconds can be reused.
            if (until < 0) until = Host.Now + seconds;
            return Host.Now + 1e-6 < until;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int frame = Host.Frames;
        public bool isDone { get { return Host.Frames > frame; } }
        internal override bool IsWaiting() { return !isDone; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string name;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        int resumeFrame;
        bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner;
            this.name = name;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, name);
            Host.Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal override bool IsWaiting() { return !done; }

        internal void Stop()
        {
            done = true;
            Host.Coroutines.Remove(this);
        }

        internal void Step()
        {
            if (done) return;
            if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (Host.Frames < resumeFrame) return;
            if (waiting is YieldInstruction y && y.IsWaiting()) return;
            if (waiting is CustomYieldInstruction cy && cy.keepWaiting) return;
            Advance();
        }

        void Advance()
        {
            while (!done)
            {
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waiting = current;
                resumeFrame = Host.Frames + 1;
                if (current is YieldInstruction y) y.IsWaiting();
                return;
            }
        }
    }
}
