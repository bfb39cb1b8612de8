/*
 * Registration screen that creates an email/password account in two steps. First a guest device
 * account is created. Then SaveEmailPassword attaches the email and password to it. Input is
 * checked before anything is sent. While the requests run, the action panel is hidden and
 * GSManager's CallLoadUserDetailsFromListner is off, and both are restored when a reply arrives.
 * The caller's callback learns whether the flow ended by registering or by logging in through the
 * linked login screen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;

public class UserRegisterScreenManager : SplashUI
{
	public enum eUserRegisterCallbackType
	{
		Register,
		Login
	};

    public InputField emailIF;
    public InputField passwordIF;
    public InputField confirmPasswordIF;
	
	public Text statusTxt;

	public GameObject actionPanelObj;

	/// <summary>
	/// Set by Show and invoked without a null check.
	/// </summary>
	public Action<eUserRegisterCallbackType> m_registerCallback;

	public LoginScreenManager loginScrMgr;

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

    public void Show(Action<eUserRegisterCallbackType> regCallback)
    {
	    backUIObj = m_splashManager.currentUI;
	    m_splashManager.currentUI = this;
	    m_registerCallback = regCallback;
	    gameObject.SetActive(true);
    }
	
	public void RegisterDelegate()
    {
	    SoundController.Instance.PlayClip(eSoundType.Click);
	    
	    statusTxt.text = string.Empty;
	    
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

        if (password.Length < 6)
        {
            statusTxt.text = "Password should be atleast 6 characters";
            return;
        }

        string confirmPassword = confirmPasswordIF.text.Trim();

        // Compared after trimming both fields.
        if(password != confirmPassword)
        {
            statusTxt.text = "Confirm Password does not match.";
            return;
        }
	    
		statusTxt.text = "Registering...";
		// Hiding the buttons stops a second registration from starting while the requests are
		// pending.
		actionPanelObj.SetActive(false);

        GSManager.Instance.CallLoadUserDetailsFromListner = false;
        AuthenticationSystem.DeviceAuthetication((string result) => {
            if (result == string.Empty)
            {
                // The empty name makes SaveEmailPassword generate a random Guest name.
                AuthenticationSystem.SaveEmailPassword("", email, password, (string res) => {
                    if (res == string.Empty)
                    {
                        CustomAnalyticsEvent.LogEvent("Authentication", "AuthType", "EmailPassword");
                        m_registerCallback(eUserRegisterCallbackType.Register);
                        gameObject.SetActive(false);
                    }
                    statusTxt.text = res;
                    // GS.Reset runs whether or not the save succeeded. On success the user is
                    // asked to verify the email and log in again.
                    GameSparks.Core.GS.Reset();
                    actionPanelObj.SetActive(true);
                    GSManager.Instance.CallLoadUserDetailsFromListner = true;
                });
            }
            else
            {
                // If device authentication fails, the save is never attempted and GS.Reset is not
                // called.
                statusTxt.text = result;
                actionPanelObj.SetActive(true);
                GSManager.Instance.CallLoadUserDetailsFromListner = true;
            }
        });
    }

	public void LoginBtnDelegate()
    {
	    SoundController.Instance.PlayClip(eSoundType.Click);
	    // This screen stays currentUI, so Back from the login screen re-shows it. A successful
	    // login reports Login and hides it again.
	    gameObject.SetActive(false);
	    loginScrMgr.Show(() =>{
			m_registerCallback(eUserRegisterCallbackType.Login);
	    	    gameObject.SetActive(false);
		});
    }

    public void BackBtnDegelate()
    {
	    SoundController.Instance.PlayClip(eSoundType.BackOrClose);
	    m_splashManager.currentUI.gameObject.SetActive(false);
	    m_splashManager.currentUI = m_splashManager.currentUI.backUIObj;
	    m_splashManager.currentUI.gameObject.SetActive(true);
    }
}
