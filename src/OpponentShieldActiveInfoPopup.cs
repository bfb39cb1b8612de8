/*
 * Tells the player that an opponent cannot be attacked, with the opponent's name shown in light
 * blue, and offers to remove that opponent. Remove deletes the opponent locally and on the server.
 * Both Remove and Close invoke the callback set through AddListner and then clear it, so it runs
 * at most once per registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using GameSparks.Api;
using Firebase.Analytics;

public class OpponentShieldActiveInfoPopup : BasePopup
{
    [SerializeField]
    private Text custInfoTxt;

    private string m_opponentId;
    private string m_opponentName;
    System.Action m_removeCallback;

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

        // OpponentName must be set before the popup is enabled, since the text is built only here.
        custInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_you_cant_attack_txt"), string.Format("<color=lightblue>{0}</color>", m_opponentName));
    }

    #endregion

    #region Public_Methods

    public string OpponentId
    {
        get { return m_opponentId; }
        set { m_opponentId = value; }
    }

    public string OpponentName
    {
        get { return m_opponentName; }
        set { m_opponentName = value; }
    }

    public void AddListner(System.Action removeCallback)
    {
        m_removeCallback = removeCallback;
    }

    #endregion

    #region Button_Delegate

    public void RemoveBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        // OpponentId keys both the local opponent list and the server removal, so it must be set
        // before Remove is pressed.
        PvPOpponentsManager.Instance.OpponentProfileList.Remove(m_opponentId);

        ServerUpdates.RemoveOpponentFromOpponentList(m_opponentId);

        if (m_removeCallback != null)
            m_removeCallback();

        base.CloseDelegate();
        m_removeCallback = null;
    }

    public void CloseDelegate()
    {
        if (m_removeCallback != null)
            m_removeCallback();

        base.CloseDelegate();

        m_removeCallback = null;

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    #endregion
}
