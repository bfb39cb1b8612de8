/*
 * Screen that asks for an email address and requests a password-recovery token for it. On success
 * it hides itself and shows a message. After OK, the reset-password screen is opened. Errors
 * returned by AuthenticationSystem are shown in statusTxt.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;

public class ForgottenPasswordScreenManager : SplashUI
{
    public ResetPasswordScreenManager resetPasswordScrMgr;

    public InputField emailIF;

    public Text statusTxt;

    /// <summary>
    /// Show stores this value, but SubmitDelegate reports success through the message and reset
    /// screens instead.
    /// </summary>
    System.Action m_userAuthenticatedCallback;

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

    public void Show(System.Action authenticatedCallback)
    {
        backUIObj = m_splashManager.currentUI;
        m_splashManager.currentUI = this;
        m_userAuthenticatedCallback = authenticatedCallback;
        gameObject.SetActive(true);
    }

    public void SubmitDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // Cleared first so an earlier error does not stay on screen.
        statusTxt.text = string.Empty;

        // Trimmed, so input made only of spaces counts as blank.
        string email = emailIF.text.Trim();

        if (string.IsNullOrEmpty(email))
        {
            statusTxt.text = "Email can't be blank.";
            return;
        }

        if (!Utility.IsValidEmail(email))
        {
            statusTxt.text = "Email address's format is not correct.";
            return;
        }

        AuthenticationSystem.ForgottonPassword(email, (string result) => {
            if (result == string.Empty)
            {
                gameObject.SetActive(false);
                // This screen is still currentUI when the message opens. OK therefore re-shows
                // this screen, and then the reset screen, which does not join the currentUI chain,
                // appears alongside it.
                MessageScreenManager.Instance.Show("Password Recovery", "Password Recovery Token sent on your email.", () =>
                {
                    resetPasswordScrMgr.Show(() =>{});
                });
            }
            else
            {
                statusTxt.text = result;
            }
        });
    }

    public void BackDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
        // Pops the chain: hides the current screen and re-shows the one recorded when it was
        // shown.
        m_splashManager.currentUI.gameObject.SetActive(false);
        m_splashManager.currentUI = m_splashManager.currentUI.backUIObj;
        m_splashManager.currentUI.gameObject.SetActive(true);
    }
}
