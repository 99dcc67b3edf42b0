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

            Application.LoadLevel(0);
            Stage.Play(0.1f);
            Assert.Same(entry, AppEntry.Instance);
            Assert.Single(Object.FindObjectsOfType<AppEntry>());
            Assert.False(AppEntry.Instance.EnableSound);

            AppEntry.Instance.EnableSound = true;
            Assert.False(source.mute);
            Assert.Contains("Scene loaded: Start", AppEntry.Instance.Log);
        }
    }
}
