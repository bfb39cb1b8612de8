// Stand-in for the Unity engine: the frame loop the host drives (posts, Start, Update, coroutines, Invoke, destroys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Each frame moves the clock on by this fixed step, while Unity's frame length follows
		/// real time.
		/// </summary>
		public const float FrameLength = 0.1f;
		public static string PendingScene;
		public static bool QuitRequested;

		internal class Invocation { public MonoBehaviour owner; public string method; public double due; }

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		static List<Object> s_destroyQueue = new List<Object>();
		static List<Action> s_posts = new List<Action>();

		public static void Post(Action action) { s_posts.Add(action); }

		// Something waits for the next frame: posted actions, a scene load, destroys, a Start, an Invoke due by then.
		// (Coroutines are left out: some loop for as long as their screen shows.)
		public static bool HasPending
		{
			get
			{
				return s_posts.Count > 0 || PendingScene != null || s_destroyQueue.Count > 0
					|| s_behaviours.Exists(mb => !mb.m_started && mb.m_enabledCalled)
					|| s_invokes.Exists(i => i.due <= Time.s_time + 1e-4);
			}
		}

		public static void RunFrame()
		{
			Time.s_frameCount++;
			Input.BeginFrame();

			List<Action> posts = s_posts;
			s_posts = new List<Action>();
			foreach (Action post in posts)
			{
				try { post(); }
				catch (Exception e) { LogException(e); }
			}

			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (!mb.m_started && mb.m_enabledCalled && !mb.m_destroyed)
					{
						any = true;
						mb.RunStart();
					}
			}

			// Only Update is sent, while Unity also sends FixedUpdate and LateUpdate, which no
			// behaviour receives in this loop.
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_enabledCalled && !mb.m_destroyed) mb.Call("Update");

			StepCoroutines(false);

			foreach (Invocation i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i) || i.due > Time.s_time + 1e-4) continue;
				s_invokes.Remove(i);
				if (!i.owner.m_destroyed) i.owner.Call(i.method);
			}

			StepCoroutines(true);

			while (s_destroyQueue.Count > 0)
			{
				Object o = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}

			Input.EndFrame();
			Time.s_time = Time.s_frameCount * (double)FrameLength;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (c.Ready(endOfFrame)) c.Step();
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void LogException(Exception e)
		{
			// Writes to standard error instead of Unity's console.
			Console.Error.WriteLine("Exception: " + e);
		}

		// Activation of a hierarchy: Awake (first time) and OnEnable on every behaviour now active, parents first.
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && go.activeInHierarchy) mb.AwakeAndEnable();
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) Activate(child.gameObject);
		}

		// Deactivation: OnDisable on every enabled behaviour that was active, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					mb.Disable();
				}
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == mb) co.m_done = true;
		}

		internal static void QueueDestroy(Object o) { if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				go.transform.SetParentSilently(null);
			}
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb) { StopCoroutines(mb); mb.Disable(); }
				DestroyComponent(c);
				c.gameObject.m_components.Remove(c);
			}
			else o.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				s_invokes.RemoveAll(i => i.owner == mb);
				if (mb.m_awoken) mb.Call("OnDestroy");
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
		}

		public static void UnloadScene()
		{
			foreach (GameObject go in RootObjects())
				if (!go.m_dontDestroyOnLoad) DestroyNow(go);
		}

		public static List<GameObject> RootObjects()
		{
			return s_objects.FindAll(go => go.transform.m_parent == null && !go.m_destroyed);
		}

		public static void ResetAll()
		{
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_posts.Clear();
			Time.s_time = 0;
			Time.s_frameCount = 0;
			Input.Reset();
			PlayerPrefs.DeleteAll();
			PendingScene = null;
			QuitRequested = false;
		}
	}
}
