// Stand-in for the Unity engine: Component, Behaviour, Transform and RectTransform (hierarchy, sibling order, plain positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[EngineState] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type t) { return m_gameObject.GetComponent(t); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component { }

	public class Transform : Component, IEnumerable
	{
		[EngineState] internal Transform m_parent;
		[EngineState] internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// Adds up parent positions only, while Unity also applies each parent's rotation and
			// scale, so results agree only under unrotated, unscaled parents.
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}
		/// <summary>
		/// Likewise a plain offset, while Unity's version also undoes rotation and scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		internal Transform Root { get { return m_parent == null ? this : m_parent.Root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			SetParentSilently(p);
			if (worldPositionStays) position = world;
			bool now = gameObject.activeInHierarchy;
			if (was != now)
			{
				if (now) EngineLoop.Activate(gameObject); else EngineLoop.Deactivate(gameObject);
			}
		}

		internal void SetParentSilently(Transform p)
		{
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
		}

		/// <summary>
		/// A root object reports 0 here, while Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, while Unity reorders root objects within the
			// scene.
			if (m_parent == null) return;
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { if (m_parent != null) SetSiblingIndex(m_parent.m_children.Count); }

		// Find by child name, or by a path "a/b"; a placeholder supplies a missing child (a placeholder too).
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (c.name == part) { next = c; break; }
				if (next == null && t.gameObject.IsPlaceholder && !t.m_destroyed)
				{
					var go = new GameObject(part) { IsPlaceholder = true };
					go.transform.SetParent(t, false);
					next = go.transform;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }

		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Built from sizeDelta and pivot alone, while Unity derives the size from the anchors and
		/// the parent's rect when the anchors are apart.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool vertical = edge == Edge.Top || edge == Edge.Bottom;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1 : 0;
			float p = vertical ? pivot.y : pivot.x;
			float pos = end ? -inset - size * (1 - p) : inset + size * p;
			if (vertical) { anchorMin.y = anchor; anchorMax.y = anchor; sizeDelta.y = size; anchoredPosition.y = pos; }
			else { anchorMin.x = anchor; anchorMax.x = anchor; sizeDelta.x = size; anchoredPosition.x = pos; }
		}
	}
}
