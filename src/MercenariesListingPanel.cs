/*
 * Builds the list of mercenary panels on the first opening and refreshes those same panels on
 * later openings. On the first OnEnable, AddMercenaries instantiates one MercenaryPanel for each
 * mercenary in the profile under listingPanel and stores it by MercenaryID. Later openings call
 * UpdatePanel on each stored panel instead. A caller can set ScrollToMercId before enabling, and
 * the deferred ScrollToItem then snaps to that panel. OnDisable clears the id and fades out the
 * clip that was started on enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class MercenariesListingPanel : BasePanel
{
    public Transform listingPanel = null;

    public Transform mercenaryPanelPrefab = null;

    public MercenaryPopup mercenaryPopup = null;

    private string m_scrollToMercId = null;

    /// <summary>
    /// Keyed by MercenaryID. Dictionary.Add throws on a duplicate key, so the IDs in the list must
    /// be unique.
    /// </summary>
    private Dictionary<string, MercenaryPanel> m_mercPanelList = new Dictionary<string, MercenaryPanel>();

    private AudioSource m_scrAudioSource = null;

    public MercenariesListingPanel()
    {
    }

    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {
        base.Update();
    }

    public override void UpdatePanel()
    {
    }

    private void OnEnable()
    {
        // The returned AudioSource is kept so that OnDisable can fade out this same clip.
        m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.MercScrActive);

        // An empty dictionary means this is the first opening. After that, panels are reused
        // rather than recreated.
        if (this.m_mercPanelList.Count > 0)
        {
            foreach (KeyValuePair<string, MercenaryPanel> mercenaryPair in this.m_mercPanelList)
            {
                mercenaryPair.Value.UpdatePanel();
            }
        }
        else
        {
            this.AddMercenaries();

        }
        // A zero-delay Invoke defers ScrollToItem instead of calling it directly inside this
        // method.
        base.Invoke("ScrollToItem", 0f);

        BaseUI.m_menuManager.ftueMgr.TriggerFTUE(261);
    }

    private void OnDisable()
    {
        // Because the id is cleared here, a snap only happens when a caller sets the id again
        // before the next opening.
        m_scrollToMercId = string.Empty;
        if(SoundController.Instance != null)
            SoundController.Instance.FadeOutSFX(m_scrAudioSource);
    }

    private void AddMercenaries()
    {
        foreach (MercenaryInfo mercInfo in MyProfile.Instance.MercenariesMgrObj.MercenariesList)
        {
            Transform mercPanelObj = Instantiate(this.mercenaryPanelPrefab);
            // A MercenaryID of "a" produces the object name "aPanel".
            mercPanelObj.name = mercInfo.MercenaryID + "Panel";
            // Passing false for worldPositionStays keeps the prefab's local layout values under
            // the new parent.
            mercPanelObj.SetParent(this.listingPanel, false);
            MercenaryPanel mercPanel = mercPanelObj.GetComponent<MercenaryPanel>();
            mercPanel.FillDetails(mercInfo, this);
            this.m_mercPanelList.Add(mercInfo.MercenaryID, mercPanel);
        }
    }

    private void ScrollToItem()
    {
        if (!string.IsNullOrEmpty(this.m_scrollToMercId))
        {
            // The dictionary indexer throws if the id matches no stored MercenaryID.
            MakeMeVisibleInScroll makeMeVisibleInScroll = this.m_mercPanelList[this.m_scrollToMercId].GetComponent<MakeMeVisibleInScroll>();
            if (makeMeVisibleInScroll != null)
            {
                makeMeVisibleInScroll.SnapMe();
            }
        }
    }

    public string ScrollToMercId
    {
        get
        {
            return this.m_scrollToMercId;
        }
        set
        {
            this.m_scrollToMercId = value;
        }
    }
}
