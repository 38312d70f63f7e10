// Stand-in for the Unity engine, not Unity itself: assets, audio and animation that play for their clip's
// length over simulated time. It plays no sound and draws nothing.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) => this.text = text;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioMixerGroup outputAudioMixerGroup;
		bool playing;
		float startedAt;

		// Playing from Play until Stop or Pause, or for a non-looping clip until its length has passed.
		public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() => playing = false;
		public void Pause() => playing = false;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		AnimationClip playingClip;
		float startedAt;

		public bool isPlaying => playingClip != null && Time.time - startedAt < playingClip.length;
		public bool Play() { playingClip = clip; startedAt = Time.time; return clip != null; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	// Keeps its exposed floats.
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
		public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
		public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
	}
}
