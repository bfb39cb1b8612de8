/*
 * Handles the main menu screen. It keeps the bottom bar's menu toggle in sync and sends its
 * buttons to other screens or to the privacy policy page.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScreenManager : BaseScreen {
	
	private AudioSource m_scrAudioSource;

	void Awake() {
		base.Awake();
	}

	// Use this for initialization
	void Start() {
		base.Start();
	}

	// Update is called once per frame
	void Update () {
		base.Update();
	}

	// Activate screen
	public override void OnEnable() {
		base.OnEnable();
		// Turns the menu toggle on if the screen was opened by another route.
		if(!m_menuManager.bottomPanelMgr.menuToggle.isOn) {
			m_menuManager.bottomPanelMgr.menuToggle.isOn = true;
		}
	}

	// Deactivate screen.
	public override void OnDisable() {
	}

	public void ShopBtnDelegate(ShopScreenManager shopScrMgr) {
		m_menuManager.ShowScreen(shopScrMgr);
	}

	public void HelpAndFAQBtnDelegate(BaseScreen screen) {
		// Setting the back screen to this menu makes going back from the target screen return
		// here.
		screen.backScreenObj = this;
		m_menuManager.ShowScreen(screen);
	}

	public void PrivacyPolicyBtnDelegate() {
		// Opens the privacy policy page outside the app.
		Application.OpenURL("https://www.gamestudio.example/privacy-policy-and-legal");
	}

	public void CreditsBtnDelegate() {

	}

	public void ForumsBtnDelegate() {

	}

	public void FeedbackBtnDelegate() {
		
	}

	public void MoreGamesBtnDelegate() {

	}

	public void SettingsBtnDelegate(BaseScreen screen) {
		screen.backScreenObj = this;
		m_menuManager.ShowScreen(screen);
	}
}
