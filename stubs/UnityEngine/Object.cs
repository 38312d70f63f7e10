// Stand-in for the Unity engine, not Unity itself: objects, components and transforms, only the members
// that the game's scripts, the host and the tests call. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		public virtual string name { get; set; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => Player.destroyed.Add(obj);

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which keeps the object alive across scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		// Copies the object and its children with fresh components; the copy has no parent.
		public static T Instantiate<T>(T original) where T : Object
		{
			// The copy's behaviours get Awake only in the next Player.Frame, unlike Unity, which
			// calls Awake on an active copy inside Instantiate.
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = source.Copy();
			copy.name = source.name + "(Clone)";
			return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Player.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
		}

		internal Object Clone() => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<RectTransform>();
			Player.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		// Only objects active in the hierarchy take part, as in Unity.
		public T[] GetComponentsInChildren<T>()
		{
			if (!activeInHierarchy) return new T[0];
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		/// <summary>
		/// A tag that was never defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Player.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		/// <summary>
		/// Compares the whole name only, unlike Unity, which reads a name containing "/" as a path.
		/// </summary>
		public static GameObject Find(string name) => Player.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

		internal GameObject Copy()
		{
			GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
			foreach (Component component in components.Skip(1))
				copy.components.Add(component.CopyTo(copy));
			foreach (Transform child in transform.children)
				child.gameObject.Copy().transform.SetParent(copy.transform, false);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal bool awoken, started;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

		// A fresh component with the same field values; its events get no listeners of the original.
		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)Clone();
			copy.gameObject = owner;
			copy.awoken = copy.started = false;
			for (Type type = GetType(); type != null; type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(this) != null)
						field.SetValue(copy, Activator.CreateInstance(field.FieldType));
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];
		public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

		// Also stops the coroutine that calls it: it never resumes.
		public void StopAllCoroutines() => Player.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.stopped = true);

		public void StopCoroutine(IEnumerator routine) => Player.coroutines.Where(c => c.routine == routine).ToList().ForEach(c => c.stopped = true);
	}
}
