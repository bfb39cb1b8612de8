/// <summary>
/// A popup of the menu scene; hidden until MenuManager shows it, one at a time from its queue.
/// </summary>
public class BasePopup : BaseUI
{
	public bool IsInHideAnim { get; protected set; }

	protected new void Awake()
	{
		base.Awake();
		gameObject.SetActive(false);
	}

	protected void OnEnable()
	{
	}

	public void CloseDelegate()
	{
		m_menuManager.ClosePopup();
	}
}
