/*
 * Shows a seconds countdown in a Text and calls one listener when it ends. SetTime restarts the
 * count, and a coroutine writes the remaining time, waits a second and decrements until zero. At
 * zero it clears the text, marks the timer inactive and schedules TimeUpCall. Nothing counts if
 * the object is inactive in the hierarchy when SetTime is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class CountDownTimer : MonoBehaviour
{
    public Text timerTxt;
    long m_timeInSeconds;

    Action m_timeUpCallback;
    bool m_isActive;


    void Awake()
    {
        if (timerTxt == null)
        {
            timerTxt = GetComponent<Text>();
        }
    }

    public bool IsActive
    {
        get { return m_isActive; }
        set { m_isActive = value; }
    }

    /// <summary>
    /// Example: SetTime(3) shows 3, 2 and 1 a second apart, then clears the text. The overloads
    /// differ only in argument type and in which coroutine they start.
    /// </summary>
    public void SetTime(int secs)
    {
        StopAllCoroutines();
        if (secs > 0)
        {
            CancelInvoke("TimeUpCall");
            m_timeInSeconds = secs;
            if (gameObject.activeInHierarchy)
                StartCoroutine(UpdateCountDownTime());

            // This is set even when the coroutine was not started because the object was inactive,
            // so IsActive can read true while nothing counts.
            m_isActive = true;
        }
        else
        {
            // A zero or negative time only clears the text, and IsActive and any pending time-up
            // call are left as they are.
            timerTxt.text = string.Empty;
        }
    }

    public void SetTime(long secs)
    {
        StopAllCoroutines();
        if (secs > 0)
        {
            CancelInvoke("TimeUpCall");
            m_timeInSeconds = secs;
            if (gameObject.activeInHierarchy)
                StartCoroutine(UpdateCountDownTime());

            m_isActive = true;
        }
        else
        {
            timerTxt.text = string.Empty;
        }
    }

    public void SetTime(long secs, string formatedText)
    {
        StopAllCoroutines();
        if (secs > 0)
        {
            CancelInvoke("TimeUpCall");
            m_timeInSeconds = secs;
            if (gameObject.activeInHierarchy)
                StartCoroutine(UpdateCountDownTime(formatedText));

            m_isActive = true;
        }
        else
        {
            timerTxt.text = string.Empty;
        }
    }

    /// <summary>
    /// This replaces any earlier callback, so only the last one registered is called.
    /// </summary>
    public void AddListner(Action callback)
    {
        m_timeUpCallback = callback;
    }

    IEnumerator UpdateCountDownTime()
    {
        while (m_timeInSeconds > 0)
        {
            timerTxt.text = Utility.FormatTime(m_timeInSeconds);
            yield return new WaitForSeconds(1);
            m_timeInSeconds--;
        }

        m_isActive = false;
        timerTxt.text = string.Empty;
        // This is invoked by method name, so renaming TimeUpCall stops the callback. A later
        // SetTime with time left cancels this pending Invoke along with the coroutines.
        Invoke("TimeUpCall", 0.2f);
    }

    /// <summary>
    /// formatedText is used as a string.Format pattern, and the formatted time is its argument 0.
    /// </summary>
    IEnumerator UpdateCountDownTime(string formatedText)
    {
        while (m_timeInSeconds > 0)
        {
            timerTxt.text = string.Format(formatedText, Utility.FormatTime(m_timeInSeconds));
            yield return new WaitForSeconds(1);
            m_timeInSeconds--;
        }

        m_isActive = false;
        timerTxt.text = string.Empty;
        Invoke("TimeUpCall", 0.1f);
    }

    void TimeUpCall()
    {
        if (m_timeUpCallback != null)
        {
            m_timeUpCallback();
        }
    }
}
