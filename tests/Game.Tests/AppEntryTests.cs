using EntryPoint;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AppEntryTests
    {
        [Fact]
        public void DestroyGameObjectWaitsForItsDelay()
        {
            Stage.Open();
            GameObject effect = new GameObject("effect");
            // The start screen reloads its scene when it finds no server; the effect outlives that.
            Object.DontDestroyOnLoad(effect);

            AppEntry.DestroyGameObject(effect, 1f);
            Stage.Play(0.9f);
            Assert.True(effect != null);
            Stage.Play(0.2f);
            Assert.True(effect == null);
        }

        [Fact]
        public void SoundSwitchMutesItsSourceAndSurvivesASceneReload()
        {
            Stage.Open();
            AppEntry entry = AppEntry.Instance;
            AudioSource source = entry.GetComponent<AudioSource>();

            entry.EnableSound = false;
            Assert.True(source.mute);
            entry.EnableSound = true;
            Assert.False(source.mute);

            Application.LoadLevel(0);
            Stage.Play(0.2f);
            Assert.True(entry != null);
            Assert.Same(entry, AppEntry.Instance);
            Assert.Contains("Scene loaded: Start", AppEntry.Instance.Log);
        }
    }
}
