/*
 * Registers an email and password for the current player. RegisterDelegate checks the trimmed
 * fields in order (email present, email format, password present, at least six characters,
 * confirmation matching) and shows the first failing message. It then hides the action buttons and
 * calls AuthenticationSystem.SaveEmailPassword. An empty result string closes the popup and runs
 * registerCallback, while any other string is shown as the error and the buttons come back. The
 * login button instead resets the GameSparks session and loads the Splash scene with the login UI
 * chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GameSparks.Core;

public class UserRegisterPopup : BasePopup
{
    [SerializeField]
    private InputField emailIF;
    [SerializeField]
    private InputField passwordIF;
    [SerializeField]
    private InputField confirmPasswordIF;
    [SerializeField]
    private Text statusTxt;

    [SerializeField]
    private GameObject registerBtnObj;
    [SerializeField]
    private GameObject loginInfoTxtObj;
    [SerializeField]
    private GameObject loginBtnObj;

    /// <summary>
    /// Set by whoever opens the popup; it runs only after a successful registration, once the popup
    /// has closed.
    /// </summary>
    public Action registerCallback;

    // Use this for initialization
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

    public void RegisterDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        statusTxt.text = string.Empty;

        // Spaces around each field are trimmed before checking and before sending, including for
        // the password, so " abc123 " is saved as "abc123".
        string emailTxt = emailIF.text.Trim();
        if (string.IsNullOrEmpty(emailTxt))
        {
            statusTxt.color = Utility.NEGATIVE_COLOR;
            statusTxt.text = LangaugesTextManager.Instance.GetTextById("email_cant_blank_txt");
            return;
        } else if (!Utility.IsValidEmail(emailTxt))
        {
            statusTxt.color = Utility.NEGATIVE_COLOR;
            statusTxt.text = LangaugesTextManager.Instance.GetTextById("email_format_incorrect_txt");
            return;
        }

        string passwordTxt = passwordIF.text.Trim();
        if (string.IsNullOrEmpty(passwordTxt))
        {
            statusTxt.color = Utility.NEGATIVE_COLOR;
            statusTxt.text = LangaugesTextManager.Instance.GetTextById("password_cant_blank_txt");
            return;
        } else if (passwordTxt.Length < 6)
        {
            statusTxt.color = Utility.NEGATIVE_COLOR;
            statusTxt.text = LangaugesTextManager.Instance.GetTextById("password_min_length_txt");
            return;
        }

        string confirmPasswordTxt = confirmPasswordIF.text.Trim();
        // The confirmation is trimmed the same way, so entries that differ only in surrounding
        // spaces still match.
        if (passwordTxt != confirmPasswordTxt)
        {
            statusTxt.color = Utility.NEGATIVE_COLOR;
            statusTxt.text = LangaugesTextManager.Instance.GetTextById("confirm_password_not_match_txt");
            return;
        }

        // The buttons are hidden while the request runs and are shown again only on failure.
        registerBtnObj.SetActive(false);
        loginInfoTxtObj.SetActive(false);
        loginBtnObj.SetActive(false);
        statusTxt.color = Utility.NATURAL_COLOR;
        statusTxt.text = LangaugesTextManager.Instance.GetTextById("registering_email_txt");
        AuthenticationSystem.SaveEmailPassword(MyProfile.Instance.PlayerName, emailTxt, passwordTxt, delegate (string res) {
            // An empty string means success; any other text is shown as the status message exactly
            // as it came back.
            if (res == string.Empty)
            {
                base.CloseDelegate();
                if (registerCallback != null)
                {
                    registerCallback();
                }
            } else
            {
                statusTxt.color = Utility.NEGATIVE_COLOR;
                statusTxt.text = res;
                registerBtnObj.SetActive(true);
                loginInfoTxtObj.SetActive(true);
                loginBtnObj.SetActive(true);
            }
        });
    }

    public void LoginBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The splash UI type is set before the session reset, and the coroutine then loads the
        // Splash scene.
        Utility.SplashUIType = "login";
        StartCoroutine(LogoutAndLoadSplash());
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    private IEnumerator LogoutAndLoadSplash()
    {
        GS.Reset();
        // Waits frame by frame until GS.Authenticated turns false after the reset, then waits one
        // more frame before loading Splash.
        while (GS.Authenticated)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();

        SceneManager.LoadScene("Splash");
    }
}
