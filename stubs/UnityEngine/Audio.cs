// Stand-in for the engine's audio (AudioSource, AudioClip, UnityEngine.Audio's AudioMixer and AudioMixerGroup).
// Not the engine: no sound device; the sources keep what they play so the start can show it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		readonly float mLength;
		internal AudioClip(float length) { mLength = length; }
		public float length => mLength;
		public void UnloadAudioData() { }
	}

	public sealed class AudioSource : Behaviour
	{
		internal static List<AudioSource> all = new List<AudioSource>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		[NonSerialized] bool playing, paused;
		[NonSerialized] float startedAt, oneShotUntil;
		/// <summary>The last clip given to PlayOneShot.</summary>
		public AudioClip lastOneShot { get; private set; }

		/// <summary>Playing from Play until Stop, or until the clip's length has passed (unless it loops), or a one-shot.</summary>
		public bool isPlaying => (playing && !paused && (loop || clip == null || Time.time - startedAt < clip.length / Math.Max(pitch, 0.01f)))
			|| Time.time < oneShotUntil;

		public void Play() { playing = clip != null; paused = false; startedAt = Time.time; }
		public void Stop() { playing = paused = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			lastOneShot = clip;
			if (clip != null) oneShotUntil = Math.Max(oneShotUntil, Time.time + clip.length);
		}
	}
}

namespace UnityEngine.Audio
{
	public sealed class AudioMixerGroup : Object
	{
		public AudioMixerGroup(string name) { mName = name; }
	}

	/// <summary>A mixer with the exposed parameters the start names (each starting at 0 dB).</summary>
	public sealed class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
		public AudioMixer(string name, params string[] exposedParameters)
		{
			mName = name;
			foreach (string p in exposedParameters) exposed[p] = 0;
		}
		public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
		public bool SetFloat(string name, float value)
		{
			if (!exposed.ContainsKey(name)) return false;
			exposed[name] = value;
			return true;
		}
	}
}
