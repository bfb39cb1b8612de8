using UnityEngine;

/// <summary>
/// Base of the menu scene's screens, panels and popups. m_menuManager is the scene's MenuManager,
/// found by the first Awake, before any Start runs.
/// </summary>
public class BaseUI : MonoBehaviour
{
	public static MenuManager m_menuManager;

	protected void Awake()
	{
		if (m_menuManager == null)
		{
			m_menuManager = FindObjectOfType<MenuManager>();
		}
	}

	protected void Start()
	{
	}

	protected void Update()
	{
	}
}
