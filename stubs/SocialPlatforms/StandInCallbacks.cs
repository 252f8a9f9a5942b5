// Stand-in helper for the service stand-ins (store, social platforms, game server): runs their answers on the engine's frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Answers posted here run on the next frame (Engine.OnUpdate), as a service's replies would arrive.</summary>
    internal static class StandInCallbacks
    {
        static readonly List<Action> pending = new List<Action>();

        public static void Post(Action answer)
        {
            if (answer == null)
                return;
            if (pending.Count == 0)
            {
                Engine.OnUpdate -= Run;
                Engine.OnUpdate += Run;
                Engine.OnReset -= Clear;
                Engine.OnReset += Clear;
            }
            pending.Add(answer);
        }

        static void Run()
        {
            Engine.OnUpdate -= Run;
            Action[] now = pending.ToArray();
            pending.Clear();
            foreach (Action answer in now)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        static void Clear()
        {
            pending.Clear();
            Engine.OnUpdate -= Run;
        }
    }
}
