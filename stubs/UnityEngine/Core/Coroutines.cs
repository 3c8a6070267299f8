// Stand-in for the engine's coroutine and time types (Coroutine, yield instructions, AsyncOperation, Time).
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
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int ReadyFrame;
        internal float Due;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _done;
        public float progress => _done ? 1f : 0f;
        public int priority { get; set; }
        public bool isDone => _done;
        /// <summary>
        /// A handler added after Finish is never called here, while the engine calls a handler
        /// added after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        /// <summary>Marks the operation finished and tells its listeners (called by the stand-ins that run it).</summary>
        public void Finish()
        {
            _done = true;
            completed?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            // Overwriting fixedDeltaTime each frame differs from the engine, where it keeps its
            // set value (0.02 by default).
            fixedDeltaTime = deltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
