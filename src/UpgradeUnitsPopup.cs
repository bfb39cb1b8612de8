/*
 * Shows a slot with image and level for each entry in UnitInfoListObj, then on upgrade walks those
 * units one at a time through a UnitDeployPopup set to UPGRADE mode. The caller fills
 * UnitInfoListObj and UnitLevelList, which are read together by index, before the popup is
 * enabled. UpgradeUnit hands itself to the deploy popup's AddListner, and each call moves
 * m_unitIndex on to the next unit. Once past the last unit, it runs the stored callback once and
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UpgradeUnitsPopup : BasePopup
{
    public Transform[] units;
    public UnitDeployPopup unitDeployPopup;

    private BasePanel m_parentPanel;
    private int m_unitIndex;
    private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();
    private List<int> m_unitLevelList = new List<int>();
    private Action m_deployCallback;

    public List<UnitInfo> UnitInfoListObj
    {
        get {
            return m_unitInfoList;
        } set {
            m_unitInfoList = value;
        }
    }
    public List<int> UnitLevelList
    {
        get {
            return m_unitLevelList;
        } set {
            m_unitLevelList = value;
        }
    }
    public BasePanel ParentPanelObj
    {
        get {
            return m_parentPanel;
        } set {
            m_parentPanel = value;
        }
    }

    // Use this for initialization
    void Awake()
    {
        base.Awake();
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

        int noOfUnits = units.Length;
        for (int index = 0; index < noOfUnits; index++)
        {
            units[index].gameObject.SetActive(false);
        }

        // Slots are filled by index, so the unit list must have no more entries than units, and
        // UnitLevelList must have at least as many entries as the unit list.
        int count = m_unitInfoList.Count;
        for (int index = 0; index < count; index++)
        {
            units[index].gameObject.SetActive(true);

            Texture2D unitTexture = Resources.Load("images/units/listing/"+m_unitInfoList[index].ImageName) as Texture2D;
            // When the texture is missing, the slot keeps whatever sprite it already had.
            if (unitTexture != null)
            {
                units[index].Find("img").GetComponent<Image>().sprite = Sprite.Create(unitTexture, new Rect(0.0f, 0.0f, unitTexture.width, unitTexture.height), new Vector2(0.5f, 0.5f));
            }

            units[index].Find("level_number").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_unitLevelList[index]);
        }

        // Starting at -1 makes the first UpgradeUnit call land on index 0.
        m_unitIndex = -1;
    }

    private void UpgradeUnit()
    {
        m_unitIndex++;
        if (m_unitIndex < m_unitInfoList.Count)
        {
            unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.UPGRADE;
            unitDeployPopup.UnitInfoObj = m_unitInfoList[m_unitIndex];
            if (m_parentPanel != null)
            {
                unitDeployPopup.ParentPanelObj = m_parentPanel;
            }
            // Passing UpgradeUnit as the listener is what chains the units, since each later call
            // moves on one index.
            unitDeployPopup.AddListner(UpgradeUnit);

            BaseUI.m_menuManager.ShowPopupInQueue(unitDeployPopup);
        } else {
            // The callback is cleared before it is invoked, so it runs at most once even if
            // UpgradeUnit is reached again.
            if (m_deployCallback != null) {
                Action deployCallback = m_deployCallback;
                m_deployCallback = null;
                deployCallback();
            }
        }
    }

    public void AddListner(Action deployCallback) {
        m_deployCallback = deployCallback;
    }
    public void UpgradeBtnDelegate()
    {
        UpgradeUnit();
        base.CloseDelegate();
        if(!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
