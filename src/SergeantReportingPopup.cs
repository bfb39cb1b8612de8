/*
 * Greets the player by name during the FTUE; on continue it closes itself, advances the FTUE and
 * saves the primary step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SergeantReportingPopup : BasePopup 
{
    #region Variable
    public Text commanderNameTxt;
    #endregion

    #region UnityMethod
    // Use this for initialization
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
        base.OnEnable();
        commanderNameTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_commander_name_txt"), MyProfile.Instance.PlayerName);
    }
    #endregion

    public void ContinueBtnDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.Click);
        // Unlike SectorCompletedPopup, this advances the step without checking IsFTUECompleted, so
        // showing the popup after the tutorial still calls NextFTUEStep.
        BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
