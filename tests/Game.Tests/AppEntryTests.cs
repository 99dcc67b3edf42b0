/*
 * Checks that the AppEntry singleton outlives a reload of scene 0, which logs as the Start scene,
 * and that the reload sets EnableSound back to true after the test turned it off.
 */
using EntryPoint;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AppEntryTests
    {
        [Fact]
        public void TheAppEntrySurvivesASceneReloadAndTheStartScreenTurnsItsSoundBackOn()
        {
            Stage.Open();
            AppEntry entry = AppEntry.Instance;
            entry.EnableSound = false;

            Application.LoadLevel(0);
            Stage.Play(0.2f);
            Assert.True(entry != null);
            Assert.Same(entry, AppEntry.Instance);
            Assert.True(entry.EnableSound);
            Assert.Contains("Scene loaded: Start", AppEntry.Instance.Log);
        }
    }
}
