using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaders screen with captain and mercenary tabs, whose listing panels are linked through
/// inspector fields.
/// </summary>
public class LeadersScreenManager : BaseScreen {

	public Toggle captainsToggle;
	public Toggle mercenariesToggle;
	public CaptainsListingPanel captainsListingPanel;
	public MercenariesListingPanel mercenariesListingPanel;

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
	
	public override void OnEnable() {
		base.OnEnable();
	}

	public void ToggleDelegate() {
		
	}
}
