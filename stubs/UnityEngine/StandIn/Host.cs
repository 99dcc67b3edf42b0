// Part of the Unity engine stand-in, not of Unity's API: what the start (or a test) calls to play
// Unity's part. It registers scenes, resources and layer names, points PlayerPrefs, RemoteSettings
// and persistentDataPath at files, loads a scene, drives the frame loop and works the Input.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        /// <summary>Drops every object, scene and timer, and points the prefs and data at a folder.</summary>
        public static void Reset(string dataFolder, string remoteSettingsFile)
        {
            Engine.Reset();
            Application.s_quit = false;
            Application.s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Directory.CreateDirectory(Path.Combine(dataFolder, "persistent"));
            Application.s_persistentDataPath = Path.Combine(dataFolder, "persistent");
            PlayerPrefs.Open(Path.Combine(dataFolder, "playerprefs.json"));
            RemoteSettings.Open(remoteSettingsFile);
        }

        public static NetworkReachability InternetReachability { get { return Application.s_reachability; } set { Application.s_reachability = value; } }

        /// <summary>Adds a scene at the next build index, built as one root object per component type.</summary>
        public static void RegisterScene(string name, params Type[] rootComponents) { Engine.RegisterScene(name, rootComponents); }

        /// <summary>Makes Resources.Load(name) return the asset, as an asset under a Resources folder would be.</summary>
        public static void RegisterResource(string name, Object asset) { Resources.s_assets[name] = asset; }

        /// <summary>
        /// A blank prefab with one component of type T, its references wired as a scene's are;
        /// Instantiate makes live copies of it.
        /// </summary>
        public static T CreatePrefab<T>(string name) where T : Component { return (T)Engine.CreatePrefab(name, typeof(T)); }

        /// <summary>A ScriptableObject asset with its references wired to blank prefabs and art.</summary>
        public static T CreateAsset<T>() where T : ScriptableObject { return (T)Engine.CreateAsset(typeof(T)); }

        /// <summary>Names one of the project's layers (8 to 31), as the project's tag manager does.</summary>
        public static void SetLayerName(int layer, string name) { LayerMask.s_names[layer] = name; }

        public static void LoadScene(int index) { Engine.LoadSceneNow(Engine.FindScene(null, index)); }

        /// <summary>Sets what Input.GetAxis(name) reads until set again.</summary>
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

        /// <summary>
        /// Presses a button (or key, by its KeyCode name, or "Mouse0") for one frame: it reads as
        /// down in the next frame only.
        /// </summary>
        public static void PressButton(string name) { Input.Press(name); }

        /// <summary>Runs one frame that advances the clock by deltaTime seconds.</summary>
        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        /// <summary>
        /// Runs frames at about 60 a second of real time until Application.Quit, the frame limit, the
        /// time limit or the condition; returns whether the condition came true.
        /// </summary>
        public static bool Run(int maxFrames, float maxSeconds, Func<bool> until)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            for (int frame = 0; frame < maxFrames && clock.Elapsed.TotalSeconds < maxSeconds && !Application.s_quit; frame++)
            {
                if (until != null && until()) return true;
                double now = clock.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, 0.1));
                last = now;
                int sleep = (int)((now + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0) Thread.Sleep(sleep);
            }
            return until != null && until();
        }
    }
}
