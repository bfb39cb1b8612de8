/*
 * Builds and refreshes the scrolling list of captain entries each time it is enabled, ordered by
 * unlock player level. A premium or regular prefab is chosen from each captain's AcquireBy. Each
 * captain ID gets an entry once, cached in one of two dictionaries, and later enables only call
 * UpdatePanel on cached entries. After building, it snaps to the captain stored through
 * ScrollToCaptainId. That ID is cleared on disable, so it applies only to the enable that follows
 * setting it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class CaptainsListingPanel : BasePanel
{
	public Transform listingPanel, premiumCaptainPanelPrefab, captainPanelPrefab;
	public CaptainPopup captainPopup;
	public PremiumCaptainPopup premiumCaptainPopup;
	public CaptainsAssignmentsScreenManager captainsAssignmentsScreenManager;


	/// <summary>
	/// A one-time scroll target. It is set from outside, used by ScrollToItem on the next enable,
	/// and cleared in OnDisable.
	/// </summary>
	private string m_scrollToCaptainId;
	private AudioSource m_scrAudioSource;
	/// <summary>
	/// Keyed by CaptainID, so each captain gets at most one entry of each kind.
	/// </summary>
	private Dictionary<string, PremiumCaptainPanel> m_premiumCaptainsPanelList = new Dictionary<string, PremiumCaptainPanel>();
	private Dictionary<string, CaptainPanel> m_captainsPanelList = new Dictionary<string, CaptainPanel>();
	void Awake () 
	{
		base.Awake ();
	}

	// Use this for initialization
	void Start () 
	{
		base.Start ();
	}

	// Update is called once per frame
	void Update () 
	{
		base.Update ();
	}

	/// <summary>
	/// Left empty: the refresh happens in OnEnable through AddCaptains.
	/// </summary>
	public override void UpdatePanel()
	{

	}

	void OnEnable()
	{
		m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.CaptainScrActive);
		AddCaptains();
		// ScrollToItem is invoked by name rather than called directly, so renaming it breaks the
		// call without a compile error.
		Invoke("ScrollToItem",0);
	}

	void OnDisable()
	{
		m_scrollToCaptainId = string.Empty;
		

		// OnDisable can also run while objects are being destroyed, when the sound singleton may
		// already be gone.
		if(SoundController.Instance != null)
		{
			SoundController.Instance.FadeOutSFX(m_scrAudioSource);
		}
	}

	private void AddCaptains()
	{

		// OrderBy is stable, so captains with equal unlock levels keep their CaptainsList order.
		// For example, levels 3, 1, 3 become 1, 3, 3. The order only affects where new entries are
		// placed, since cached entries keep their place in the list.
		List<CaptainInfo> capList = MyProfile.Instance.CaptainsMgrObj.CaptainsList.OrderBy(x => x.UnlockPlayerLevel).ToList();

		for (int ctr=0; ctr<capList.Count; ctr++) 
		{
			if(capList[ctr].AcquireBy == eAcquireBy.PREMIUM)
			{
				if(m_premiumCaptainsPanelList.ContainsKey(capList[ctr].CaptainID))
				{
					m_premiumCaptainsPanelList[capList[ctr].CaptainID].UpdatePanel();
				}
				else
				{
					Transform panel = Instantiate(premiumCaptainPanelPrefab);
					panel.name = capList[ctr].CaptainID;
					// Passing false keeps the prefab's local layout instead of its world position.
					panel.SetParent(listingPanel,false);
					PremiumCaptainPanel premiumCaptainPanel = panel.GetComponent<PremiumCaptainPanel>();
					premiumCaptainPanel.FillDetails(capList[ctr], this);
					m_premiumCaptainsPanelList.Add(capList[ctr].CaptainID, premiumCaptainPanel);
				}
			}
			else
			{
				if(m_captainsPanelList.ContainsKey(capList[ctr].CaptainID))
				{
					m_captainsPanelList[capList[ctr].CaptainID].UpdatePanel();
				}
				else
				{
					Transform panel = Instantiate(captainPanelPrefab);
					panel.name = capList[ctr].CaptainID;
					panel.SetParent(listingPanel,false);
					CaptainPanel captainPanel = panel.GetComponent<CaptainPanel>();
					captainPanel.FillDetails(capList[ctr], this);
					m_captainsPanelList.Add(capList[ctr].CaptainID, captainPanel);
				}
			}
		}

	}


	/// <summary>
	/// Premium entries are searched first. An ID found in neither dictionary, or an entry without
	/// MakeMeVisibleInScroll, leaves the scroll as it is.
	/// </summary>
	private void ScrollToItem()
	{

		if(!string.IsNullOrEmpty(m_scrollToCaptainId))
		{
			if(m_premiumCaptainsPanelList.ContainsKey(m_scrollToCaptainId))
			{
				MakeMeVisibleInScroll mmVisibleInScroll = m_premiumCaptainsPanelList[m_scrollToCaptainId].GetComponent<MakeMeVisibleInScroll>();
				if(mmVisibleInScroll != null)
				{
					mmVisibleInScroll.SnapMe();
				}
				return;
			}

			if(m_captainsPanelList.ContainsKey(m_scrollToCaptainId))
			{
				MakeMeVisibleInScroll mmVisibleInScroll = m_captainsPanelList[m_scrollToCaptainId].GetComponent<MakeMeVisibleInScroll>();
				if(mmVisibleInScroll != null)
				{
					mmVisibleInScroll.SnapMe();
				}
				return;
			}
		}
	}

	public string ScrollToCaptainId
	{
		get{return m_scrollToCaptainId;}
		set{m_scrollToCaptainId = value;}
	}
}
