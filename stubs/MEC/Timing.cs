// Stand-in for MovementEffects.Timing (More Effective Coroutines, old API): float-yield coroutines run on the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        class Routine
        {
            public IEnumerator<float> body;
            public string tag;
            public float resumeAt;
            public bool dead;
        }

        static readonly List<Routine> routines = new List<Routine>();

        static Timing()
        {
            Host.Tick += Update;
            Host.Cleared += routines.Clear;
        }

        public static float LocalTime
        {
            get { return Time.time; }
        }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + waitTime;
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, null);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine != null)
            {
                Routine r = new Routine { body = coroutine, tag = tag };
                routines.Add(r);
                Step(r);
            }
            return coroutine;
        }

        public static int KillCoroutines(string tag)
        {
            return Kill(r => r.tag == tag);
        }

        public static int KillCoroutines(IEnumerator<float> coroutine)
        {
            return Kill(r => r.body == coroutine);
        }

        static int Kill(Predicate<Routine> match)
        {
            int n = 0;
            foreach (Routine r in routines)
            {
                if (!r.dead && match(r))
                {
                    r.dead = true;
                    n++;
                }
            }
            routines.RemoveAll(r => r.dead);
            return n;
        }

        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
        }

        static void Step(Routine r)
        {
            try
            {
                if (r.body.MoveNext())
                {
                    r.resumeAt = r.body.Current;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            r.dead = true;
            routines.Remove(r);
        }

        static void Update()
        {
            // A small tolerance so that float sums of frame steps reach the resume time.
            float now = LocalTime + 1e-4f;
            foreach (Routine r in routines.ToArray())
            {
                if (!r.dead && now >= r.resumeAt)
                {
                    Step(r);
                }
            }
        }
    }
}
