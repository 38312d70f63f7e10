// Stand-in for the Unity engine, not Unity itself: the player loop (Awake, Start, Update, coroutines and
// Destroy over simulated time), input, time and the other static services the game's scripts call.
// Player is the one member Unity lacks: the host's entry to run frames and press keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyed = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;
		public static bool quit;

		// Empties the scene, as a fresh start of the player does.
		public static void Reset()
		{
			objects.Clear();
			destroyed.Clear();
			coroutines.Clear();
			Time.time = 0;
			quit = false;
		}

		// Runs one frame of step seconds, with key held down for this frame only.
		public static void Frame(float step, KeyCode key = KeyCode.None)
		{
			frame++;
			Time.deltaTime = step;
			Time.time += step;
			Input.pressed = key;
			while (Call("Awake", b => !b.awoken, b => b.awoken = true) || Call("Start", b => b.awoken && !b.started, b => b.started = true)) { }
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started).ToList())
				if (behaviour.isActiveAndEnabled)
					Invoke(behaviour, "Update");
			// Coroutines resume even when their object is inactive, unlike Unity, which stops them
			// when the object is deactivated.
			Resume(c => !(c.wait is WaitForEndOfFrame) && c.frame < frame && Ready(c));
			Resume(c => c.wait is WaitForEndOfFrame);
			// Only GameObjects are removed; a destroyed component stays, unlike Unity, which
			// removes it.
			foreach (GameObject gone in destroyed.OfType<GameObject>().ToList())
				Remove(gone);
			destroyed.Clear();
			Input.pressed = KeyCode.None;
		}

		static IEnumerable<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>();

		// Calls a message once on each active behaviour that still wants it; true when any was called.
		static bool Call(string message, Func<MonoBehaviour, bool> wants, Action<MonoBehaviour> mark)
		{
			List<MonoBehaviour> due = Behaviours().Where(wants).ToList();
			foreach (MonoBehaviour behaviour in due)
			{
				mark(behaviour);
				Invoke(behaviour, message);
			}
			return due.Count > 0;
		}

		static void Invoke(MonoBehaviour behaviour, string message)
		{
			behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null);
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is WaitForSeconds seconds) return Time.time - c.since >= seconds.seconds - 1e-4f;
			if (c.wait is WaitUntil until) return until.predicate();
			return true;
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToList())
				if (!c.stopped && ready(c))
					Step(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (!c.routine.MoveNext() || c.stopped)
			{
				c.stopped = true;
				coroutines.Remove(c);
				return;
			}
			c.wait = c.routine.Current;
			c.since = Time.time;
			c.frame = frame;
		}

		static void Remove(GameObject gone)
		{
			gone.transform.SetParent(null);
			foreach (GameObject o in objects.Where(o => o == gone || IsUnder(o.transform, gone.transform)).ToList())
			{
				objects.Remove(o);
				coroutines.RemoveAll(c => c.owner.gameObject == o);
			}
		}

		static bool IsUnder(Transform t, Transform root) => t.parent != null && (t.parent == root || IsUnder(t.parent, root));
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float since;
		internal int frame;
		internal bool stopped;
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	public class WaitUntil
	{
		internal Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None, Space, Escape }

	public static class Input
	{
		internal static KeyCode pressed;
		public static bool anyKey => pressed != KeyCode.None;
		public static bool GetKeyDown(KeyCode key) => pressed == key;
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) => prefs.Remove(key);
		public static void SetString(string key, string value) => prefs[key] = value;
		public static string GetString(string key) => prefs.TryGetValue(key, out string value) ? value : "";
	}

	public static class Application
	{
		/// <summary>
		/// Only sets the flag that the host loop checks, where Unity closes the application.
		/// </summary>
		public static void Quit() => Player.quit = true;
	}

	public static class Debug
	{
		/// <summary>
		/// Writes nothing, unlike Unity, which logs the message.
		/// </summary>
		public static void Log(object message) { }
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Log10(float f) => MathF.Log10(f);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
	}
}
