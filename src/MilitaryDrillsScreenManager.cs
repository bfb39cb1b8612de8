/*
 * Shows four drill panels: army, navy, air force and defense. Each time the screen opens, it binds
 * each panel to its drill data from the profile, then refreshes it. It also plays the screen's
 * sound and fades it out on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class MilitaryDrillsScreenManager : BaseScreen {
	public MilitaryDrillPanel armyDrillPanel;
	public MilitaryDrillPanel navyDrillPanel;
	public MilitaryDrillPanel airforceDrillPanel;
	public MilitaryDrillPanel defenseDrillPanel;
	private AudioSource m_scrAudioSource;
	
	
	void Awake() {
		base.Awake();
	}
	
	// Use this for initialization
	void Start() {
		base.Start();
	}
	
	// Update is called once per frame
	void Update() {
		base.Update();
	}
	
	//Activate screen and add/update the details.
	public override void OnEnable() {
		base.OnEnable();
		// The returned source is kept so OnDisable can fade out this clip.
		m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.MilitaryDrillScrActive);
		// Each panel gets its data before UpdatePanel runs below, so the refresh uses the current
		// drill info.
		armyDrillPanel.MilitaryDrillInfoObj = MyProfile.Instance.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.army];
		navyDrillPanel.MilitaryDrillInfoObj = MyProfile.Instance.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.navy];
		airforceDrillPanel.MilitaryDrillInfoObj = MyProfile.Instance.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.airforce];
		defenseDrillPanel.MilitaryDrillInfoObj = MyProfile.Instance.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.defense];
		armyDrillPanel.UpdatePanel();
		navyDrillPanel.UpdatePanel();
		airforceDrillPanel.UpdatePanel();
		defenseDrillPanel.UpdatePanel();
		// Triggers tutorial step 211 whenever the screen opens.
		m_menuManager.ftueMgr.TriggerFTUE(211);
	}
	
	// Deactivate screen.
	public override void OnDisable() {
		// Fading is skipped when no SoundController instance exists.
		if(SoundController.Instance != null) {
			SoundController.Instance.FadeOutSFX(m_scrAudioSource);
		}
	}

}
