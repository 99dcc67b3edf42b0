/*
 * Base asset type for sounds that configure and play a given AudioSource.
 */
using UnityEngine;

namespace Utils.Audio{
	public abstract class AudioEvent : ScriptableObject
	{
		public abstract void Play(AudioSource source);
	}
}
