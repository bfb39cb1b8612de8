/*
 * Tells the player a task is done, naming the task and its sector's phase, and moves on when
 * Continue is pressed. TaskInfoObj has to be set before the popup is enabled, because OnEnable
 * reads it to build the message. Continue closes the popup, runs the registered callback once, and
 * then, while the first-time tutorial is unfinished, advances and saves its step.
 */
using UnityEngine.UI;

public class TaskCompletedPopup : BasePopup
{
    public Text taskCompletionTxt;

    TaskInfo m_taskInfo;
    System.Action m_continueCallback;

    //======================================
    #region MONOBEHAVIOUR_METHODS
    //======================================
    void Awake()
    {
        base.Awake();
    }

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
        base.OnEnable();

        // The localized template takes the phase as {0} and the task name as {1}.
        taskCompletionTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_task_completed"), m_taskInfo.ParentSectorInfo.CurrentPhase, m_taskInfo.Name);
    }
    #endregion
    //======================================


    //======================================
    #region GETTERS_SETTERS
    //======================================
    public TaskInfo TaskInfoObj
    {
        get { return m_taskInfo; }
        set
        {
            m_taskInfo = value;
        }
    }
    #endregion
    //======================================


    //======================================
    #region PUBLIC_METHODS
    //======================================
    public void AddListner(System.Action continueCallback)
    {
        m_continueCallback = continueCallback;
    }
    #endregion
    //======================================


    //======================================
    #region UI_CALLBACKS
    //======================================
    public void ContinueBtndelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (m_continueCallback != null)
        {
            // The field is cleared before the call, so the callback runs only once. A listener it
            // registers through AddListner is kept rather than wiped.
            System.Action continueCallback = m_continueCallback;
            m_continueCallback = null;
            continueCallback();
        }


        // This runs after the callback, so the tutorial advances only once the callback's own
        // actions are done.
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion
    //======================================
}
