// Stand-in for the Unity engine: MonoBehaviour (life cycle messages by reflection, coroutines, Invoke) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[EngineState] internal bool m_awoken, m_enabledCalled, m_started;

		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		// The most derived method of that name (any access level), as Unity finds its messages.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
					{
						m = mi;
						if (mi.GetParameters().Length == 0) break;
					}
			s_methods[(type, name)] = m;
			return m;
		}

		internal object Call(string method)
		{
			MethodInfo m = FindMethod(GetType(), method);
			// A missing message is skipped silently, as Unity does for Awake or Update, but this
			// path also serves Invoke, where Unity logs an error for a missing method and this
			// stub does not.
			if (m == null) return null;
			try { return m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[1]); }
			catch (TargetInvocationException e) { EngineLoop.LogException(e.InnerException); return null; }
		}

		internal void AwakeAndEnable()
		{
			if (m_destroyed || !gameObject.activeInHierarchy) return;
			if (!m_awoken)
			{
				m_awoken = true;
				Call("Awake");
			}
			if (!m_enabledCalled && !m_destroyed && gameObject.activeInHierarchy)
			{
				m_enabledCalled = true;
				Call("OnEnable");
			}
		}

		internal void RunStart()
		{
			m_started = true;
			if (Call("Start") is System.Collections.IEnumerator routine) StartCoroutine(routine);
		}

		internal void Disable()
		{
			if (!m_enabledCalled) return;
			m_enabledCalled = false;
			Call("OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			EngineLoop.s_coroutines.Add(c);
			c.Step();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName);
			// A name with no matching method throws here, while Unity reports that the coroutine
			// couldn't be started and does not throw.
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }));
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.s_coroutines)
				if (c.m_owner == this) c.m_done = true;
		}

		public void Invoke(string methodName, float time) { EngineLoop.s_invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.s_time + time }); }
		public void CancelInvoke() { EngineLoop.s_invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { EngineLoop.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking() { return EngineLoop.s_invokes.Exists(i => i.owner == this); }
		public bool IsInvoking(string methodName) { return EngineLoop.s_invokes.Exists(i => i.owner == this && i.method == methodName); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	// A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal List<IEnumerator> m_stack = new List<IEnumerator>();
		internal bool m_done;
		internal int m_afterFrame;          // resumes in a frame later than this one
		internal double m_until;            // and not before this time
		internal bool m_endOfFrame;
		internal Coroutine m_waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Add(routine);
		}

		internal bool Ready(bool endOfFramePhase)
		{
			if (m_done) return false;
			if (m_endOfFrame) return endOfFramePhase;
			if (endOfFramePhase) return false;
			if (m_waitFor != null) return m_waitFor.m_done;
			return Time.s_frameCount > m_afterFrame && Time.s_time + 1e-4 >= m_until;
		}

		internal void Step()
		{
			m_endOfFrame = false;
			m_waitFor = null;
			m_until = 0;
			while (!m_done)
			{
				IEnumerator top = m_stack[m_stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineLoop.LogException(e); m_done = true; return; }
				if (!more)
				{
					m_stack.RemoveAt(m_stack.Count - 1);
					if (m_stack.Count == 0) m_done = true;
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested) { m_stack.Add(nested); continue; }
				m_afterFrame = Time.s_frameCount;
				if (yielded is WaitForSeconds w) m_until = Time.s_time + w.m_seconds;
				else if (yielded is WaitForEndOfFrame) m_endOfFrame = true;
				else if (yielded is Coroutine c) m_waitFor = c;
				return;
			}
		}
	}
}
