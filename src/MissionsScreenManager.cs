/*
 * Builds a scrollable list of missions, each followed by an accordion container holding its
 * sub-mission buttons, and refreshes their locked or unlocked state whenever the screen is shown
 * again. AddMissions runs once from Start and creates one mission button and one container per
 * mission, then calls AddSubMissions to fill that container. Both keep the created transforms in
 * ID-keyed dictionaries so OnEnable can update texts later without searching. lastAccElement and
 * lastSubMissionActiveGO track the open accordion and the highlighted sub-mission, and are
 * restored from the keys ServerPlayerPref saves on clicks. Clicking a sub-mission hands its data
 * to tasksScrMgr and switches to that screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MissionsScreenManager : BaseScreen {
	//Unity UI Refs
	public Transform missionContents;
	public Transform missionPrefab;
	public Transform subMissionContainerPrefab;
	public Transform subMissionPrefab;

	public TasksScreenManager tasksScrMgr;

	//private member variables
	AccordionElement lastAccElement;
	/// <summary>
	/// The "active" child of the highlighted sub-mission; at most one is shown at a time because
	/// each click hides the previous one.
	/// </summary>
	GameObject lastSubMissionActiveGO;
	private int regCtr;

	/// <summary>
	/// Keyed by mission ID. Add throws on a duplicate ID, so IDs in MissionList must be unique.
	/// </summary>
	private Dictionary<string, Transform> m_missionTransList = new Dictionary<string, Transform>();
	private Dictionary<string, Transform> m_subMissionTransList = new Dictionary<string, Transform>();

	#region methods

	private void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		base.Start();
		AddMissions();
	}

	// Update is called once per frame
	void Update () {
		base.Update();
	}

	/// <summary>
	/// Unity calls OnEnable before Start. The first time, the dictionaries are still empty, so the
	/// early return skips the refresh; later enables update the already built items.
	/// </summary>
	private void OnEnable()
	{
		base.OnEnable();

		if(m_missionTransList.Count == 0) { return; }

		foreach(MissionInfo missionInfo in MissionSystemManager.Instance.MissionList) {
			// Only items that have now reached their unlock level are changed here. Items still
			// locked keep the texts set when they were built.
			if(PlayerLevelManager.Instance.CurrentPlayerLevel >= missionInfo.UnlockPlayerLvl) {

				Transform missTrans = m_missionTransList[missionInfo.ID];
				missTrans.Find("unlock_txt").GetComponent<Text>().text = "";

				missTrans.GetComponent<Button>().interactable = true;
				missTrans.GetComponent<Image>().material = null;

				// The percentage has one decimal place. For example, 3 of 8 tasks gives (3/8)*100
				// = 37.5, which is shown as "37.5". The float cast stops integer division from
				// producing 0.
				missTrans.Find("completed_perc_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_completed_perc_txt"), string.Format("{0:0.0}",((float)missionInfo.NoOfCompletedTasks / missionInfo.NoOfTasks) * 100));

			}

			foreach(SubMissionInfo subMissionInfo in missionInfo.SubMissionList) {
				if(PlayerLevelManager.Instance.CurrentPlayerLevel >= subMissionInfo.UnlockPlayerLvl) {
					Transform subMissTrans = m_subMissionTransList[subMissionInfo.ID];
					subMissTrans.Find("unlock_txt").GetComponent<Text>().text = "";
					subMissTrans.GetComponent<Button>().interactable = true;

					//completed

					if(subMissionInfo.IsCompleted) {
						subMissTrans.Find("unlock_txt").GetComponent<Text>().text = LangaugesTextManager.Instance.GetTextById("sub_mission_completed_txt");
					}
					else {
						subMissTrans.Find("unlock_txt").GetComponent<Text>().text = LangaugesTextManager.Instance.GetTextById("sub_mission_inprogress_txt");
					}
				}
			}
		}

	}

	private void AddMissions()
	{
		foreach(MissionInfo missionInfo in MissionSystemManager.Instance.MissionList) {
			GameObject newMissionGO;
			newMissionGO = Instantiate(missionPrefab).gameObject;
			newMissionGO.name = missionInfo.ID;
            newMissionGO.transform.Find("mission_name").GetComponent<Text>().text = missionInfo.Name;
			Texture2D tex2D = Resources.Load("images/missions/" + missionInfo.ImageName) as Texture2D;
			if (tex2D != null) {
				newMissionGO.GetComponent<Image>().sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
			}

			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under the new parent.
			newMissionGO.transform.SetParent(missionContents, false);
			Button missionButton = newMissionGO.GetComponent<Button>();
			if(PlayerLevelManager.Instance.CurrentPlayerLevel < missionInfo.UnlockPlayerLvl) {
				newMissionGO.transform.Find("unlock_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"),  missionInfo.UnlockPlayerLvl);
				missionButton.interactable = false;

			}
			else {
				// Setting the material to null falls back to Unity's default UI material, which
				// replaces the locked look of the prefab.
				newMissionGO.GetComponent<Image>().material = null;
				newMissionGO.transform.Find("completed_perc_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_completed_perc_txt"), string.Format("{0:0.0}",((float)missionInfo.NoOfCompletedTasks / missionInfo.NoOfTasks) * 100));
			}

			m_missionTransList.Add(missionInfo.ID, newMissionGO.transform);

			// The container is added straight after its mission button. The children of
			// missionContents therefore alternate: button, container, button, container.
			Transform subMissionContainer = Instantiate(subMissionContainerPrefab);
			subMissionContainer.name = "container-"+missionInfo.ID;
			subMissionContainer.SetParent(missionContents, false);

			// The lambda captures this mission's own container. A click opens that container and
			// closes the accordion opened before, if it was a different one, and then saves the ID
			// so the same mission opens on the next build.
			missionButton.onClick.AddListener(() =>
			{
                SoundController.Instance.PlayClip(eSoundType.Click);
				AccordionElement elem = subMissionContainer.GetComponent<AccordionElement>();
				elem.isOn = true;
				if(lastAccElement != null && lastAccElement != elem) {
					lastAccElement.isOn = false;
				}
				lastAccElement = elem;
				ServerPlayerPref.SetString("LastMissionVisitedID", missionInfo.ID);
			});

			// TO add sub mission (under mission)
			AddSubMissions(missionInfo, subMissionContainer);

			// If a saved ID matches, this container becomes the one opened once the loop ends.
			if(ServerPlayerPref.HasKey("LastMissionVisitedID")) {
				if(missionInfo.ID == ServerPlayerPref.GetString("LastMissionVisitedID", "")) {
					lastAccElement = subMissionContainer.GetComponent<AccordionElement>();
				}
			}
		}

		if(lastAccElement == null) {
			// When no ID was saved, child index 1 is picked. If missionContents starts empty, that
			// is the first mission's container, because of the button/container order.
			lastAccElement = missionContents.GetChild(1).GetComponent<AccordionElement>();
		}

		lastAccElement.isOn = true;

		//set default selection
		if(lastSubMissionActiveGO == null) {
			// The default highlight is the "active" marker of the first sub-mission in that
			// container.
			lastSubMissionActiveGO = missionContents.GetChild(1).GetChild(0).Find("active").gameObject;
		}
		lastSubMissionActiveGO.SetActive(true);
	}
	/// <summary>
	/// Creates one button per sub-mission inside the given container, shows either its unlock level
	/// or its completed/in-progress status, and wires the click that opens the tasks screen.
	/// </summary>
	private void AddSubMissions(MissionInfo mission, Transform subMissionContainer)
	{
		foreach(SubMissionInfo subMissionInfo in mission.SubMissionList) {
			Transform subMissionTrans;
			subMissionTrans = Instantiate(subMissionPrefab);
			subMissionTrans.name = subMissionInfo.ID;
            subMissionTrans.Find("name").GetComponent<Text>().text = subMissionInfo.Name;
			subMissionTrans.SetParent(subMissionContainer, false);
			Button subMissionButton = subMissionTrans.GetComponent<Button>();
			if(PlayerLevelManager.Instance.CurrentPlayerLevel < subMissionInfo.UnlockPlayerLvl) {
				subMissionTrans.Find("unlock_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), subMissionInfo.UnlockPlayerLvl);
				subMissionButton.interactable = false;
			}
			else {
				//completed
				if(subMissionInfo.IsCompleted) {
					subMissionTrans.Find("unlock_txt").GetComponent<Text>().text = LangaugesTextManager.Instance.GetTextById("sub_mission_completed_txt");
				}
				else {
					subMissionTrans.Find("unlock_txt").GetComponent<Text>().text = LangaugesTextManager.Instance.GetTextById("sub_mission_inprogress_txt");
				}
			}

            // Sub-mission IDs share one dictionary across all missions, so they must be unique
            // over the whole list.
            m_subMissionTransList.Add(subMissionInfo.ID, subMissionTrans.transform);
            subMissionButton.onClick.AddListener(() =>
			{
                SoundController.Instance.PlayClip(eSoundType.Click);
                // This screen is hidden first. tasksScrMgr is then given the mission title,
                // sub-title, image and SubMissionInfoObj before ShowScreen displays it.
                gameObject.SetActive(false);
                tasksScrMgr.ScreenTitle = mission.Name;
                tasksScrMgr.ScreenSubTitle = subMissionInfo.Name;
				Texture2D tex2D = Resources.Load("images/missions/" + mission.ImageName) as Texture2D;
				if (tex2D != null) {
					tasksScrMgr.missionImg.sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
				}

                tasksScrMgr.SubMissionInfoObj = subMissionInfo;
                
				GameObject currentGO = subMissionTrans.Find("active").gameObject;
				currentGO.SetActive(true);

				if(lastSubMissionActiveGO != null && lastSubMissionActiveGO != currentGO) {
					lastSubMissionActiveGO.SetActive(false);
				}
				lastSubMissionActiveGO = currentGO;

				//last selection
				ServerPlayerPref.SetString("LastSubMissionVisitedID", subMissionInfo.ID);

                // backScreenObj lets the tasks screen return to this screen.
                tasksScrMgr.backScreenObj = this;
                BaseUI.m_menuManager.ShowScreen(tasksScrMgr);

                // While the FTUE is not finished, opening a sub-mission moves the tutorial on one
                // step and saves that step.
                if (!FTUEConfigManager.Instance.IsFTUECompleted)
                {
                    BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
                    FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
                }
            });

			// A sub-mission whose ID matches the saved one replaces the default highlight chosen
			// at the end of AddMissions.
			if(ServerPlayerPref.HasKey("LastSubMissionVisitedID")) {
				if(subMissionInfo.ID == ServerPlayerPref.GetString("LastSubMissionVisitedID", "")) {
					lastSubMissionActiveGO = subMissionTrans.Find("active").gameObject;
				}
			}
		}
	}

	#endregion
}
