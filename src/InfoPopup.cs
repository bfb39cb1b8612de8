/*
 * Single shared message popup that shows a title and text with either one OK button or a Yes/No
 * pair, and reports the pressed button to an optional callback. Show fills the texts, chooses the
 * buttons and queues the popup with the menu manager. Each button handler closes the popup first
 * and then invokes the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPopup : BasePopup
{
    public enum eInfoPopupType
    {
        OK,
        YESNO
    }

    public enum eInfoPopupCallback
    {
        OK,
        YES,
        NO,
        Close
    }

    public Text titleTxt;
    public Text infoTxt;

    public GameObject okBtn;
    public GameObject yesNoPanel;

    private static InfoPopup m_instance = null;

    System.Action<eInfoPopupCallback> m_callback = null;

    #region Inherited_Methods

    void Awake()
    {
        base.Awake();

        // The first instance to wake becomes Instance; any later instance destroys its own
        // GameObject, so Instance stays the first one.
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
            return;
        }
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
    }

    #endregion

    #region Public_Methods

    public static InfoPopup Instance
    {
        get { return m_instance; }
    }

    public void Show(string title, string info)
    {
        // Clears the callback so that one left by an earlier Show call is not invoked for this
        // plain message.
        m_callback = null;

        titleTxt.text = title;
        infoTxt.text = info;

        yesNoPanel.SetActive(false);
        okBtn.SetActive(true);

        BaseUI.m_menuManager.ShowPopupInQueue(this);
    }

    public void Show(string title, string info, eInfoPopupType type, System.Action<eInfoPopupCallback> callabck)
    {
        m_callback = callabck;

        titleTxt.text = title;
        infoTxt.text = info;

        if (type == eInfoPopupType.OK)
        {
            yesNoPanel.SetActive(false);
            okBtn.SetActive(true);
        }

        if (type == eInfoPopupType.YESNO)
        {
            yesNoPanel.SetActive(true);
            okBtn.SetActive(false);
        }

        BaseUI.m_menuManager.ShowPopupInQueue(this);
    }

    #endregion

    #region Buttons_Delegate

    public void OkBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        base.CloseDelegate();

        if (m_callback != null)
            m_callback(eInfoPopupCallback.OK);
    }

    public void YesBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        base.CloseDelegate();

        if (m_callback != null)
            m_callback(eInfoPopupCallback.YES);
    }

    public void NoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        base.CloseDelegate();

        if (m_callback != null)
            m_callback(eInfoPopupCallback.NO);
    }

    /// <summary>
    /// Close reports eInfoPopupCallback.Close, so a caller can tell a dismissal apart from OK or
    /// No. The callback is not cleared after it fires; only the next Show replaces it.
    /// </summary>
    public void CloseDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
        
        base.CloseDelegate();

        if (m_callback != null)
            m_callback(eInfoPopupCallback.Close);
    }

    #endregion
}
