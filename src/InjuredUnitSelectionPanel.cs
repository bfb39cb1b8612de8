/*
 * Lets the player choose how many injured units of one type to heal. The hospital screen manager
 * holds the running unit count, heal cost and selected grid, and every such panel shares them.
 * FillDetails and UpdatePanel preselect as many units as fit under the hospital's current capacity
 * and then attach the slider listener. Each later slider move, including the plus and minus
 * buttons, changes those shared totals by the difference from the last recorded value. Capacity is
 * counted in unit size times quantity, not in unit quantity.
 */
using UnityEngine;
using UnityEngine.UI;

public class InjuredUnitSelectionPanel : BasePanel
{
    public Image unitImg;

    public Text nameTxt;
    public Text unitLevelTxt;
    public Text quantityTxt;
    public Slider selectionSlider;
    public Text unitCountVal;

    private UnitInfo m_unitInfo;
    private HospitalScreenManager m_hospitalScrMgr;

    /// <summary>
    /// The slider value already counted in the hospital totals; each change is measured against it.
    /// </summary>
    private float m_prevSelectionVal;

    #region Monobehaviour_Functions

    private void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();

        m_prevSelectionVal = selectionSlider.value;
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    #endregion

    #region Class_Functions

    public override void UpdatePanel()
    {
        unitLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_unitInfo.CurrentLevel);
        quantityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_injured_unit_txt"), m_unitInfo.InjuredQty);
        // Listeners are removed before the new maximum clamps the slider and AddInSelectionList
        // sets its value, so neither runs SelectionValueChangeDelegate and counts the units twice.
        selectionSlider.onValueChanged.RemoveAllListeners();
        selectionSlider.maxValue = m_unitInfo.InjuredQty;
        AddInSelectionList();
    }

    //Call to fill panel with data
    public void FillDetails(UnitInfo unitInfo, HospitalScreenManager scrMgr)
    {
        m_unitInfo = unitInfo;
        m_hospitalScrMgr = scrMgr;

        nameTxt.text = m_unitInfo.Name;
        unitLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_unitInfo.CurrentLevel);
        quantityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_injured_unit_txt"), m_unitInfo.InjuredQty);
        selectionSlider.maxValue = m_unitInfo.InjuredQty;

        Texture2D texture = Resources.Load("images/units/listing/" + m_unitInfo.ImageName) as Texture2D;
        if (texture != null)
        {
            unitImg.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        AddInSelectionList();
    }

    private void AddInSelectionList()
    {
        long maxInfluenceVal = MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue;
        // Capacity is the current hospital level's InfluecingValue. Example: capacity 100, 70
        // already selected, unit size 4 and 10 injured gives 70 + 40 over 100, so the else branch
        // takes 30 / 4 = 7 units and the total becomes 98.
        if (m_hospitalScrMgr.SelectedUnitsCount + (m_unitInfo.InjuredQty * m_unitInfo.UnitSize) <= maxInfluenceVal)
        {
            m_hospitalScrMgr.SelectedUnitsCount += (m_unitInfo.InjuredQty * m_unitInfo.UnitSize);
            selectionSlider.value = m_unitInfo.InjuredQty;

            m_hospitalScrMgr.TotalHealCost += m_unitInfo.InjuredQty * m_unitInfo.CurrentLevelObj.HealCost;
        }
        else
        {
            long maxDiff = maxInfluenceVal - m_hospitalScrMgr.SelectedUnitsCount;
            long maxQty = maxDiff / m_unitInfo.UnitSize;
            m_hospitalScrMgr.SelectedUnitsCount += m_unitInfo.UnitSize * maxQty;
            selectionSlider.value = maxQty;

            m_hospitalScrMgr.TotalHealCost += maxQty * m_unitInfo.CurrentLevelObj.HealCost;
        }

        m_hospitalScrMgr.selectedValTxt.text=string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_txt"), "#POPULATION",m_hospitalScrMgr.SelectedUnitsCount);
        unitCountVal.text = string.Format("{0}", selectionSlider.value);
        m_prevSelectionVal = selectionSlider.value;
        m_hospitalScrMgr.UpdateSelectedUnitGrid(m_unitInfo, (int)selectionSlider.value);


        // The listener is attached only after the slider value is set above, so the preselection
        // is not counted a second time by SelectionValueChangeDelegate.
        selectionSlider.onValueChanged.AddListener((float value)=> {
            SelectionValueChangeDelegate();
        });
    }

    public void SelectionValueChangeDelegate()
    {
        // The change since the last counted value. It is negative when the slider moves down,
        // which always fits and subtracts both count and cost.
        long diffVal = (long)(selectionSlider.value - m_prevSelectionVal);

        long maxInfluenceVal = MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue;
        // If the move would pass capacity, the slider is pulled back to the most that fits.
        // Setting its value fires onValueChanged again, and that nested call is now within
        // capacity and adds the counts, so this branch adds nothing itself. Example: capacity 100,
        // 90 selected, size 4, moving from 2 to 6 needs 16, which is too many; 10 / 4 = 2, so the
        // slider goes to 4 and the nested call brings the total to 98.
        if (m_hospitalScrMgr.SelectedUnitsCount + (diffVal * m_unitInfo.UnitSize) > maxInfluenceVal)
        {
            long maxDiff = maxInfluenceVal - m_hospitalScrMgr.SelectedUnitsCount;
            diffVal = maxDiff / m_unitInfo.UnitSize;

            selectionSlider.value = m_prevSelectionVal + diffVal;
        }
        else
        {

            m_hospitalScrMgr.SelectedUnitsCount += diffVal * m_unitInfo.UnitSize;
            m_hospitalScrMgr.TotalHealCost += diffVal * m_unitInfo.CurrentLevelObj.HealCost;
        }

        m_hospitalScrMgr.selectedValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_txt"), "#POPULATION", m_hospitalScrMgr.SelectedUnitsCount);
        unitCountVal.text = string.Format("{0}", selectionSlider.value);
        // Recorded after any clamp, so the next change is measured from the value actually shown.
        m_prevSelectionVal = selectionSlider.value;

        m_hospitalScrMgr.UpdateSelectedUnitGrid(m_unitInfo, (int)selectionSlider.value);
    }

    public void MinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The buttons step by one between 0 and maxValue; the change reaches the totals through
        // onValueChanged.
        if (selectionSlider.value == 0)
        {
            return;
        }

        selectionSlider.value--;
    }

    public void PlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (selectionSlider.value == selectionSlider.maxValue)
        {
            return;
        }

        selectionSlider.value++;
    }

    #endregion
}
