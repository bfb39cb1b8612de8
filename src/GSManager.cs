using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The backend connection's manager. Lives across scenes; whenever the SDK reports an
/// authentication it reloads the account details, unless CallLoadUserDetailsFromListner is off.
/// </summary>
[RequireComponent(typeof(DontDestroyObject))]
public class GSManager : MonoBehaviour
{
	private static GSManager m_instance;

	public bool CallLoadUserDetailsFromListner = true;

	public static GSManager Instance
	{
		get { return m_instance; }
	}

	void Awake()
	{
		if (m_instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		m_instance = this;
		GS.GameSparksAuthenticated += OnAuthenticated;
	}

	void OnDestroy()
	{
		GS.GameSparksAuthenticated -= OnAuthenticated;
	}

	void OnAuthenticated(string userId)
	{
		Debug.Log("GameSparks authenticated " + userId);
		if (CallLoadUserDetailsFromListner)
		{
			AuthenticationSystem.UserDetails((string result) => {});
		}
	}
}
