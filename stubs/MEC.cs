// Stand-in for MEC, More Effective Coroutines (MovementEffects): the delayed calls this game uses,
// run by the frames of UnityEngine.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MovementEffects
{
    public class CoroutineHandle
    {
        internal float time;
        internal Action action;
    }

    public static class Timing
    {
        static readonly List<CoroutineHandle> pending = new List<CoroutineHandle>();

        public static CoroutineHandle CallDelayed(float delay, Action action)
        {
            var handle = new CoroutineHandle { time = Time.time + delay, action = action };
            pending.Add(handle);
            return handle;
        }

        public static void KillCoroutines(CoroutineHandle handle) { pending.Remove(handle); }

        public static void KillAllCoroutines() { pending.Clear(); }

        // Runs each call that is due, earliest first, those due at once in the order they were made.
        internal static void Tick()
        {
            CoroutineHandle next;
            while ((next = pending.Where(h => h.time <= Time.time).OrderBy(h => h.time).FirstOrDefault()) != null)
            {
                pending.Remove(next);
                next.action();
            }
        }
    }
}
