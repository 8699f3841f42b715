// Stand-in for the Unity engine (not available here): coroutines and game time, run as Unity runs
// them: to the first yield at once, then one step a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private Func<bool> _waiting;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _running.Add(this);
            Step();
        }

        private bool Done => !_running.Contains(this);

        // Runs one frame: each coroutine whose wait is over goes on to its next yield. Answers
        // whether any coroutine is still running.
        internal static bool RunFrame()
        {
            foreach (var coroutine in _running.ToArray())
            {
                if (!coroutine.Done && !coroutine._waiting())
                {
                    coroutine.Step();
                }
            }
            return _running.Count > 0;
        }

        internal static void StopAll(MonoBehaviour owner) => _running.RemoveAll(c => ReferenceEquals(c._owner, owner));

        private void Step()
        {
            if (!_routine.MoveNext())
            {
                _running.Remove(this);
                return;
            }
            float start = Time.time;
            _waiting = _routine.Current switch
            {
                WaitForSeconds wait => () => Time.time < start + wait.Seconds,
                WaitWhile wait => wait.Predicate,
                Coroutine other => () => !other.Done,
                _ => () => false,
            };
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            Predicate = predicate;
        }
    }

    public static class Time
    {
        public const float FrameStep = 0.1f;

        public static float time { get; private set; }

        // Runs one frame, FrameStep seconds of game time after the last; answers whether any
        // coroutine is still running.
        public static bool NextFrame()
        {
            time += FrameStep;
            return Coroutine.RunFrame();
        }
    }
}
