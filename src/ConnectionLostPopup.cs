using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameSparks.Core;

/// <summary>
/// Shown over everything (not through the popup queue) once a server call has gone unanswered and
/// the connection was dropped. Its one button reconnects and signs in again from the Splash scene.
/// </summary>
public class ConnectionLostPopup : BasePopup
{
	public Text titleTxt;
	public Text infoTxt;

	void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		base.OnEnable();
		titleTxt.text = LangaugesTextManager.Instance.GetTextById("connection_lost_title");
		infoTxt.text = LangaugesTextManager.Instance.GetTextById("connection_lost_txt");
	}

	public void ReconnectBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		GS.Reset();
		SceneManager.LoadScene("Splash");
	}
}
