// Part of the Unity engine stand-in, for the host alone (the example program and the tests): it plays
// the engine's loop. Nothing in the game calls it but the stand-ins, to deliver native replies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30;
        internal static int frame;
        static List<Action> posted = new List<Action>();

        public static IEnumerable<GameObject> Objects => GameObject.live;

        public static void RegisterScene(int buildIndex, Action build)
        {
            SceneManager.scenes[buildIndex] = build;
        }

        /// <summary>One frame: native messages, then Start where due, Update, and coroutines.</summary>
        public static void RunFrame()
        {
            frame++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            List<Action> messages = posted;
            posted = new List<Action>();
            messages.ForEach(message => message());
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                if (behaviour.Call("Start") is System.Collections.IEnumerator routine) behaviour.StartCoroutine(routine);
            }
            Behaviours().ForEach(behaviour => behaviour.Call("Update"));
            Behaviours().ForEach(behaviour => behaviour.StepRoutines());
            Input.released.Clear();
        }

        public static void RunSeconds(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameTime) RunFrame();
        }

        /// <summary>Sends a message to every behaviour on an active object, as the engine does for app events.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            Behaviours().ForEach(behaviour => behaviour.Call(message, args));
        }

        /// <summary>The key counts as released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            Input.released.Add(key);
        }

        /// <summary>A native plug-in's reply, delivered at the start of the next frame.</summary>
        internal static void Post(Action message)
        {
            posted.Add(message);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return GameObject.live.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
