/*
 * Briefly shows a collected reward. Show activates the object, loads the item image, sets the name
 * and quantity, and fires the "show" trigger. Two seconds later Hide fires "hide", and 0.1 seconds
 * after that the object is deactivated; both steps are scheduled with Invoke by method name.
 */
using UnityEngine;
using UnityEngine.UI;




public class RewardCollectFeedbackPanel : BasePanel
{
    [SerializeField]
    Image itemImg;
    [SerializeField]
    Text itemNameTxt;
    [SerializeField]
    Text itemQtyTxt;
    [SerializeField]
    Animator animController;

    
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

    void OnEnable()
    {

    }
    
    public void Show(InventoryItemInfo item, int rewardQty)
    {
        gameObject.SetActive(true);
        // Loaded from Resources at images/inventory/<PackImage>; if that texture is missing, the
        // previous sprite stays.
        Texture2D itemImgData = Resources.Load("images/inventory/" + item.PackImage) as Texture2D;
		if (itemImgData != null)
		{
			itemImg.sprite = Sprite.Create(itemImgData, new Rect(0, 0, itemImgData.width, itemImgData.height), new Vector2(0.5f, 0.5f));
		}
        itemNameTxt.text = string.Format("{0}", item.PackName);
        itemQtyTxt.text = string.Format("{0}", rewardQty);
        animController.SetTrigger("show");
        // Every call schedules its own Hide two seconds later. Invoke looks the method up by its
        // name string, so renaming Hide or Dectivate would break this silently.
        Invoke("Hide", 2f);
    }

    private void Hide()
    {
        animController.SetTrigger("hide");
        // The string matches the method's spelling, Dectivate.
        Invoke("Dectivate", 0.1f);
    }

    private void Dectivate()
    {
        gameObject.SetActive(false);
    }
}
