// Stand-in for the Unity engine: GameObject (components, activation, placeholders for unwritten scene/prefab content).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Scene or prefab content that is not written: Find on its transform and GetComponent supply what is asked.
		public bool IsPlaceholder;
		// Fills the serialized fields of a component that a placeholder supplied, before its Awake (set by the host).
		public static Action<Component> FillPlaceholderComponent;

		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, while Unity gives a plain Transform unless
			// the object is a UI element.
			m_transform = (Transform)AttachComponent(typeof(RectTransform));
			EngineLoop.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was == activeInHierarchy) return;
			if (value) EngineLoop.Activate(this); else EngineLoop.Deactivate(this);
		}

		internal Component AttachComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.s_behaviours.Add(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) { return AddComponent(t, false); }
		Component AddComponent(Type t, bool supplied)
		{
			if (t == typeof(Transform) || t == typeof(RectTransform)) return m_transform;
			// RequireComponent is not honoured: Unity would first add the components that t
			// requires, while this stub adds only t.
			Component c = AttachComponent(t);
			if (supplied && FillPlaceholderComponent != null) FillPlaceholderComponent(c);
			if (c is MonoBehaviour mb && activeInHierarchy) mb.AwakeAndEnable();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (Component c in m_components)
				if (t.IsInstanceOfType(c)) return c;
			// Unity returns null for a missing component and never adds one, while this stub
			// supplies one for placeholders.
			return Supply(t);
		}

		public T[] GetComponents<T>()
		{
			var matches = new List<T>();
			foreach (Component c in m_components)
				if (c is T x) matches.Add(x);
			return matches.ToArray();
		}

		Component Supply(Type t)
		{
			if (!IsPlaceholder || m_destroyed) return null;
			if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) t = typeof(UI.Image);
			else if (t == typeof(UI.Selectable)) t = typeof(UI.Button);
			if (t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t)) return null;
			// Content that was there all along has started already.
			Component c = AddComponent(t, true);
			if (c is MonoBehaviour mb && mb.m_enabledCalled && !mb.m_started) mb.RunStart();
			return c;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type t) { return GetComponentInChildren(t, false); }
		public Component GetComponentInChildren(Type t, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(t, includeInactive, found, true);
			return found.Count > 0 ? found[0] : Supply(t);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<Component>();
			Collect(typeof(T), includeInactive, found, false);
			var matches = new T[found.Count];
			for (int i = 0; i < matches.Length; i++) matches[i] = (T)(object)found[i];
			return matches;
		}

		void Collect(Type t, bool includeInactive, List<Component> found, bool first)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
				if (t.IsInstanceOfType(c)) { found.Add(c); if (first) return; }
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.Collect(t, includeInactive, found, first);
				if (first && found.Count > 0) return;
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform p = m_transform; p != null; p = p.m_parent)
				if (p.gameObject.activeInHierarchy)
					foreach (Component c in p.gameObject.m_components)
						if (c is T x) return x;
			return default(T);
		}
	}
}
