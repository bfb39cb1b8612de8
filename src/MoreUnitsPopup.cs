/*
 * Shows a list of extra units with their quantities and, when deploy is pressed, walks through
 * them one at a time by queueing a UnitDeployPopup for each. Before the popup is enabled, the
 * caller fills UnitInfoListObj and UnitQtyList in the same order, and may also set ParentPanelObj
 * and a finishing callback through AddListner. OnEnable draws the slots and resets the walk index.
 * DeployUnit then advances the index each time the deploy popup reports back, and fires the stored
 * callback once the list is exhausted.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MoreUnitsPopup : BasePopup
{
    public Transform[] units;
    public UnitDeployPopup unitDeployPopup;

    private BasePanel m_parentPanel;
    private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();
    private List<int> m_unitQtyList = new List<int>();
    private int m_unitIndex;
    private Action m_deployCallback;

    // Use this for initialization
    void Awake()
    {
        base.Awake();
    }

    void Start () {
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
        // Every slot is hidden first so that slots left over from a longer earlier list do not
        // stay visible.
        for(int i = 0; i < units.Length; i++)
        {
            units[i].gameObject.SetActive(false);
        }
        // Needs units.Length to be at least m_unitInfoList.Count, and one quantity at the same
        // index for every unit.
        for (int i = 0; i < m_unitInfoList.Count; i++)
        {
            units[i].gameObject.SetActive(true);
            Texture2D _unitTexture = Resources.Load("images/units/listing/" + m_unitInfoList[i].ImageName) as Texture2D;
            if (_unitTexture != null)
            {
                units[i].Find("img").GetComponent<Image>().sprite = Sprite.Create(_unitTexture, new Rect(0f, 0f, _unitTexture.width, _unitTexture.height), new Vector2(0.5f, 0.5f));
            }
            units[i].Find("qty").GetComponent<Text>().text = string.Format("+{0}", m_unitQtyList[i]);
        }
        // Starts at -1 so that the first DeployUnit call increments it to index 0.
        m_unitIndex = -1;
    }

    void DeployUnit()
    {
        // Re-entered through the listener registered below: with two units the calls reach index
        // 0, then 1, then 2, and the third call falls through to the callback.
        m_unitIndex++;
        if(m_unitIndex < m_unitInfoList.Count)
        {
            unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
            unitDeployPopup.UnitInfoObj = m_unitInfoList[m_unitIndex];
            unitDeployPopup.UnitCount = m_unitQtyList[m_unitIndex];
            if (m_parentPanel != null)
            {
                unitDeployPopup.ParentPanelObj = m_parentPanel;
            }
            unitDeployPopup.AddListner(DeployUnit);
            BaseUI.m_menuManager.ShowPopupInQueue(unitDeployPopup);
        }
        else if(m_deployCallback != null)
        {
            // The field is cleared before the callback runs, so a callback that registers a new
            // listener keeps it, and a re-entrant DeployUnit call cannot run the old callback a
            // second time.
            Action _deployCallback = m_deployCallback;
            m_deployCallback = null;
            _deployCallback();
        }
    }

    public void AddListner(Action deployCallback)
    {
        m_deployCallback = deployCallback;
    }

    public void DeployBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // Queues the first deploy popup before this one closes.
        DeployUnit();
        base.CloseDelegate();
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    #region Properties
    public List<UnitInfo> UnitInfoListObj
    {
        get
        {
            return m_unitInfoList;
        }
        set
        {
            m_unitInfoList = value;
        }
    }

    public List<int> UnitQtyList
    {
        get
        {
            return m_unitQtyList;
        }
        set
        {
            m_unitQtyList = value;
        }
    }

    public BasePanel ParentPanelObj
    {
        get
        {
            return m_parentPanel;
        }
        set
        {
            m_parentPanel = value;
        }
    }
    #endregion
}
