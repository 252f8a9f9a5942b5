// Helper of the outside-service stand-ins (Firebase, Facebook, store, social platforms, game server): a service's answer arrives later, on the main thread at the next frame's Engine.OnUpdate; pending answers are dropped on Engine.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal static class ServiceQueue
    {
        private static readonly object gate = new object();
        private static List<Action> pending = new List<Action>();

        static ServiceQueue()
        {
            Engine.OnUpdate += Run;
            Engine.OnReset += () =>
            {
                lock (gate)
                {
                    pending.Clear();
                }
            };
        }

        public static void Post(Action answer)
        {
            lock (gate)
            {
                pending.Add(answer);
            }
        }

        private static void Run()
        {
            List<Action> due;
            lock (gate)
            {
                if (pending.Count == 0)
                {
                    return;
                }
                due = pending;
                pending = new List<Action>();
            }
            foreach (Action answer in due)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    // As Unity does with a callback that throws: logged, the frame goes on.
                    Debug.LogError(e.ToString());
                }
            }
        }
    }
}
