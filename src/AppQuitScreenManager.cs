/*
 * Confirmation dialog for quitting the app. Show pushes it onto the splash manager's
 * current-screen chain. Yes plays a click and quits. No pops back to the screen that was current
 * before Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppQuitScreenManager : SplashUI
{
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

    public void Show()
    {
        // Remember the previous screen so NoDelegate can restore it.
        backUIObj = m_splashManager.currentUI;
        m_splashManager.currentUI = this;
        gameObject.SetActive(true);
    }

    public void YesDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        Application.Quit();
    }

    public void NoDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
        // This hides whatever is current, not necessarily this object, and then re-shows the
        // backUIObj it recorded.
        m_splashManager.currentUI.gameObject.SetActive(false);
        m_splashManager.currentUI = m_splashManager.currentUI.backUIObj;
        m_splashManager.currentUI.gameObject.SetActive(true);
    }
}
