/*
 * Fills one hospital row with a unit's name, level and image. On each fill it adds that unit's
 * HealingQty to the hospital screen's selected count and grid, so filling the same row twice
 * counts the unit twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitHealingPanel : BasePanel
{
    public Image unitImg;
    public Text nameTxt;
    public Text unitLevelTxt;
    public Text unitCountVal;

    private UnitInfo m_unitInfo;

    private HospitalScreenManager m_hospitalScrMgr;

    private void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    public override void UpdatePanel()
    {
    }

    public void FillDetails(UnitInfo unitInfo, HospitalScreenManager scrMgr)
    {
        m_unitInfo = unitInfo;
        m_hospitalScrMgr = scrMgr;

        nameTxt.text = m_unitInfo.Name;
        unitLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_unitInfo.CurrentLevel);

        // The image comes from the same Resources folder as the unit listings; if it is missing,
        // the previous sprite stays.
        Texture2D img = Resources.Load("images/units/listing/" + m_unitInfo.ImageName) as Texture2D;
        if (img != null)
        {
            unitImg.sprite = Sprite.Create(img, new Rect(0.0f, 0.0f, img.width, img.height), new Vector2(0.5f, 0.5f));
        }

        AddInHealingList();
    }

    private void AddInHealingList()
    {
        long healingCapacity = MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue;

        // Selection is cumulative, e.g. a count of 4 plus a HealingQty of 3 becomes 7.
        m_hospitalScrMgr.SelectedUnitsCount = m_hospitalScrMgr.SelectedUnitsCount + m_unitInfo.HealingQty;

        m_hospitalScrMgr.UpdateSelectedUnitGrid(m_unitInfo, m_unitInfo.HealingQty);
    }
}
