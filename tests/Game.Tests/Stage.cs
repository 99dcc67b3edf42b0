using System;
using System.IO;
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

        public static void Open()
        {
            Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Host.Reset(Folder, Path.Combine(AppContext.BaseDirectory, "settings.json"));
            GameStart.Scenes.Register();
            Host.LoadScene(0);
        }

        /// <summary>Runs frames of a fixed length covering the given seconds of game time.</summary>
        public static void Play(float seconds, float frame = 0.05f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frame)
                Host.Step(frame);
        }
    }
}
