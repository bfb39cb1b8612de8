/*
 * Holds references for the notification and state chat panels, and can temporarily switch off UI
 * raycasts for everything below this object. SaveRaycastTarget records each child Graphic's
 * raycastTarget by instance ID and then turns it off. ResetRaycastTarget writes the recorded
 * values back, so the two calls must be made in that order. The two open delegates have empty
 * bodies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanelManager : BaseUI
{
    #region Inspector Variables

    public NotificationsScreenManager notificationsScrMgr = null;

    public Transform notificationPanel = null;

    public Transform stateChatPanel = null;

    public Transform chatPanelPrefab = null;

    #endregion Inspector Variables

    private Dictionary<int, Graphic> m_allGhaphicItems = new Dictionary<int, Graphic>();
    private Dictionary<int, bool> m_allGhaphicItemsRaycastStatus = new Dictionary<int, bool>();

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

    public void NotificationOpenDelegate()
    {
    }

    public void StateChatOpenDelegate()
    {
    }

    #region Raycast

    /// <summary>
    /// Both records are cleared first. Calling this twice before a reset would store the values
    /// already switched to false.
    /// </summary>
    public void SaveRaycastTarget()
    {
        this.m_allGhaphicItems.Clear();
        this.m_allGhaphicItemsRaycastStatus.Clear();

        // Passing true for includeInactive also collects Graphics on inactive children.
        Graphic[] allGraphicItems = transform.GetComponentsInChildren<Graphic>(true);

        foreach (var graphicItem in allGraphicItems)
        {
            this.m_allGhaphicItems.Add(graphicItem.GetInstanceID(), graphicItem);
            this.m_allGhaphicItemsRaycastStatus.Add(graphicItem.GetInstanceID(), graphicItem.raycastTarget);
            graphicItem.raycastTarget = false;
        }
    }

    public void ResetRaycastTarget()
    {
        foreach (var RaycastStatus in this.m_allGhaphicItemsRaycastStatus)
        {
            // Only the Graphics found by the last save are restored. Any Graphic added after that
            // save is left as it is.
            this.m_allGhaphicItems[RaycastStatus.Key].raycastTarget = RaycastStatus.Value;
        }
    }
    #endregion Raycast

}
