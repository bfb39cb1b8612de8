using System.Linq;
using UnityEngine;
using Xunit;

// What the tests share: a player's ways in, and reading the scene.
public static class Play
{
	public static GameHost Guest()
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		return host;
	}

	// A guest who has played the tutorial through, finishing the barrack's upgrade at once with gold.
	public static GameHost Veteran()
	{
		var host = Guest();
		host.Do("tap SergeantReportingPopup.ContinueBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		Assert.True(FTUEConfigManager.Instance.IsFTUECompleted);
		return host;
	}

	// A scene object by name, shown or not.
	public static T SceneObject<T>(string name) where T : Component
	{
		return EngineLoop.RootObjects().First(go => go.name == name).GetComponent<T>();
	}

	public static string Text(string id)
	{
		return LangaugesTextManager.Instance.GetTextById(id);
	}
}
