/*
 * Shows a title, a message and one action button through the menu manager's popup queue, and
 * reports the player's choice to the callback passed to Show. Each button first closes the popup
 * and then calls the stored callback, which the next Show replaces.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single shared confirmation popup, reached through Instance. CONFIRM asks the player to confirm
/// an action (its button text is given); GOTO offers to go where the problem can be solved.
/// </summary>
public class ConfirmPopup : BasePopup
{
	public enum eConfirmPopupType
	{
		CONFIRM,
		GOTO
	}

	public enum eConfirmPopupCallback
	{
		YES,
		GOTO,
		Close
	}

	public Text titleTxt;
	public Text infoTxt;
	public Text confirmBtnTxt;

	public GameObject confirmBtn;
	public GameObject gotoBtn;

	private static ConfirmPopup m_instance = null;

	private System.Action<eConfirmPopupCallback> m_callback;

	void Awake()
	{
		base.Awake();

		// The first popup to wake becomes the shared instance; any later copy destroys its own
		// object at once.
		if (m_instance == null)
		{
			m_instance = this;
		}
		else
		{
			DestroyImmediate(this.gameObject);
		}
	}

	public static ConfirmPopup Instance
	{
		get { return m_instance; }
	}

	public void Show(string title, string info, string btnTxt, eConfirmPopupType type, System.Action<eConfirmPopupCallback> callback)
	{
		m_callback = callback;

		titleTxt.text = title;
		infoTxt.text = info;

		confirmBtn.SetActive(type == eConfirmPopupType.CONFIRM);
		gotoBtn.SetActive(type == eConfirmPopupType.GOTO);
		// btnTxt is read only for CONFIRM.
		if (type == eConfirmPopupType.CONFIRM)
		{
			confirmBtnTxt.text = btnTxt;
		}

		BaseUI.m_menuManager.ShowPopupInQueue(this);
	}

	public void ConfirmBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		base.CloseDelegate();
		m_callback(eConfirmPopupCallback.YES);
	}

	public void GotoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		base.CloseDelegate();
		m_callback(eConfirmPopupCallback.GOTO);
	}

	public void CloseDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
		base.CloseDelegate();
		// Closing also calls back, with Close, so the caller hears of each of the three outcomes.
		m_callback(eConfirmPopupCallback.Close);
	}
}
