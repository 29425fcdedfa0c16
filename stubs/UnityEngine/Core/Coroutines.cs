// Stand-in for the game engine (UnityEngine): coroutines and the yield instructions.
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
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal int lastFrame;
        internal bool done;
        internal float waitUntil = -1f;
        internal bool waitEndOfFrame;
        internal Func<bool> waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine)
        {
            foreach (IEnumerator e in stack)
            {
                if (e == routine)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitEndOfFrame != endOfFrame)
            {
                return false;
            }
            if (waitUntil >= 0f && Time.time < waitUntil)
            {
                return false;
            }
            if (waitFor != null && !waitFor())
            {
                return false;
            }
            return true;
        }

        // Runs the coroutine until its next yield, handling nested enumerators in place.
        internal void Step()
        {
            waitUntil = -1f;
            waitEndOfFrame = false;
            waitFor = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    waitUntil = Time.time + w.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    waitEndOfFrame = true;
                }
                else if (y is CustomYieldInstruction custom)
                {
                    waitFor = () => !custom.keepWaiting;
                }
                else if (y is Coroutine other)
                {
                    waitFor = () => other.done;
                }
                else if (y is AsyncOperation op)
                {
                    waitFor = () => op.isDone;
                }
                return;
            }
            done = true;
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

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Step has no case for this yield, so a coroutine that yields it resumes in the next frame, as
    /// after a null yield. Unity resumes it after the next physics step instead.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_until; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress
        {
            // Progress is only 0 before completion and 1 after it. In Unity, an operation reports
            // values in between while it runs.
            get { return isDone ? 1f : 0f; }
        }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
