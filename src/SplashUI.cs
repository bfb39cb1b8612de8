using UnityEngine;

/// <summary>
/// Base of the sign-in screens. Each screen hides itself on Awake and is shown through its Show;
/// backUIObj is the screen to return to, m_splashManager the scene's controller.
/// </summary>
public class SplashUI : MonoBehaviour
{
	public SplashUI backUIObj;

	[SerializeField]
	protected SplashManager m_splashManager;

	protected void Awake()
	{
		gameObject.SetActive(false);
	}

	protected void Start()
	{
	}

	protected void Update()
	{
	}
}
