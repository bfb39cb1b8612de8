/*
 * A popup shown when a limit is hit; its Go To button opens the facility info popup for the
 * facility tied to LimitType and then closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitReachedPopup : BasePopup
{
    #region Public variables
    public Text titleTxt;   // Used in inspector panel only
    public Text infoTxt1;
    public Text infoTxt2;
    public Text infoTxt3;
    /// <summary>
    /// Set by the caller before the Go To button is pressed; selects which facility GotoBtnDelegate
    /// shows.
    /// </summary>
    public eLimitType LimitType;
    
    /// <summary>
    /// Shared popup whose FacilityPropertyInfoObj is overwritten on each Go To press.
    /// </summary>
    public FacilityPropertyInfoPopup facilityPropertyInfoPopup;
    #endregion

    #region Methods in Monobehaviour
    new void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    new void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    new void Update()
    {
        base.Update();
    }

    new void OnEnable()
    {
        base.OnEnable();
    }
    #endregion

    #region Delegate methods
    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // CityLevel and Defense both lead to the Headquarter, Unit to the Barrack; any other type
        // opens nothing, and the popup still closes below.
        if (LimitType == eLimitType.CityLevel)
        {
            facilityPropertyInfoPopup.FacilityPropertyInfoObj = MyProfile.Instance.PropertiesMgrObj.Headquarter;
            BaseUI.m_menuManager.ShowPopupInQueue(facilityPropertyInfoPopup);
        }

        if (LimitType == eLimitType.Defense)
        {
            facilityPropertyInfoPopup.FacilityPropertyInfoObj = MyProfile.Instance.PropertiesMgrObj.Headquarter;
            BaseUI.m_menuManager.ShowPopupInQueue(facilityPropertyInfoPopup);
        }

        if (LimitType == eLimitType.Unit)
        {
            facilityPropertyInfoPopup.FacilityPropertyInfoObj = MyProfile.Instance.PropertiesMgrObj.Barrack;
            BaseUI.m_menuManager.ShowPopupInQueue(facilityPropertyInfoPopup);
        }
        base.CloseDelegate();
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion
}
