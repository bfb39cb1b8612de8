/*
 * Lists every honor in the player profile as HonorInfoPanel rows under honorsListTransform and can
 * snap one row into view. The rows are created on the first enable from the profile's honor list
 * and kept in a dictionary keyed by honor id; later enables only refresh them. ScrollToHonorId
 * must be set before the panel is enabled, and it is reset to none when the panel is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Honors panel.
/// Script is Attached to HonorsPanel in HonorsScreen in the PlayerProfileScreen.
/// It used to show all the honors available.
/// </summary>
public class HonorsPanel : BasePanel
{
    #region PUBLIC_VARS

    public Transform honorsListTransform;
	public Transform honorInfoPanelPrefab;

	#endregion

	#region PRIVATE_VARS

	private PlayerProfileScreenManager playerProfileScrMgr;
	private Dictionary<eHonorIDs, HonorInfoPanel> m_honorInfoPanelList 
		= new Dictionary<eHonorIDs, HonorInfoPanel> ();
	/// <summary>
	/// Honor id to snap into view on the next enable; none means no scrolling.
	/// </summary>
	private eHonorIDs m_scrollToHonorId;

	#endregion

	#region UNITY_CALLBACKS

	private void Awake ()
	{
		base.Awake ();
		playerProfileScrMgr = GetComponentInParent<PlayerProfileScreenManager>();
    }

	private void Start ()
	{
		base.Start ();
	}

	private void Update ()
	{
		base.Update ();
	}

	private void OnEnable ()
	{
        AddAndUpdateHonorItems();
        // The scroll is deferred through Invoke instead of being called directly, and runs after
        // the rows have been created or refreshed.
        Invoke("ScrollToItem", 0);
    }

	#endregion

	#region PUBLIC_METHODS

	public override void UpdatePanel(){
	}

	private void OnDisable() {
		m_scrollToHonorId = eHonorIDs.none;
	}

	private void AddAndUpdateHonorItems ()
	{
        // Once rows exist they are refreshed and reused rather than built again.
        if (m_honorInfoPanelList.Count > 0) {
            foreach (var item in m_honorInfoPanelList) {
                item.Value.UpdatePanel();
            }
            return;
        }

        foreach (var item in MyProfile.Instance.HonorsMgrObj.HonorsList) {
			Transform panel = Instantiate (honorInfoPanelPrefab);
			panel.name = item.Value.HonorDescId;

			HonorInfoPanel honorInfoPanel = panel.GetComponent<HonorInfoPanel>();
			honorInfoPanel.FillDetails(item.Value, playerProfileScrMgr);
			// Passing false keeps the prefab's local layout rather than its world position when it
			// joins the list.
			panel.SetParent(honorsListTransform, false);
		    m_honorInfoPanelList.Add(item.Key, honorInfoPanel);
        }
	}

	private void ScrollToItem () {
		
		if (m_scrollToHonorId != eHonorIDs.none) {
			// The id must be a key in the dictionary built from the honor list; the row snaps only
			// if it has a MakeMeVisibleInScroll component.
			MakeMeVisibleInScroll makeVisible
			= m_honorInfoPanelList[m_scrollToHonorId].GetComponent<MakeMeVisibleInScroll> ();
			if (makeVisible != null)
				makeVisible.SnapMe ();
		}
	}

	public eHonorIDs ScrollToHonorId {
		get {
			return m_scrollToHonorId; 
		}
		set {
			m_scrollToHonorId = value; 
		}
	}
	
	#endregion


}
