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
		{ "Menu", new[] { "MenuManager", "TopPanelManager", "BottomPanelManager", "EnergyPanelManager", "NotificationPanelManager",
			"FTUEManager", "TopTipsManager",
			"homeScr=BaseScreen", "missionScr=MissionsScreenManager", "notificationsScr=NotificationsScreenManager",
			"inventoryScr=ItemsScreenManager", "menuScr=MenuScreenManager", "helpAndFAQScr=BaseScreen", "settingsScr=BaseScreen",
			"PropertiesScreenManager", "UnitsScreenManager", "LeadersScreenManager", "ShopScreenManager", "PlayerProfileScreenManager",
			"BankScreenManager", "HospitalScreenManager", "MilitaryDrillsScreenManager", "CaptainsAssignmentsScreenManager",
			"homeScr/SkillsPanel=SkillsPanel", "homeScr/CommandingPanel=CommandingPanel",
			"SpOpsScreenManager", "RewardsScreenManager", "TasksScreenManager", "BattleGroundScreenManager", "OpponentInfoScreenManager",
			"UnitSelectionScreenManager", "BattleScreenManager", "BattleResultScreenManager",
			"inventoryScr/suppliesStorePanel=InventoryStorePanel", "inventoryScr/ammoStorePanel=InventoryStorePanel",
			"inventoryScr/bronzeShieldStorePanel=InventoryStorePanel", "inventoryScr/silverShieldStorePanel=InventoryStorePanel",
			"inventoryScr/goldShieldStorePanel=InventoryStorePanel", "inventoryScr/platinumShieldStorePanel=InventoryStorePanel",
			"PlayerProfileScreenManager/rankingPanel=RankingPanel",
			"InfoPopup", "ConfirmPopup", "ConnectionLostPopup", "LevelUpPopup", "NotEnoughResourcePopup", "SkipTimePopup",
			"InstantCompleteUpgradePopup", "LimitReachedPopup", "UserRegisterPopup", "NPCOneTextPopup", "SergeantReportingPopup",
			"FTUEBattlePopup", "CashFlowDetailPopup", "FacilityPropertyInfoPopup", "IncomePropertyInfoPopup", "DefenseDeployPopup",
			"UnitDeployPopup", "MissileDeployPopup", "MoreUnitsPopup", "UpgradeUnitsPopup", "InventoryItemBuyPopup", "AmmoRefillPopup",
			"SupplyRefillPopup", "HonorCollectRewardPopup", "CaptainPopup", "PremiumCaptainPopup", "MercenaryPopup",
			"AssignmentRewardPopup", "TaskEngageRewardPopup", "TaskCompletedPopup", "SectorCompletedPopup", "SpOpsRewardPopup",
			"ShieldDeactivateConfirmPopup", "OpponentShieldActiveInfoPopup", "IntelligenceUnlockDetailPopup",
			"IAPManager", "GSManager", "SoundController", "MusicController" } },
	};

	// What a scene file wires besides its objects' fields: "Object.toggle>Method" makes the toggle call the
	// object's Method (given the toggle, its value or nothing, as the method takes) when it changes, the
	// toggles of one object sharing a ToggleGroup in which the first listed starts on; "Object.field=Name"
	// sets the field to the scene's object Name (an enum field to its value Name), "Object.field=" leaves it empty.
	public static readonly Dictionary<string, string[]> Wiring = new Dictionary<string, string[]>
	{
		{ "Menu", new[] { "inventoryScr.invetoryToggle>ToggleDelegate", "inventoryScr.storeToggle>ToggleDelegate",
			"suppliesStorePanel.itemType=Supplies", "ammoStorePanel.itemType=Ammo", "bronzeShieldStorePanel.itemType=BronzeShield",
			"silverShieldStorePanel.itemType=SilverShield", "goldShieldStorePanel.itemType=GoldShield", "platinumShieldStorePanel.itemType=PlatinumShield",
			"rankingPanel.powerRankingToggle>PowerRankingToggleDelegate", "rankingPanel.pvpWinsRankingToggle>PvPWinsRankingToggleDelegate",
			"BottomPanelManager.homeToggle>HomeToggleDelegate", "BottomPanelManager.alertToggle>NotificationsToggleDelegate",
			"BottomPanelManager.invertoryItemsToggle>InventoryToggleDelegate", "BottomPanelManager.menuToggle>MenuToggleDelegate",
			"homeScr.backScreenObj=", "notificationsScr.backScreenObj=", "inventoryScr.backScreenObj=", "menuScr.backScreenObj=",
			"BattleGroundScreenManager.opponentListToggle>OpponentListToggleDelegate", "BattleGroundScreenManager.battleLogToggle>BattleLogToggleDelegate",
			"BattleScreenManager.backScreenObj=" } },
	};

	const int MaxSettleFrames = 600;
	const int MaxFillDepth = 4;
	const int PlaceholderCount = 7;
	// Fields typed with these get the scene's object of that name or type, never a placeholder.
	static readonly HashSet<string> BaseClasses = new HashSet<string> { "BaseUI", "BaseScreen", "BasePopup", "BasePanel", "SplashUI" };
	static readonly Assembly GameAssembly = typeof(Utility).Assembly;
	static readonly BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	DateTime m_started = DateTime.UtcNow;
	List<MonoBehaviour> m_scene = new List<MonoBehaviour>();

	public string SceneName { get; private set; }
	public bool Quit { get { return EngineLoop.QuitRequested; } }

	public GameHost() : this(Path.Combine(AppContext.BaseDirectory, "data")) {}

	public GameHost(string dataDir)
	{
		ResetGameStatics();
		EngineLoop.ResetAll();
		BackendServer.Start(dataDir);
		LoadScene("Splash");
		Settle();
	}

	// The game closed and started again on this device: the backend keeps its accounts.
	public void Restart()
	{
		ResetGameStatics();
		EngineLoop.ResetAll();
		m_started = DateTime.UtcNow;
		GameSparks.Core.GS.GameSparksAvailable = null;
		GameSparks.Core.GS.GameSparksAuthenticated = null;
		GameSparks.Core.GS.Reset();
		LoadScene("Splash");
		Settle();
	}

	// A start is a fresh process: the game's static state is set back to what its type initializers give.
	static void ResetGameStatics()
	{
		foreach (Type t in GameAssembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null)
				continue;
			var initializer = new System.Reflection.Emit.DynamicMethod("Initialize" + t.Name, null, Type.EmptyTypes, t.Module, true);
			var il = initializer.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			initializer.Invoke(null, null);
		}
	}

	public void LoadScene(string name)
	{
		EngineLoop.UnloadScene();
		SceneName = name;
		string[] list;
		Scenes.TryGetValue(name, out list);
		var entries = (list ?? new string[0]).Select(e => e.Split('=')).Select(p => new { Name = p[0], Type = GameAssembly.GetType(p[p.Length - 1]) })
			.Where(e => e.Type != null).ToList();
		m_scene = new List<MonoBehaviour>();
		GameObject.FillPlaceholderComponent = c => FillFields(c, 0);
		foreach (var e in entries)
		{
			// "Parent/name=Type" puts the object under the scene's object Parent (listed before it).
			string[] path = e.Name.Split('/');
			var go = new GameObject(path[path.Length - 1]);
			go.IsPlaceholder = true;
			go.SetActive(false);
			if (path.Length > 1)
				go.transform.SetParent(m_scene.First(b => b.gameObject.name == path[0]).transform);
			m_scene.Add((MonoBehaviour)go.AddComponent(e.Type));
		}
		foreach (var b in m_scene)
			FillFields(b, 0);
		string[] wiring;
		if (Wiring.TryGetValue(name, out wiring))
			foreach (string w in wiring)
				Wire(w);
		foreach (var b in m_scene)
			b.gameObject.SetActive(true);
	}

	void Wire(string entry)
	{
		string[] parts = entry.Split('>', '=');
		int dot = parts[0].IndexOf('.');
		MonoBehaviour owner = m_scene.First(b => b.gameObject.name == parts[0].Substring(0, dot));
		FieldInfo field = owner.GetType().GetField(parts[0].Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (entry.Contains('=') && field.FieldType.IsEnum)
		{
			field.SetValue(owner, Enum.Parse(field.FieldType, parts[1]));
			return;
		}
		if (entry.Contains('='))
		{
			MonoBehaviour target = m_scene.FirstOrDefault(b => b.gameObject.name == parts[1]);
			field.SetValue(owner, target == null ? null : field.FieldType == typeof(GameObject) ? (object)target.gameObject : target);
			return;
		}
		Toggle toggle = (Toggle)field.GetValue(owner);
		ToggleGroup group = owner.gameObject.GetComponents<ToggleGroup>().FirstOrDefault();
		if (group == null)
		{
			group = owner.gameObject.AddComponent<ToggleGroup>();
			toggle.isOn = true;
		}
		toggle.group = group;
		MethodInfo method = owner.GetType().GetMethod(parts[1]);
		toggle.onValueChanged.AddListener(on => method.Invoke(owner, method.GetParameters().Select(p => p.ParameterType == typeof(bool) ? (object)on : toggle).ToArray()));
	}

	// Fills every empty serialized field of a Unity object type the way a scene file would: a game
	// behaviour type gets the scene's object of that name or type, and content that is not written a
	// placeholder child named after the field (a field of a base class gets nothing but what the scene names).
	void FillFields(Component owner, int depth)
	{
		if (depth > MaxFillDepth)
			return;
		for (var t = owner.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var f in t.GetFields(InstanceFields))
			{
				if (!UnityEngine.Object.IsSerializedField(f))
					continue;
				object current = f.GetValue(owner);
				Type ft = f.FieldType;
				if (ft.IsArray && IsUnityType(ft.GetElementType()) && (current == null || ((Array)current).Length == 0))
				{
					var array = Array.CreateInstance(ft.GetElementType(), PlaceholderCount);
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Placeholder(owner, f.Name + i, ft.GetElementType(), depth), i);
					f.SetValue(owner, array);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && (current == null || ((IList)current).Count == 0))
				{
					Type entry = ft.GetGenericArguments()[0];
					if (IsUnityType(entry))
					{
						var list = (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < PlaceholderCount; i++)
							list.Add(Placeholder(owner, f.Name + i, entry, depth));
						f.SetValue(owner, list);
					}
					else if (IsSoundOrArtTable(entry))
						f.SetValue(owner, SoundOrArtTable(owner, ft, depth));
				}
				else if (IsUnityType(ft) && (UnityEngine.Object)current == null)
				{
					var inScene = m_scene.FirstOrDefault(b => b.gameObject.name == f.Name && ft.IsInstanceOfType(b)) ?? m_scene.FirstOrDefault(b => b.GetType() == ft);
					if (inScene != null)
						f.SetValue(owner, ft == typeof(GameObject) ? (object)inScene.gameObject : inScene);
					else if (!BaseClasses.Contains(ft.Name))
						f.SetValue(owner, Placeholder(owner, f.Name, ft, depth));
				}
			}
		}
	}

	// Content that is not written: a placeholder child named after the field, holding the component.
	UnityEngine.Object Placeholder(Component owner, string name, Type type, int depth)
	{
		var go = new GameObject(name);
		go.IsPlaceholder = true;
		go.transform.SetParent(owner.transform);
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform) || type == typeof(RectTransform))
			return go.transform;
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			return (UnityEngine.Object)Activator.CreateInstance(type, true);
		go.SetActive(false);
		var component = go.AddComponent(type);
		FillFields(component, depth + 1);
		go.SetActive(true);
		return component;
	}

	// A scene's table of sounds or art by kind (e.g. a clip for each eSoundType): one entry per value of
	// the enum, each holding blank placeholders.
	static bool IsSoundOrArtTable(Type t)
	{
		var fields = t.GetFields();
		return t.Assembly == GameAssembly && t.IsDefined(typeof(SerializableAttribute)) && fields.Count(f => f.FieldType.IsEnum) == 1
			&& fields.All(f => f.FieldType.IsEnum || f.FieldType.Assembly == typeof(GameObject).Assembly);
	}

	IList SoundOrArtTable(Component owner, Type listType, int depth)
	{
		Type entryType = listType.GetGenericArguments()[0];
		var list = (IList)Activator.CreateInstance(listType);
		FieldInfo kind = entryType.GetFields().Single(f => f.FieldType.IsEnum);
		foreach (object value in Enum.GetValues(kind.FieldType))
		{
			object entry = Activator.CreateInstance(entryType);
			kind.SetValue(entry, value);
			foreach (var f in entryType.GetFields().Where(f => f != kind))
				f.SetValue(entry, Placeholder(owner, value.ToString(), f.FieldType, depth));
			list.Add(entry);
		}
		return list;
	}

	static bool IsUnityType(Type t)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(t);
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
		return AllActive().FirstOrDefault(go => name.Contains('/') ? PathOf(go.transform).EndsWith(name) : go.name == name);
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
		if (dot < 0)
		{
			// A button or toggle whose listener the game's code added: pressed as the player does.
			var pressed = Find(target) ?? throw new ArgumentException("no active object " + target);
			if (pressed.GetComponents<Button>().Length > 0)
				pressed.GetComponent<Button>().onClick.Invoke();
			else
				pressed.GetComponent<Toggle>().isOn = true;
			return;
		}
		var go = Find(target.Substring(0, dot)) ?? throw new ArgumentException("no active object " + target.Substring(0, dot));
		string method = target.Substring(dot + 1);
		foreach (var c in go.GetComponents<MonoBehaviour>())
		{
			var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				continue;
			var parameters = m.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { Argument(argument, parameters[0].ParameterType) };
			m.Invoke(c, args);
			return;
		}
		throw new ArgumentException("no method " + target);
	}

	// A button's argument as a scene file holds it: a value, or one of the scene's objects by name.
	object Argument(string argument, Type type)
	{
		if (!IsUnityType(type))
			return Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture);
		var target = m_scene.FirstOrDefault(b => b.gameObject.name == argument) ?? throw new ArgumentException("no scene object " + argument);
		return type == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(type);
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
			if (go.GetComponents<Button>().Any(b => b.onClick.ListenerCount > 0) || go.GetComponents<Toggle>().Any(t => t.onValueChanged.ListenerCount > 0))
				sb.Append(PathOf(go.transform)).Append(" [tap]\n");
			foreach (var b in go.GetComponents<MonoBehaviour>().Where(b => b.GetType().Assembly == GameAssembly))
			{
				var buttons = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(m => m.DeclaringType.Assembly == GameAssembly && ButtonName.IsMatch(m.Name)).Select(m => "[" + m.Name + "]").Distinct().ToList();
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
