/*
 * Entry screen that offers three ways to sign in: email (through the registration and login
 * screens), Facebook, and guest device login. Show or AddListner stores one callback, and every
 * successful path ends by invoking it. The screen takes part in the splash manager's
 * currentUI/backUIObj chain. Failed Facebook or guest attempts leave the screen as it is and do
 * not call the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;
using Facebook.Unity;

public class ChooseAccountScreenManager : SplashUI
{
    public UserRegisterScreenManager userRegScrMgr;
    public LoginScreenManager loginScrMgr;

    /// <summary>
    /// Invoked without a null check, so Show or AddListner must run before any sign-in path
    /// completes.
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

    /// <summary>
    /// Sets the callback without showing the screen or touching the currentUI chain.
    /// </summary>
    public void AddListner(System.Action authenticatedCallback)
    {
        m_userAuthenticatedCallback = authenticatedCallback;
    }

    public void EmailSignInDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        gameObject.SetActive(false);
        userRegScrMgr.Show((UserRegisterScreenManager.eUserRegisterCallbackType retVal) =>
        {
            if (retVal == UserRegisterScreenManager.eUserRegisterCallbackType.Register)
            {
                // The registration callback runs before the registration screen hides itself. The
                // message's back screen is therefore the registration screen.
                Utility.SplashUIType = "login";
                MessageScreenManager.Instance.Show("Registration", "User registration completed. Please check your email and click on verify link shared and then login back with email and password.", () =>
                {
                    loginScrMgr.Show(() =>
                    {
                        m_userAuthenticatedCallback();
                    });
                    // MessageScreenManager.OkDelegate has just re-shown the registration screen.
                    // loginScrMgr.Show then recorded that screen as its back screen, so this hides
                    // it again while Back from login can still return to it.
                    m_splashManager.currentUI.backUIObj.gameObject.SetActive(false);
                });
            }
            else if (retVal == UserRegisterScreenManager.eUserRegisterCallbackType.Login)
            {
                m_userAuthenticatedCallback();
            }
        });
    }

    public void FBSignInDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        List<string> permissions = new List<string> { "public_profile", "email" };
        // Requests the public_profile and email permissions. AuthCallback runs when the Facebook
        // dialog finishes.
        FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    void AuthCallback(ILoginResult loginResult)
    {
        if (FB.IsLoggedIn)
        {
            var aToken = AccessToken.CurrentAccessToken;
            Debug.Log("Facebook access token received.");
            AuthenticationSystem.FBLogin(aToken.TokenString, (string retVal) =>
            {
                // A GameSparks error stops here with no message, and the screen stays open.
                if (retVal != string.Empty)
                    return;
                m_userAuthenticatedCallback();
                gameObject.SetActive(false);
                // The email is fetched only after GameSparks sign-in succeeds. It is saved only if
                // the Graph call returns it.
                FB.API("/me?fields=email", HttpMethod.GET, GetEmailCallback);
            });
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    void GetEmailCallback(IResult result)
    {
        if (result != null && string.IsNullOrEmpty(result.Error) &&
          result.ResultDictionary.ContainsKey("email"))
        {
            ServerUpdates.SaveFBEmail(result.ResultDictionary["email"].ToString());
        }
    }

    public void GuestSignInDegelate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        AuthenticationSystem.DeviceAuthetication((string result) =>
        {
            // Guest failures are ignored. Success is logged as an analytics event with AuthType
            // "Device".
            if (result == string.Empty)
            {
                CustomAnalyticsEvent.LogEvent("Authentication", "AuthType", "Device");
                m_userAuthenticatedCallback();
                gameObject.SetActive(false);
            }
        });
    }
}
