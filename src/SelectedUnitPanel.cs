/*
 * Shows one selected unit: its image, loaded from images/units/listing/<ImageName>, and its count
 * as "X n". UpdateQty can be called on its own to change the count without loading the image
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedUnitPanel : BasePanel
{
    public Image unitImg;
    public Text quantityTxt;

    void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    public void FillDetails(UnitInfo unitInfo , int qty)
    {
        // If that texture is missing, the previous sprite stays.
        Texture2D unitImgData = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
		if (unitImgData != null)
		{
			unitImg.sprite = Sprite.Create(unitImgData, new Rect(0, 0, unitImgData.width, unitImgData.height), new Vector2(0.5f, 0.5f));
		}
        UpdateQty(qty);
    }

    public void UpdateQty(int qty)
    {
        // Example: qty 12 displays "X 12".
        quantityTxt.text = string.Format("X {0}", qty);
    }
}
