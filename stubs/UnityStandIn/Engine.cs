// The engine stand-in's own frame driver (outside Unity's names). Unity would step frames
// itself; a host or a test calls Step to run one frame: time advances, new behaviours Start,
// on the first frame the active behaviours get OnApplicationFocus, every active behaviour
// Updates, coroutines resume, and a requested scene load happens last.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static bool focusSent;

        /// <summary>Scene names by build index, as a build's scene list would give them.</summary>
        public static string[] SceneNames = new string[0];

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Every live GameObject, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return GameObject.all; } }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Input.down.Clear();
            Input.down.UnionWith(pressed);
            pressed.Clear();

            List<MonoBehaviour> behaviours = GameObject.all.ToList()
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started || b == null || !b.isActiveAndEnabled) continue;
                b.started = true;
                Lifecycle.Guard(() => Lifecycle.Call(b, "Start"));
            }
            if (!focusSent)
            {
                // As Unity does when the application starts and gains focus.
                focusSent = true;
                foreach (MonoBehaviour b in behaviours)
                {
                    if (b != null && b.isActiveAndEnabled) Lifecycle.Guard(() => Lifecycle.Call(b, "OnApplicationFocus", true));
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b != null && b.started && b.isActiveAndEnabled) Lifecycle.Guard(() => Lifecycle.Call(b, "Update"));
            }
            foreach (Coroutine c in coroutines.ToList()) c.Tick();
            Input.down.Clear();
            SceneManager.LoadPending();
        }

        /// <summary>Steps frames of deltaTime until the given game time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.05f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Steps frames until the condition holds or the real-time limit runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f, float deltaTime = 0.05f)
        {
            float until = Time.realtimeSinceStartup + realSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup > until) return false;
                Step(deltaTime);
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Destroys every object and clears scenes, time, keys, player preferences and the service stand-ins' state; the next frame is a first frame again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToList()) UnityEngine.Object.Destroy(go);
            coroutines.Clear();
            pressed.Clear();
            SceneManager.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = Time.timeSinceLevelLoad = 0;
            QuitRequested = false;
            focusSent = false;
            GooglePlayGames.PlayGamesPlatform.ResetStandIn();
            UnityEngine.Advertisements.Advertisement.ResetStandIn();
            AppLovin.ResetStandIn();
            UnityEngine.Purchasing.StandInStore.ResetStandIn();
        }
    }
}
