// Stand-in for UnityEngine.MonoBehaviour and coroutines (engine host, not rebuilt). Messages are
// delivered by Stubs.Engine; a coroutine runs to its first yield at once, then is resumed by the
// frame loop: null = next frame, WaitForSeconds on scaled time, nested IEnumerator (which includes
// CustomYieldInstruction, WaitForSecondsRealtime and a tween's WaitForCompletion), another Coroutine.
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// Only StartCoroutine(IEnumerator) and the two StopCoroutine overloads are offered here,
    /// whereas Unity's MonoBehaviour also has StartCoroutine(string), StopAllCoroutines, Invoke,
    /// InvokeRepeating and CancelInvoke.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop() { done = true; }

        internal bool Ready()
        {
            return Time.frameCount >= resumeFrame && Time.time >= resumeTime && (waitFor == null || waitFor.done);
        }

        /// <summary>Runs until the next yield that waits, or to the end.</summary>
        internal void Advance()
        {
            waitFor = null;
            resumeTime = 0f;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                    resumeTime = Time.time + wait.seconds;
                else if (current is Coroutine other)
                    waitFor = other;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
    }
}
