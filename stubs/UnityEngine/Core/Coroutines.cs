// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitFor*, WaitUntil/While, CustomYieldInstruction, AsyncOperation): run by Engine.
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
        internal const int Next = 0, Seconds = 1, EndOfFrame = 2, Fixed = 3, Wait = 4, Async = 5;
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int kind, frame;
        internal double until;
        internal object wait;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double _until = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                // The realtime here is the engine's stepped clock, which moves by FrameStep on
                // each Step, not the wall-clock time Unity reads, so the wait depends on how many
                // frames the host runs.
                if (_until < 0) _until = Time._realtime + waitTime;
                if (Time._realtime < _until - 1e-7) return true;
                _until = -1;
                return false;
            }
        }

        public override void Reset() { _until = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting => _predicate();
    }

    // Scene loads (SceneManager) fill it; other stand-ins may set _progress/_done for their own requests.
    public class AsyncOperation : YieldInstruction
    {
        internal float _progress;
        internal bool _done;
        internal SceneManagement.SceneOp op;

        public bool isDone => _done;
        public float progress => _progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        internal void Finish()
        {
            _progress = 1f;
            _done = true;
        }
    }
}
