/*
 * Single message dialog shared through the static Instance. Show pushes it onto the splash
 * manager's screen chain with a title, text and a callback. OkDelegate pops back and then runs the
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageScreenManager : SplashUI
{
    public Text titleTxt;
    public Text msgTxt;

    Action m_callback;

    private static MessageScreenManager m_instance;

    /// <summary>
    /// Hides itself and registers as Instance at load. Instance is null until this Awake has run.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
        m_instance = this;
    }
    void Start(){}

    // Update is called once per frame
    void Update(){}

    public static MessageScreenManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// callback must not be null, because OkDelegate calls it unconditionally.
    /// </summary>
    public void Show(string title, string msg, Action callback)
    {
        backUIObj = m_splashManager.currentUI;
        m_splashManager.currentUI = this;
        m_callback = callback;
        titleTxt.text = title;
        msgTxt.text = msg;
        gameObject.SetActive(true);
    }

    public void OkDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        m_splashManager.currentUI.gameObject.SetActive(false);
        m_splashManager.currentUI = m_splashManager.currentUI.backUIObj;
        m_splashManager.currentUI.gameObject.SetActive(true);
        // Invoked after the previous screen is current again, so a screen shown from the callback
        // records that screen as its back screen.
        m_callback();
    }
}
