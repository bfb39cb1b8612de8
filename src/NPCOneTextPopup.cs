/*
 * Displays the localized text of the current FTUE step; on continue it closes itself, advances the
 * FTUE and saves the primary step.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCOneTextPopup : BasePopup 
{
    #region Variables
    [SerializeField]
    private Text infoOneTxt;
    #endregion

    #region UnityMethods
    // Use this for initialization
    void Awake()
    {
        base.Awake();
    }
    void Start () {
        base.Start();
    }

	// Update is called once per frame
	void Update () {
        base.Update();
	}

    void OnEnable()
    {
        base.OnEnable();
        // The text id is read from whichever FTUE step is current at enable time, so that step
        // must be set before the popup is shown.
        infoOneTxt.text = LangaugesTextManager.Instance.GetTextById(FTUEConfigManager.Instance.FTUEStepObj.TextId);
    }
    #endregion

    public void ContinueBtnDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.Click);
        BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
