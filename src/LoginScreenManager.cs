/*
 * Email/password login screen. LoginDelegate checks the trimmed fields locally, then calls
 * AuthenticationSystem.UserLogin. On success it runs the callback stored by Show and hides itself.
 * Any server error text is put into statusTxt. It can open the forgotten-password screen, and Back
 * returns to the screen that was current before Show.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;

public class LoginScreenManager : SplashUI
{
    public ForgottenPasswordScreenManager forgottenPasswordScrMgr;

    public InputField emailIF;
    public InputField passwordIF;

    public Text statusTxt;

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

    public void LoginDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        statusTxt.text = string.Empty;

        // Checks run in a fixed order, and only the first failure is shown: blank email, email
        // format, blank password, then length.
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

        string password = passwordIF.text.Trim();

        if (string.IsNullOrEmpty(password))
        {
            statusTxt.text = "Password can't be blank.";
            return;
        }

        // Counted after trimming. For example, " abc12 " becomes "abc12", which has 5 characters
        // and is rejected.
        if (password.Length < 6)
        {
            statusTxt.text = "Password should be atleast 6 characters";
            return;
        }

        AuthenticationSystem.UserLogin(email, password, (string result) =>{
            if(result == string.Empty)
            {
                // The callback runs before the screen hides, so any screen it opens sees this one
                // as currentUI.
                m_userAuthenticatedCallback();
                gameObject.SetActive(false);
            }
            // Runs on success too, where the empty result clears the status text.
            statusTxt.text = result;
        });
    }

    public void ForgottenPasswordDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // This screen stays active and current. The forgotten-password screen records it as its
        // back screen.
        forgottenPasswordScrMgr.Show(() =>{});
    }

    public void BackBtnDegelate()
    {
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
        m_splashManager.currentUI.gameObject.SetActive(false);
        m_splashManager.currentUI = m_splashManager.currentUI.backUIObj;
        m_splashManager.currentUI.gameObject.SetActive(true);
    }
}
