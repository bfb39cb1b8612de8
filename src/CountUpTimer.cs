/*
 * Shows a seconds count-up in a Text. SetTime stops any running count and stores the start. If the
 * object is active in the hierarchy, it starts a coroutine that writes the time, waits a second,
 * increments and then starts a fresh copy of itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CountUpTimer : MonoBehaviour
{
    public Text timerTxt;
    long m_timeInSeconds;

    void Awake()
    {
        if (timerTxt == null)
        {
            timerTxt = GetComponent<Text>();
        }
    }

    public void SetTime(int secs)
    {
        StopAllCoroutines();
        m_timeInSeconds = secs;
        if (gameObject.activeInHierarchy)
            StartCoroutine(UpdateCountUpTime());
    }

    public void SetTime(long secs)
    {
        StopAllCoroutines();
        m_timeInSeconds = secs;
        if (gameObject.activeInHierarchy)
            StartCoroutine(UpdateCountUpTime());
    }

    public void SetTime(long secs, string formatedText)
    {
        StopAllCoroutines();
        m_timeInSeconds = secs;
        if (gameObject.activeInHierarchy)
            StartCoroutine(UpdateCountUpTime(formatedText));
    }

    IEnumerator UpdateCountUpTime()
    {
        timerTxt.text = Utility.FormatTime(m_timeInSeconds);
        yield return new WaitForSeconds(1);
        m_timeInSeconds++;
        // Example: from 3599 the text shows 3599, the count becomes 3600 and no new coroutine
        // starts, so the display stays at 3599. A start at or above 3600 is shown once and then
        // stops.
        if (m_timeInSeconds < 3600)
        {
            StartCoroutine(UpdateCountUpTime());
        }
    }

    IEnumerator UpdateCountUpTime(string formatedText)
    {
        timerTxt.text = string.Format(formatedText, Utility.FormatTime(m_timeInSeconds));
        yield return new WaitForSeconds(1);
        m_timeInSeconds++;
        if (m_timeInSeconds < 3600)
        {
            StartCoroutine(UpdateCountUpTime(formatedText));
        }
    }
}
