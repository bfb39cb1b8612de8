// The start of the program: plays the engine's part for the game's scripts. It starts the backend
// stand-in, builds the scene the game asks for from a list of root behaviours with their
// serialized fields filled as a scene file would, runs frames and carries out a player's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.UI;

public class GameHost
{
	// A scene is its root behaviours, each on an active GameObject named after its type; "name=Type"
	// makes an object of a base class that fields of that name receive.
	public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
	{
		{ "Splash", new[] { "SplashManager", "ChooseAccountScreenManager", "LoginScreenManager", "UserRegisterScreenManager",
			"ForgottenPasswordScreenManager", "ResetPasswordScreenManager", "MessageScreenManager", "AppQuitScreenManager",
			"GSManager", "SoundController", "MusicController" } },
	};

	const int MaxSettleFrames = 600;
	static readonly Assembly GameAssembly = typeof(Utility).Assembly;
	static readonly BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	readonly DateTime m_started = DateTime.UtcNow;
	List<GameObject> m_sceneObjects = new List<GameObject>();

	public string SceneName { get; private set; }
	public bool Quit { get { return EngineLoop.QuitRequested; } }

	public GameHost() : this(Path.Combine(AppContext.BaseDirectory, "data")) {}

	public GameHost(string dataDir)
	{
		EngineLoop.ResetAll();
		BackendServer.Start(dataDir);
		LoadScene("Splash");
		Settle();
	}

	public void LoadScene(string name)
	{
		EngineLoop.UnloadScene();
		SceneName = name;
		var entries = Scenes[name].Select(e => e.Split('=')).Select(p => new { Name = p[0], Type = GameAssembly.GetType(p[p.Length - 1]) })
			.Where(e => e.Type != null).ToList();
		m_sceneObjects = new List<GameObject>();
		var behaviours = new List<MonoBehaviour>();
		foreach (var e in entries)
		{
			var go = new GameObject(e.Name);
			go.IsPlaceholder = true;
			go.SetActive(false);
			behaviours.Add((MonoBehaviour)go.AddComponent(e.Type));
			m_sceneObjects.Add(go);
		}
		foreach (var b in behaviours)
			FillFields(b, behaviours);
		foreach (var go in m_sceneObjects)
			go.SetActive(true);
	}

	// Fills every serialized field of a Unity object type the way a scene file would.
	void FillFields(MonoBehaviour owner, List<MonoBehaviour> scene)
	{
		for (var t = owner.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
		{
			foreach (var f in t.GetFields(InstanceFields))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)))
					continue;
				if (f.GetValue(owner) is UnityEngine.Object existing && existing != null)
					continue;
				Type ft = f.FieldType;
				if (ft.IsArray && IsUnityType(ft.GetElementType()))
				{
					var array = Array.CreateInstance(ft.GetElementType(), 3);
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Placeholder(owner, f.Name + i, ft.GetElementType()), i);
					f.SetValue(owner, array);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsUnityType(ft.GetGenericArguments()[0]))
				{
					var list = (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < 3; i++)
						list.Add(Placeholder(owner, f.Name + i, ft.GetGenericArguments()[0]));
					f.SetValue(owner, list);
				}
				else if (IsUnityType(ft))
				{
					var inScene = scene.FirstOrDefault(b => b.gameObject.name == f.Name && ft.IsInstanceOfType(b))
						?? scene.FirstOrDefault(b => b.GetType() == ft);
					f.SetValue(owner, inScene != null ? (ft == typeof(GameObject) ? (object)inScene.gameObject : inScene) : Placeholder(owner, f.Name, ft));
				}
			}
		}
	}

	static bool IsUnityType(Type t)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(t);
	}

	// Content the scene file would hold that is not written: a placeholder child named after the field.
	static UnityEngine.Object Placeholder(MonoBehaviour owner, string name, Type type)
	{
		var go = new GameObject(name);
		go.IsPlaceholder = true;
		go.transform.SetParent(owner.transform);
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform) || type == typeof(RectTransform))
			return go.transform;
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			return go.GetComponent(type);
		return null;
	}

	// Runs one frame, keeping the game's time no ahead of the clock, and loads a scene the game asked for.
	public void Frame()
	{
		double ahead = Time.time - (DateTime.UtcNow - m_started).TotalSeconds;
		if (ahead > 0)
			Thread.Sleep(TimeSpan.FromSeconds(ahead));
		EngineLoop.RunFrame();
		if (EngineLoop.PendingScene != null)
		{
			string scene = EngineLoop.PendingScene;
			EngineLoop.PendingScene = null;
			LoadScene(scene);
		}
	}

	// Runs frames until nothing is waiting for the next one.
	public void Settle()
	{
		Frame();
		for (int i = 0; i < MaxSettleFrames && !Quit && EngineLoop.HasPending; i++)
			Frame();
		Frame();
	}

	public void Wait(double seconds)
	{
		float end = Time.time + (float)seconds;
		while (Time.time < end && !Quit)
			Frame();
	}

	// One player's action; returns the screen after it.
	public string Do(string command)
	{
		string[] words = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return Screen();
		switch (words[0])
		{
			case "tap":
				Tap(words[1], words.Length > 2 ? words[2] : null);
				break;
			case "set":
				Set(words[1], words.Length > 2 ? words[2] : string.Empty);
				break;
			case "back":
				Input.SetKeyDown(KeyCode.Escape);
				break;
			case "wait":
				Wait(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			default:
				return "unknown command: " + words[0] + "\n";
		}
		Settle();
		return Screen();
	}

	// The active object of that name, searched from the scene's roots.
	public GameObject Find(string name)
	{
		return AllActive().FirstOrDefault(go => go.name == name);
	}

	IEnumerable<GameObject> AllActive()
	{
		var queue = new Queue<GameObject>(EngineLoop.RootObjects().Where(g => g != null && g.activeInHierarchy));
		while (queue.Count > 0)
		{
			var go = queue.Dequeue();
			yield return go;
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					queue.Enqueue(child.gameObject);
		}
	}

	void Tap(string target, string argument)
	{
		int dot = target.LastIndexOf('.');
		var go = Find(target.Substring(0, dot)) ?? throw new ArgumentException("no active object " + target.Substring(0, dot));
		string method = target.Substring(dot + 1);
		foreach (var c in go.GetComponents<MonoBehaviour>())
		{
			var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				continue;
			var parameters = m.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
			m.Invoke(c, args);
			return;
		}
		throw new ArgumentException("no method " + target);
	}

	void Set(string target, string value)
	{
		int dot = target.LastIndexOf('.');
		var go = Find(target.Substring(0, dot)) ?? throw new ArgumentException("no active object " + target.Substring(0, dot));
		string field = target.Substring(dot + 1);
		foreach (var c in go.GetComponents<MonoBehaviour>())
		{
			var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null)
				continue;
			object current = f.GetValue(c);
			if (current is InputField input)
				input.text = value;
			else if (current is Toggle toggle)
				toggle.isOn = bool.Parse(value);
			else if (current is Slider slider)
				slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			else
				f.SetValue(c, Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			return;
		}
		throw new ArgumentException("no field " + target);
	}

	// Each active Text's path and text, and the buttons (the methods bound to them) of each active screen.
	public string Screen()
	{
		var sb = new StringBuilder();
		sb.Append("[").Append(SceneName).Append("]\n");
		foreach (var go in AllActive())
		{
			foreach (var text in go.GetComponents<Text>())
				if (!string.IsNullOrEmpty(text.text))
					sb.Append(PathOf(go.transform)).Append(": ").Append(text.text).Append('\n');
			foreach (var b in go.GetComponents<MonoBehaviour>().Where(b => b.GetType().Assembly == GameAssembly))
			{
				var buttons = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(m => m.DeclaringType.Assembly == GameAssembly && ButtonName.IsMatch(m.Name)).Select(m => "[" + m.Name + "]").ToList();
				if (buttons.Count > 0)
					sb.Append(PathOf(go.transform)).Append(" ").Append(string.Join(" ", buttons)).Append('\n');
			}
		}
		return sb.ToString();
	}

	static readonly System.Text.RegularExpressions.Regex ButtonName = new System.Text.RegularExpressions.Regex("(Delegate|Degelate|delegate)$");

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
