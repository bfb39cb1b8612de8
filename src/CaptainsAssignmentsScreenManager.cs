/*
 * Shows the player's freemium captains as assignment panels, created once in Awake and kept in a
 * dictionary keyed by captain ID. Each time the screen is enabled it plays its sound and refreshes
 * the panels through UpdateList, which switches to an engagement panel when a captain has an
 * active attack. Scrolling to the captain set through ScrollToCaptainId happens after OnEnable
 * through Invoke, and that target is cleared on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CaptainsAssignmentsScreenManager : BaseScreen
{
	public GameObject assignmentsList;
	public GameObject assignmentEngagementPanel;
	public Transform scrollContents;
	public Transform captainAssignmentPanelPrefab;
	public UpgradeUnitsPopup upgradeUnitsPopup;
	public MoreUnitsPopup moreUnitsPopup;
	public AssignmentRewardPopup assignmentRewardPopup;
	/// <summary>
	/// Holds freemium captains only; UpdateList and ScrollToItem both look panels up here by
	/// captain ID.
	/// </summary>
	private Dictionary<string, CaptainAssignmentPanel> m_capAssignmentPanelList = new Dictionary<string, CaptainAssignmentPanel>();
	private string m_scrollToCaptainId;
	private AudioSource m_scrAudioSource;

	public CaptainsAssignmentsScreenManager()
	{
	}

	// Awake is called when the script instance is being loaded
	void Awake()
	{
		base.Awake();
		AddCaptains();
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}

	void OnEnable()
	{
		base.OnEnable();
		m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.CaptainScrActive);
		UpdateList();
		// Invoke with zero delay runs ScrollToItem after OnEnable returns, once UpdateList has
		// chosen which panel is active.
		base.Invoke("ScrollToItem", 0);

		//FTUE
		BaseUI.m_menuManager.ftueMgr.TriggerFTUE(291);
	}

	void OnDisable()
	{
		// Clearing the target keeps the next opening from snapping to an old captain.
		m_scrollToCaptainId = string.Empty;
		if(SoundController.Instance != null)
		{
			SoundController.Instance.FadeOutSFX(m_scrAudioSource);
		}
	}

	public void UpdateList()
	{
		CaptainInfo currEngagedInfo = null;
		List<CaptainInfo> captainList = MyProfile.Instance.CaptainsMgrObj.CaptainsList;
		// The loop stops at the first engaged captain, so panels after it are not refreshed while
		// the list is hidden.
		for(int i=0; i<captainList.Count; i++)
		{
			if(captainList[i].AcquireBy == eAcquireBy.Freemium)
			{
				if(captainList[i].IsAttackActive == true)
				{
					currEngagedInfo = captainList[i];
					break;
				}
				else
				{
					m_capAssignmentPanelList[captainList[i].CaptainID].UpdatePanel();
				}
			}
		}

		if(currEngagedInfo == null)
		{	//Not engaged
			assignmentEngagementPanel.SetActive(false);
			assignmentsList.SetActive(true);
		}
		else
		{	//Engaged
			assignmentEngagementPanel.SetActive(true);
			assignmentsList.SetActive(false);
			// The engagement panel receives the engaged captain's own list panel along with its
			// info.
			assignmentEngagementPanel.GetComponent<AssignmentEngagementPanel>().FillDetails(currEngagedInfo, m_capAssignmentPanelList[currEngagedInfo.CaptainID], this);
		}
	}

	private void AddCaptains()
	{
		foreach(CaptainInfo _captainInfo in MyProfile.Instance.CaptainsMgrObj.CaptainsList)
		{
			if(_captainInfo.AcquireBy == eAcquireBy.Freemium)
			{
				Transform clone = Instantiate(captainAssignmentPanelPrefab);
				clone.name = _captainInfo.CaptainID;
				clone.SetParent(scrollContents, false);
				CaptainAssignmentPanel captainAssignmentPanel = clone.GetComponent<CaptainAssignmentPanel>();
				captainAssignmentPanel.FillDetails(_captainInfo, this);
				m_capAssignmentPanelList.Add(_captainInfo.CaptainID, captainAssignmentPanel);
			}
		}
	}

	private void ScrollToItem()
	{
		if(string.IsNullOrEmpty(m_scrollToCaptainId) == false)
		{
			MakeMeVisibleInScroll mmVisibleInScroll = m_capAssignmentPanelList[m_scrollToCaptainId].GetComponent<MakeMeVisibleInScroll>();
			// Snapping needs the panel active in the hierarchy, which fails while the list is
			// hidden behind the engagement panel.
			if(mmVisibleInScroll != null && mmVisibleInScroll.gameObject.activeInHierarchy == true)
			{
				mmVisibleInScroll.SnapMe();
			}
		}
	}

	public string ScrollToCaptainId
	{
		get
		{
			return m_scrollToCaptainId;
		}
		set
		{
			m_scrollToCaptainId = value;
		}
	}
}
