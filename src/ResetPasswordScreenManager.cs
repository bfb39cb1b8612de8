/*
 * Panel where the user enters the recovery token and a new password. On success it hides and shows
 * a confirmation message. It is a plain MonoBehaviour, not a SplashUI, so showing or hiding it
 * never changes the splash manager's currentUI or backUIObj.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;

public class ResetPasswordScreenManager : MonoBehaviour
{
    public InputField recoveryCodeIF;

    public InputField passwordIF;

    public Text statusTxt;

    System.Action m_userAuthenticatedCallback;

    void Awake()
    {
        // Starts hidden. Show is the only way it becomes active.
        gameObject.SetActive(false);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show(System.Action authenticatedCallback)
    {
        m_userAuthenticatedCallback = authenticatedCallback;
        gameObject.SetActive(true);
    }

    public void ResetDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        statusTxt.text = string.Empty;

        string recoveryCode = recoveryCodeIF.text.Trim();

        // Fields are trimmed and checked in order: token, blank password, then a minimum length of
        // 6 characters.
        if (string.IsNullOrEmpty(recoveryCode))
        {
            statusTxt.text = "Recovery Token can't be blank.";
            return;
        }

        string password = passwordIF.text.Trim();

        if (string.IsNullOrEmpty(password))
        {
            statusTxt.text = "Password can't be blank.";
            return;
        }

        if (password.Length < 6)
        {
            statusTxt.text = "Password should be atleast 6 characters";
            return;
        }

        AuthenticationSystem.ResetPassword(recoveryCode, password, (string result) => {
            if(result == string.Empty)
            {
                gameObject.SetActive(false);
                // The message records whatever screen is current, which after
                // ForgottenPasswordScreenManager is that screen, and OK re-shows it.
                MessageScreenManager.Instance.Show("Reset Password", "Reset Password successful. Login with email and new password. ", () =>
                {
                });
            }
            else
            {
                statusTxt.text = result;
            }
        });
    }
}
