/*
 * Shows one unit's image, level and troop counts in a battle result row, filled once through
 * FillDetails.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultUnitInfoPanel : BaseUI
{
    [SerializeField]
    private Image unitImg;
    [SerializeField]
    private Text levelValTxt;
    [SerializeField]
    private Text totalValTxt;
    [SerializeField]
    private Text killedValTxt;
    [SerializeField]
    private Text injuredValTxt;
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

    }

    //Fill Details in all boxes from the info passed
    public void FillDetails(UnitInfo unitInfo)
    {
        //ImageName
        Texture2D texture = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
        // If no texture exists at that path under Resources, the sprite already on the image is
        // kept.
        if (texture != null)
        {
            // The sprite covers the whole texture and has its pivot at the center.
            unitImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        //Level
        levelValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
        //Total 
        totalValTxt.text = string.Format("{0}", unitInfo.SelectedQty);
        //Killed
        killedValTxt.text = string.Format("{0}", unitInfo.KillQty);
        //Injured
        injuredValTxt.text = string.Format("{0}", unitInfo.CurrentInjuredQty);
    }

}
