/*
 * Asks the player to confirm turning off the active shield, showing the shield's remaining time
 * when enabled. Continue deactivates the shield, refreshes the shield panel, cancels the
 * shield-expired notification, runs the confirm callback from AddListner and then closes. Close
 * only closes, without the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class ShieldDeactivateConfirmPopup : BasePopup
{
    public Text custInfoTxt;
    System.Action m_confirmCallback;

    #region Inherited_Methods

    void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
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
        base.OnEnable();

        custInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_time_remaining"), Utility.FormatTime(ShieldManager.Instance.TimeRemaining));
    }

    #endregion

    #region Public_Methods

    public void AddListner(System.Action confirmCallback)
    {
        m_confirmCallback = confirmCallback;
    }

    #endregion

    #region Button_Delegate

    public void ContinueBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        // Read before Deactivate so that the analytics event names the shield that was active.
        eShieldType shieldType = ShieldManager.Instance.CurrentActiveShieldType;

        ShieldManager.Instance.Deactivate();
        EnergyPanelManager.Instance.UpdateShieldPanel();
        
        LocalNotification.CancelNotification(eLocalNotifcationType.ShieldExpired, 0);

        // Invoked without a null check, so AddListner must have been called before the Continue
        // button can be pressed.
        m_confirmCallback();
        
        base.CloseDelegate();

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("ShieldType", shieldType.ToString()));

        CustomAnalyticsEvent.LogEvent("ShieldDeactivated", parameters);
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    #endregion
}
