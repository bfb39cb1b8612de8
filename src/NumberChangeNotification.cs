/*
 * Shows a number in a Text and animates changes to it. SetNumber shows a value at once.
 * SetNewNumber tints the text by the sign of the change, scales it to 1.2 and runs a coroutine
 * that counts from the old target to the new one over about 0.2 s, then restores the color and
 * scale. OnDisable snaps to the target if an animation was cut off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NumberChangeNotification : MonoBehaviour {
    public Text txtComp;

    /// <summary>
    /// m_lastNumber is the value the animation counts from and m_newNumber is its target; the two
    /// are equal when no animation is pending.
    /// </summary>
    long m_lastNumber;
    long m_newNumber;

    long m_diff;
    Color m_originalColor;


    float m_progress;

    string m_stringFormat = "{0}";

    void Awake()
    {
        if (txtComp == null)
        {
            txtComp = GetComponent<Text>();
        }
        // The color is captured once here and restored when an animation ends or the object is
        // disabled.
        m_originalColor = txtComp.color;
    }

    void Start()
    {
        if(txtComp == null)
        {
            txtComp = GetComponent<Text>();
        }
    }

    /// <summary>
    /// Disabling stops the coroutine, so without this an interrupted animation would leave the tint,
    /// the enlarged scale and an intermediate number behind.
    /// </summary>
    void OnDisable()
    {
        if (txtComp != null)
        {
            txtComp.color = m_originalColor;
            txtComp.transform.localScale = Vector3.one;
            if (m_lastNumber != m_newNumber)
            {
                m_lastNumber = m_newNumber;
                txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber(m_lastNumber, 1));
            }
        }
    }

    public void SetNumber(long num)
    {
        m_newNumber = num;
        m_lastNumber = num;
        m_stringFormat = "{0}";
        txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber(m_lastNumber, 2));
        txtComp.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// stringFormat is used with string.Format, with the formatted number as argument 0. It stays
    /// in force for later animations until SetNumber is called again.
    /// </summary>
    public void SetNumber(long num, string stringFormat)
    {
        m_newNumber = num;
        m_lastNumber = num;
        m_stringFormat = stringFormat;
        txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber(m_lastNumber, 2));
        txtComp.transform.localScale = Vector3.one;
    }

    public void SetNewNumber(long newNum)
    {
        // Starts from the previous target, not the value on screen, so an interrupted animation
        // restarts from that target. The same target again leaves a running animation to finish.
        if (m_newNumber != newNum)
        {
            m_lastNumber = m_newNumber;
            StopAllCoroutines();
            m_newNumber = newNum;
            m_diff = m_newNumber - m_lastNumber;
            if (gameObject.activeInHierarchy)
            {
                // m_diff cannot be zero here, because equal targets are skipped above, so the
                // negative color always means a decrease.
                if (m_diff > 0)
                {
                    txtComp.color = Utility.POSITIVE_COLOR;
                }
                else
                {
                    txtComp.color = Utility.NEGATIVE_COLOR;
                }

                m_progress = 0;
                txtComp.transform.localScale = Vector3.one * 1.2f;
                StartCoroutine(UpdateCounting());
            }
            else
            {
                // While the object is inactive no animation runs, and the text jumps straight to
                // the new value.
                m_lastNumber = m_newNumber;
                txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber(m_lastNumber, 2));
            }
        }
    }

    IEnumerator UpdateCounting()
    {
        yield return new WaitForEndOfFrame();
        // Example: going from 100 to 150, a progress of 0.4 shows 120.
        long delta = System.Convert.ToInt64(m_diff * m_progress);
        txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber((m_lastNumber + delta), 1));
        // Progress grows by five per second. At 60 frames per second it gains about 0.083 a frame,
        // so it finishes in about 12 frames, or 0.2 s.
        m_progress += Time.deltaTime * 5;
        if (m_progress >= 1)
        {
            m_lastNumber = m_newNumber;
            txtComp.text = string.Format(m_stringFormat, Utility.FormatNumber(m_lastNumber, 1));
            txtComp.color = m_originalColor;
            txtComp.transform.localScale = Vector3.one;
        }
        else if(gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateCounting());
        }
    }
}
