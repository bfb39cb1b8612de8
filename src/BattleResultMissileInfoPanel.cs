/*
 * Fills one missile entry of a battle result with its image, level and total quantity, the number
 * used in battle, and a destroyed count.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultMissileInfoPanel : BaseUI
{
    [SerializeField]
    private Image unitImg;
    [SerializeField]
    private Text levelValTxt;
    [SerializeField]
    private Text totalValTxt;
    [SerializeField]
    private Text destroyedValTxt;
    [SerializeField]
    private Text usedValTxt;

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

    public void FillDetails(UnitInfo unitInfo)
    {
        // Missiles take their image from the units listing folder; if none is found, the sprite is
        // left unchanged.
        Texture2D unitImgTexture = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
        if (unitImgTexture != null)
        {
            unitImg.sprite = Sprite.Create(unitImgTexture, new Rect(0, 0, unitImgTexture.width, unitImgTexture.height), new Vector2(0.5f, 0.5f));
        }
        levelValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
        totalValTxt.text = string.Format("{0}", unitInfo.SelectedQty);
        int destroyedVal = 0;
        // Destroyed is the part of KillQty beyond UsedInBattle, floored at zero. For example,
        // KillQty 5 with 3 used shows 2, while KillQty 2 with 3 used shows 0.
        if (unitInfo.KillQty > unitInfo.UsedInBattle)
        {
            destroyedVal = unitInfo.KillQty - unitInfo.UsedInBattle;
        }
        destroyedValTxt.text = string.Format("{0}", destroyedVal);
        usedValTxt.text = string.Format("{0}", unitInfo.UsedInBattle);
    }
}
