// Stand-in helper for the services stand-ins (EasyMobile, PlayFab, UnityEngine.Social): real services answer
// asynchronously, so their callbacks are queued here and run on the next frame of UnityEngine.EngineLoop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    internal static class NextFrame
    {
        static List<Action> s_queue = new List<Action>();

        static NextFrame()
        {
            EngineLoop.OnUpdate += Run;
            EngineLoop.OnReset += () => s_queue.Clear();
        }

        public static void Add(Action p_action)
        {
            s_queue.Add(p_action);
        }

        static void Run()
        {
            if (s_queue.Count == 0) return;
            List<Action> due = s_queue;
            s_queue = new List<Action>();
            foreach (Action action in due) action();
        }
    }
}
