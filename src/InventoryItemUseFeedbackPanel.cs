/*
 * Plays a short confirmation for a used inventory pack; Show fills it in and opens it. Show
 * activates the panel, sets the pack image, the name and a localized message chosen by item type,
 * fires the show animation and schedules Hide. Hide fires the hide animation and schedules
 * Dectivate, which deactivates the panel. The three steps are chained by timed Invoke calls on
 * this component, so CancelInvoke in Show clears whichever step is pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemUseFeedbackPanel : BasePanel
{
    [SerializeField] private Image itemImg;

    [SerializeField] private Text itemNameTxt;
    [SerializeField] private Text itemInfoTxt;

    [SerializeField] private Animator animController;


    #region Monobehaviour_Functions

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

    private void OnEnable()
    {
    }

    #endregion

    #region Class_Functions

    public void Show(InventoryItemInfo item)
    {
        gameObject.SetActive(true);

        // The image comes from Resources by PackImage, the same path the pack panel uses; if
        // nothing loads, the previous sprite stays.
        Texture2D texture = Resources.Load("images/inventory/" + item.PackImage) as Texture2D;
        if (texture != null)
        {
            itemImg.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        itemNameTxt.text = string.Format("{0}", item.PackName);

        // Cash uses its own template with the pack name. Ammo, supplies, gold, skill points and XP
        // share one template that takes the pack name and a localized resource word. Shields fill
        // the shield template with their duration label. A type not listed leaves the previous
        // message in place.
        switch(item.ItemType)
        {
            case eInventoryItemType.Cash:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_item_use_txt"), item.PackName);
                break;

            case eInventoryItemType.Ammo:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_other_item_use_txt"), item.PackName, LangaugesTextManager.Instance.GetTextById("ammo_txt"));
                break;

            case eInventoryItemType.Supplies:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_other_item_use_txt"), item.PackName, LangaugesTextManager.Instance.GetTextById("supplies_txt"));
                break;

            case eInventoryItemType.Gold:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_other_item_use_txt"), item.PackName, LangaugesTextManager.Instance.GetTextById("gold_txt"));
                break;

            case eInventoryItemType.SkillPoints:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_other_item_use_txt"), item.PackName, LangaugesTextManager.Instance.GetTextById("skill_points_txt"));
                break;

            case eInventoryItemType.XP:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_other_item_use_txt"), item.PackName, LangaugesTextManager.Instance.GetTextById("xp_txt"));
                break;

            case eInventoryItemType.BronzeShield:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_shield_item_use_txt"), LangaugesTextManager.Instance.GetTextById("eight_hrs_shield_txt"));
                break;

            case eInventoryItemType.SilverShield:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_shield_item_use_txt"), LangaugesTextManager.Instance.GetTextById("one_day_shield_txt"));
                break;

            case eInventoryItemType.GoldShield:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_shield_item_use_txt"), LangaugesTextManager.Instance.GetTextById("three_days_shield_txt"));
                break;

            case eInventoryItemType.PlatinumShield:
                itemInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_shield_item_use_txt"), LangaugesTextManager.Instance.GetTextById("seven_days_shield_txt"));
                break;
        }

        // The Animator controller must define the "show" and "hide" triggers this panel sets.
        animController.SetTrigger("show");

        // Hides 1.5 s after showing and deactivates 0.1 s after the hide trigger, about 1.6 s in
        // total. An earlier use's pending hide is dropped so it cannot cut this one short.
        CancelInvoke();
        Invoke("Hide", 1.5f);
    }

    private void Hide()
    {
        animController.SetTrigger("hide");
        // Deactivation waits 0.1 s after the hide trigger. A Show that arrives in that window
        // cancels it through CancelInvoke, so the panel stays active.
        Invoke("Dectivate", 0.1f);
    }

    private void Dectivate()
    {
        // Runs only from the Invoke in Hide; the name is the string that Invoke looks up.
        gameObject.SetActive(false);
    }

    #endregion
}
