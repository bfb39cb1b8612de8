// Stand-in for the Unity engine: Object (identity, destroyed==null, Instantiate with field copy, Destroy) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// The type argument is ignored and nothing reads this attribute, while Unity adds the named
	/// components in AddComponent.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Field)] internal class EngineState : Attribute { }

	public class Object
	{
		static int s_nextId;
		[EngineState] string m_name;
		[EngineState] internal bool m_destroyed;
		[EngineState] int m_id = ++s_nextId;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public int GetInstanceID() { return m_id; }
		public override string ToString() { return name; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_destroyed); }
		public override int GetHashCode() { return m_id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) && IsNull(b) || ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			// Marks the whole root tree even when obj belongs to a child, while Unity applies
			// DontDestroyOnLoad only to root objects and warns otherwise.
			go.transform.Root.gameObject.m_dontDestroyOnLoad = true;
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in EngineLoop.s_objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is T t) return t;
			return null;
		}

		// Instantiate: the hierarchy is built first, fields are copied with references into it remapped, then the clone
		// is parented and the life cycle (Awake/OnEnable) runs where the clone is active.
		static Object Clone(Object original, Transform parent)
		{
			// Only a GameObject or Component can be cloned here, and any other Object fails this
			// cast, while Unity's Instantiate also copies assets such as a Material.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneHierarchy(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c)
				{
					CopyFields(c, (Component)pair.Value, map);
					((Component)pair.Value).OnCloned();
				}
			if (parent != null) root.transform.SetParentSilently(parent);
			if (root.activeInHierarchy) EngineLoop.Activate(root);
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.IsPlaceholder = src.IsPlaceholder;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
				if (!(c is Transform)) map[c] = go.AttachComponent(c.GetType());
			foreach (Transform child in src.transform.m_children)
			{
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.m_parent = go.transform;
				go.transform.m_children.Add(childClone.transform);
			}
			return go;
		}

		// Engine components copy all their state (but the engine's bookkeeping); the game's components copy their
		// serialized fields only, as Unity does (other fields keep their initial values).
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(EngineState), false)) continue;
					if (f.DeclaringType.Assembly != typeof(Object).Assembly && !(IsSerializedField(f) && IsSerializableType(f.FieldType))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			// A UnityEvent becomes a new empty instance, so its persistent listeners are lost,
			// while Unity carries them over to the clone.
			if (value is Events.UnityEventBase) return Activator.CreateInstance(t);
			if (value is Array array)
			{
				Array arrayCopy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
				return arrayCopy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList listCopy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) listCopy.Add(CopyValue(item, map));
				return listCopy;
			}
			if (IsSerializableType(t) && t.Assembly != typeof(Object).Assembly)
			{
				object objectCopy = Activator.CreateInstance(t, true);
				CopyFields(value, objectCopy, map);
				return objectCopy;
			}
			return value;
		}

		public static bool IsSerializedField(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(EngineState), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));
		}
	}
}
