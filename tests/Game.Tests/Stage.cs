using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Sets the stand-in engine up as the start does, in a fresh folder, with the start's scenes
    /// and settings file; tests then drive frames through it.
    /// </summary>
    public static class Stage
    {
        public static string Folder { get; private set; }

        /// <summary>
        /// Opens scene 0 with the start's settings, changed by the given entries.
        /// </summary>
        public static void Open(params KeyValuePair<string, object>[] settings)
        {
            Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Dictionary<string, object> values = JsonSerializer.Deserialize<Dictionary<string, object>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
            foreach (KeyValuePair<string, object> kv in settings)
                values[kv.Key] = kv.Value;
            File.WriteAllText(Path.Combine(Folder, "settings.json"), JsonSerializer.Serialize(values));
            Reopen(Folder);
        }

        /// <summary>Opens scene 0 again on the device of a folder opened before, with its PlayerPrefs and settings.</summary>
        public static void Reopen(string folder)
        {
            Folder = folder;
            Host.Reset(Folder, Path.Combine(Folder, "settings.json"));
            Reseption.RcClient.Instance = null;
            // A new run reads its LocalStorage from its own PlayerPrefs, and has its own store.
            foreach (Type type in new[] { typeof(Core.LocalStorage), typeof(Utils.IAP) })
                type.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Core.Game.Instance.EndGame();
            Core.Game.Instance.Rules = null;
            GameStart.Scenes.Register();
            Host.LoadScene(0);
        }

        public static KeyValuePair<string, object> Setting(string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        /// <summary>Runs frames of a fixed length covering the given seconds of game time.</summary>
        public static void Play(float seconds, float frame = 0.05f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frame)
                Host.Step(frame);
        }

        /// <summary>Runs frames in real time until the condition holds; false if it never does.</summary>
        public static bool PlayUntil(Func<bool> condition, float maxSeconds = 15f)
        {
            return Host.Run(int.MaxValue, maxSeconds, condition);
        }
    }
}
