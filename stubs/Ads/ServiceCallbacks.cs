// Part of the stand-ins of the outside services (ads, billing, sign-in; none is rebuilt): a real SDK
// answers later, on the main thread. Callbacks queued here run at the end of a later frame, once their
// delay of unscaled time has passed; a Reset of the engine drops the ones still waiting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
    internal static class ServiceCallbacks
    {
        class Pending
        {
            public int frame;
            public float due;
            public Action action;
        }

        static readonly List<Pending> pending = new List<Pending>();

        static ServiceCallbacks()
        {
            Engine.EndOfFrame += Run;
            Engine.OnReset += () => pending.Clear();
        }

        /// <summary>Runs the action at the end of a frame after this one, and not before `seconds` of
        /// unscaled time have passed.</summary>
        public static void Later(Action action, float seconds = 0f)
        {
            pending.Add(new Pending { frame = Time.frameCount, due = Time.unscaledTime + seconds, action = action });
        }

        static void Run()
        {
            foreach (Pending p in pending.ToArray())
                if (p.frame < Time.frameCount && p.due <= Time.unscaledTime)
                {
                    pending.Remove(p);
                    Engine.Guard(p.action);
                }
        }
    }
}
