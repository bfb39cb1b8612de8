/*
 * Keeps the shield, supply and ammo displays in step with ShieldManager and EnergyManager, as a
 * single instance reached through Instance. Its energy methods change EnergyManager first and then
 * refresh that pool's timer and counter. The three countdown timers call back on expiry to refresh
 * the shield or to add one unit of energy. Consuming energy schedules a local notification for
 * when the pool will be full again, and a refresh that finds the pool full cancels it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyPanelManager : BaseUI
{
    private static EnergyPanelManager m_instance = null;
    public Image shieldIconImg;
    public CountDownTimer shieldTimer;
    public NumberChangeNotification supplyNumberTxt;
    public CountDownTimer supplyTimer;
    public NumberChangeNotification ammoNumberText;
    public CountDownTimer ammoTimer;

    public SupplyRefillPopup supplyRefillPopup;
    public AmmoRefillPopup ammoRefillPopup;

    #region MonoBehaviour CALLBACKS   
    private void Awake()
    {
        base.Awake();
        // The first instance becomes the shared one. Any later copy is destroyed at once, so
        // Instance keeps pointing at the first.
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        shieldTimer.AddListner(ShieldTimeUpCallback);
        supplyTimer.AddListner(SupplyTimeUpCallback);
        ammoTimer.AddListner(AmmoTimeUpCallback);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
    #endregion


    #region CUSTOM_CALLBACKS
    private void OnEnable()
    {
        UpdateShieldPanel();

        supplyTimer.SetTime(EnergyManager.Instance.SupplyObj.NextEnergyGenerationTime);
        if (EnergyManager.Instance.SupplyObj.IsFull)
            supplyTimer.timerTxt.text = LangaugesTextManager.Instance.GetTextById("supplies_txt");
        // The format passed on keeps a {0} slot for the count, so with a maximum of 20 it becomes
        // "{0}/20".
        supplyNumberTxt.SetNumber(EnergyManager.Instance.SupplyObj.CurrentEnergyCount, string.Format("{0}/{1}", "{0}", EnergyManager.Instance.SupplyObj.MaxEnergyCount));

        ammoTimer.SetTime(EnergyManager.Instance.AmmoObj.NextEnergyGenerationTime);
        if (EnergyManager.Instance.AmmoObj.IsFull)
            ammoTimer.timerTxt.text = LangaugesTextManager.Instance.GetTextById("ammo_txt");
        ammoNumberText.SetNumber(EnergyManager.Instance.AmmoObj.CurrentEnergyCount, string.Format("{0}/{1}", "{0}", EnergyManager.Instance.AmmoObj.MaxEnergyCount));
    }

    public static EnergyPanelManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void UpdateShieldPanel()
    {
        if (ShieldManager.Instance.IsShieldActive)
        {
            shieldTimer.SetTime(ShieldManager.Instance.TimeRemaining);

            Texture2D tex = null;
            // A shield type outside these cases leaves tex null, so the previous icon stays.
            switch (ShieldManager.Instance.CurrentActiveShieldType)
            {
                case eShieldType.EightHrs:
                    tex = Resources.Load("images/inventory/eight_hrs_shield_icon") as Texture2D;
                    break;
                case eShieldType.OneDay:
                    tex = Resources.Load("images/inventory/one_day_shield_icon") as Texture2D;
                    break;
                case eShieldType.ThreeDays:
                    tex = Resources.Load("images/inventory/three_days_shield_icon") as Texture2D;
                    break;
                case eShieldType.SevenDays:
                    tex = Resources.Load("images/inventory/seven_days_shield_icon") as Texture2D;
                    break;
                case eShieldType.Custom:
                    tex = Resources.Load("images/shield_icons/custom_shield_icon") as Texture2D;
                    break;
            }
            if (tex != null)
                shieldIconImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            // With no shield active, the countdown is zeroed, its text replaced by the inactive
            // label and the default shield icon loaded.
            shieldTimer.SetTime(0);
            shieldTimer.timerTxt.text = LangaugesTextManager.Instance.GetTextById("shield_inactive_txt");

            Texture2D tex = Resources.Load("images/shield_icons/shield_icon") as Texture2D;
            if (tex != null)
                shieldIconImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    private void ShieldTimeUpCallback()
    {
        UpdateShieldPanel();
    }

    public void UpdateSuppyPanel()
    {
        supplyTimer.SetTime(EnergyManager.Instance.SupplyObj.NextEnergyGenerationTime);
        if(EnergyManager.Instance.SupplyObj.IsFull)
        {
            supplyTimer.timerTxt.text = LangaugesTextManager.Instance.GetTextById("supplies_txt");
            // Once the pool is full, a pending supply-full notification is no longer needed, so it
            // is cancelled.
            LocalNotification.CancelNotification(eLocalNotifcationType.SupplyFull, 0);
        }
        supplyNumberTxt.SetNewNumber(EnergyManager.Instance.SupplyObj.CurrentEnergyCount);
    }

    public void ConsumeSupply(int val)
    {
        EnergyManager.Instance.SupplyObj.ConsumeEnergy(val);
        UpdateSuppyPanel();
        // Estimates the time until full. The next unit arrives after NextEnergyGenerationTime and
        // each remaining unit after RegenerationTime, hence the minus one. With a maximum of 10, 6
        // left, regeneration 300 and the next unit in 120, this gives 3 * 300 + 120 = 1020.
        int remEnergy = EnergyManager.Instance.SupplyObj.MaxEnergyCount - EnergyManager.Instance.SupplyObj.CurrentEnergyCount - 1;
        long remTimeSec = (remEnergy * EnergyManager.Instance.SupplyObj.RegenerationTime) + EnergyManager.Instance.SupplyObj.NextEnergyGenerationTime;
        LocalNotification.ScheduleNotification(eLocalNotifcationType.SupplyFull, remTimeSec, string.Empty, 0);
    }

    public void AddSupply(int val)
    {
        EnergyManager.Instance.SupplyObj.AddEnergy(val);
        UpdateSuppyPanel();
    }

    public void UpgradeSupply()
    {
        MyProfile.Instance.UpgradeSupply();
        EnergyManager.Instance.SupplyObj.UpgradeEnergy();
        // SetNumber rebuilds the label format so the new maximum shows; SetNewNumber in
        // UpdateSuppyPanel only changes the count.
        supplyNumberTxt.SetNumber(EnergyManager.Instance.SupplyObj.CurrentEnergyCount, string.Format("{0}/{1}", "{0}", EnergyManager.Instance.SupplyObj.MaxEnergyCount));
        UpdateSuppyPanel();
    }

    public void FullRechargeSupply()
    {
        EnergyManager.Instance.SupplyObj.FullRechargeEnergy();
        UpdateSuppyPanel();
    }

    private void SupplyTimeUpCallback()
    {
        // When the supply timer expires, one unit is added, and the refresh sets the timer to the
        // next unit's time.
        EnergyManager.Instance.SupplyObj.AddEnergy();
        UpdateSuppyPanel();
    }

    public void UpdateAmmoPanel()
    {
        ammoTimer.SetTime(EnergyManager.Instance.AmmoObj.NextEnergyGenerationTime);
        if (EnergyManager.Instance.AmmoObj.IsFull)
        {
            ammoTimer.timerTxt.text = LangaugesTextManager.Instance.GetTextById("ammo_txt");
            LocalNotification.CancelNotification(eLocalNotifcationType.AmmoFull, 0);
        }
        ammoNumberText.SetNewNumber(EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
    }

    public void ConsumeAmmo(int val)
    {
        EnergyManager.Instance.AmmoObj.ConsumeEnergy(val);
        UpdateAmmoPanel();
        // Uses the same time-until-full estimate as ConsumeSupply, with the ammo pool's values.
        int remEnergy = EnergyManager.Instance.AmmoObj.MaxEnergyCount - EnergyManager.Instance.AmmoObj.CurrentEnergyCount - 1;
        long remTimeSec = (remEnergy * EnergyManager.Instance.AmmoObj.RegenerationTime) + EnergyManager.Instance.AmmoObj.NextEnergyGenerationTime;
        LocalNotification.ScheduleNotification(eLocalNotifcationType.AmmoFull, remTimeSec, string.Empty, 0);
    }

    public void AddAmmo(int val)
    {
        EnergyManager.Instance.AmmoObj.AddEnergy(val);
        UpdateAmmoPanel();
    }

    public void UpgradeAmmo()
    {
        MyProfile.Instance.UpgradeAmmo();
        EnergyManager.Instance.AmmoObj.UpgradeEnergy();
        // As in UpgradeSupply, SetNumber is needed so the label shows the raised maximum.
        ammoNumberText.SetNumber(EnergyManager.Instance.AmmoObj.CurrentEnergyCount, string.Format("{0}/{1}", "{0}", EnergyManager.Instance.AmmoObj.MaxEnergyCount));
        UpdateAmmoPanel();
    }

    public void FullRechargeAmmo()
    {
        EnergyManager.Instance.AmmoObj.FullRechargeEnergy();
        UpdateAmmoPanel();
    }

    private void AmmoTimeUpCallback()
    {
        EnergyManager.Instance.AmmoObj.AddEnergy();
        UpdateAmmoPanel();
    }
    #endregion
}
