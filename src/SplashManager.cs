using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The sign-in scene's controller. Shows the first screen (login after a log-out, otherwise the
/// choose-account screen), the quit screen on the back key, and once the player is signed in
/// loads the account details, the profile and the seven config batches in order, then the menu.
/// </summary>
public class SplashManager : MonoBehaviour
{
	public const int CONFIG_BATCH_COUNT = 7;

	public ChooseAccountScreenManager chooseAccountScrMgr;
	public LoginScreenManager loginScrMgr;
	public AppQuitScreenManager appQuitScrMgr;

	public SplashUI currentUI;

	void Start()
	{
		chooseAccountScrMgr.AddListner(OnUserAuthenticated);
		if (Utility.SplashUIType == "login")
		{
			currentUI = chooseAccountScrMgr;
			loginScrMgr.Show(OnUserAuthenticated);
		}
		else
		{
			chooseAccountScrMgr.Show(OnUserAuthenticated);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && currentUI != appQuitScrMgr)
			appQuitScrMgr.Show();
	}

	void OnUserAuthenticated()
	{
		AuthenticationSystem.UserDetails((string result) => {
			if (result != string.Empty)
				return;
			PvPSystem.GetMyProfile(AuthenticationSystem.UserID, (string res) => {
				if (res == string.Empty)
					LoadConfig(1);
			});
		});
	}

	void LoadConfig(int configNumber)
	{
		ConfigManager.LoadGameConfig(configNumber, (string result) => {
			if (result != string.Empty)
				return;
			if (configNumber < CONFIG_BATCH_COUNT)
				LoadConfig(configNumber + 1);
			else
			{
				MyProfile profile = MyProfile.Instance;
				Debug.Log(string.Format("Profile loaded: {0}, cash {1}, gold {2}, level {3}, power {4}", profile.PlayerName,
					profile.CurrencyBalance.BalanceCash, profile.CurrencyBalance.BalanceGold, profile.PlayerLevel, profile.Power));
				SceneManager.LoadScene("Menu");
			}
		});
	}
}
