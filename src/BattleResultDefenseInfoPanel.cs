/*
 * Fills one defense entry of a battle result with its image, level and quantity. It also shows
 * health figures, each given as a percentage of the health stat of the unit's current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultDefenseInfoPanel : BaseUI
{
    [SerializeField]
    private Image defenseImg;
    [SerializeField]
    private Text levelValTxt;
    [SerializeField]
    private Text qtyValTxt;
    [SerializeField]
    private Text initialHealthPercValTxt;
    [SerializeField]
    private Text damagePercValTxt;
    [SerializeField]
    private Text RemainingHealthPercValTxt;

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

    private void OnEnable()
    {
    }

    /// <summary>
    /// Damage is the drop from PreviousHealth to CurrentHealth. All three percentages are shown
    /// with one decimal place through the {0:0.0} format. If no image is found, the current sprite
    /// stays in place.
    /// </summary>
    public void FillDetails(UnitInfo unitInfo)
    {
        Texture2D defenseTexture = Resources.Load("images/properties/defense/listing/" + unitInfo.ImageName) as Texture2D;
        if (defenseTexture != null)
        {
            defenseImg.sprite = Sprite.Create(defenseTexture, new Rect(0, 0, defenseTexture.width, defenseTexture.height), new Vector2(0.5f, 0.5f));
        }
        levelValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
        qtyValTxt.text = string.Format("x{0}", unitInfo.SelectedQty);
        initialHealthPercValTxt.text = string.Format("{0:0.0}%", (unitInfo.PreviousHealth/unitInfo.CurrentLevelObj.HealthStat)*100);
        float damageVal = unitInfo.PreviousHealth - unitInfo.CurrentHealth;
        damagePercValTxt.text = string.Format("{0:0.0}%", (damageVal / unitInfo.CurrentLevelObj.HealthStat) * 100);
        RemainingHealthPercValTxt.text = string.Format("{0:0.0}%", (unitInfo.CurrentHealth / unitInfo.CurrentLevelObj.HealthStat) * 100);       
    }
}
