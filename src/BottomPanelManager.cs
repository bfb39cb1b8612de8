/*
 * Switches between the home, notifications, inventory and menu screens from four bottom toggles,
 * and keeps the new-notifications indicator in step with the profile flag. It can also turn off
 * raycast targets on every graphic under this object and later put back the values they had, using
 * two dictionaries keyed by instance id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Bottom panel manager.
/// </summary>
public class BottomPanelManager : BaseUI
{
    //Toggle
    public Toggle homeToggle;
    public Toggle alertToggle;
    public Toggle invertoryItemsToggle;
    public Toggle menuToggle;

	//Custom
	[SerializeField]
	private BaseScreen homeScr;
	[SerializeField]
	private BaseScreen notificationsScr;
	[SerializeField]
	private BaseScreen inventoryScr;
	[SerializeField]
	private BaseScreen menuScr;
	
    [SerializeField]
    private GameObject newNotificationsIndicator;

    /// <summary>
    /// The items raycast target map.
    /// id will be key for dictionary. last is the value set before disabling raycast target for all
    /// </summary>
    private Dictionary<int, Graphic> m_allGhaphicItems = new Dictionary<int, Graphic>();
    /// <summary>
    /// Holds each graphic's raycastTarget as it was when SaveRaycastTarget last ran.
    /// </summary>
    private Dictionary<int, bool> m_allGhaphicItemsRaycastStatus = new Dictionary<int, bool>();
    void Awake()
    {
        base.Awake();
    }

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
        UpdateNotificationsIndicator();
    }
	
    public void HomeToggleDelegate(Toggle t)
    {
        // The callback also runs when a toggle turns off, so only the toggle turning on acts, and
        // a screen that is already current is not shown again.
        if (t.isOn)
        {
			if(m_menuManager.CurrentScreen != homeScr)
			{
				m_menuManager.ShowScreen(homeScr);
			}
        }
    }
    public void NotificationsToggleDelegate(Toggle t)
    {
        if (t.isOn)
        {
			if(m_menuManager.CurrentScreen != notificationsScr)
			{
				m_menuManager.ShowScreen(notificationsScr);
				// Opening notifications clears the profile flag before the refresh, so the
				// indicator hides.
				MyProfile.Instance.NewNotifications = false;
				UpdateNotificationsIndicator();
			}
        }
    }

    public void InventoryToggleDelegate(Toggle t)
    {
        if (t.isOn)
        {
			if(m_menuManager.CurrentScreen != inventoryScr)
			{
				m_menuManager.ShowScreen(inventoryScr);
			}
        }
    }

    public void MenuToggleDelegate(Toggle t)
    {
        if (t.isOn)
        {
			if(m_menuManager.CurrentScreen != menuScr)
			{
				m_menuManager.ShowScreen(menuScr);
			}
        }
    }

    public void UpdateNotificationsIndicator()
    {
        if (MyProfile.Instance.NewNotifications)
        {
            newNotificationsIndicator.SetActive(true);
        }
        else
        {
            newNotificationsIndicator.SetActive(false);
        }
    }

    public void SaveRaycastTarget()
    {
        // Clearing first lets this run again without duplicate-key errors from Add; calling it
        // twice before a reset records false for every graphic.
        m_allGhaphicItems.Clear();
        m_allGhaphicItemsRaycastStatus.Clear();

        // Passing true includes graphics on inactive objects, so items hidden at save time are
        // also disabled and later restored.
        Graphic[] allGraphic = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < allGraphic.Length; i++)
        {
            m_allGhaphicItems.Add(allGraphic[i].GetInstanceID(), allGraphic[i]);
            m_allGhaphicItemsRaycastStatus.Add(allGraphic[i].GetInstanceID(), allGraphic[i].raycastTarget);
            allGraphic[i].raycastTarget = false;
        }
    }

    public void ResetRaycastTarget()
    {
        foreach (KeyValuePair<int, bool> entry in m_allGhaphicItemsRaycastStatus)
        {
            // Only graphics recorded by the last save are touched; graphics added afterwards keep
            // their current setting.
            m_allGhaphicItems[entry.Key].raycastTarget = entry.Value;
        }
    }
}
