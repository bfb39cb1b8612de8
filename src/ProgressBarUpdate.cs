/*
 * Moves a Slider to new values smoothly. SetDefaultSlider jumps straight to a value.
 * SetNewSliderPos starts a coroutine that moves the slider frame by frame from the previous target
 * to the new one over about updateTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ProgressBarUpdate : MonoBehaviour
{
    public Slider sliderComp;

    float m_lastNumber;
    float m_newNumber;

    float m_diff;

    float m_progress;
    public float updateTime = 0.2f;
    float m_multiplier;
#region MonoBehavior Callbacks
    void Awake()
    {
        if (sliderComp == null)
        {
            sliderComp = GetComponent<Slider>();
        }

        // Example: an updateTime of 0.2 gives 5, so progress reaches 1 in about 0.2 s. updateTime
        // is read only here, so later changes to it have no effect.
        m_multiplier = 1/updateTime;
    }
#endregion
    public void SetDefaultSlider(float num)
    {
        m_lastNumber = num;
        m_newNumber = num;
        sliderComp.value = num;
    }

    public void SetNewSliderPos(float newNum)
    {
        m_lastNumber = m_newNumber;
        StopAllCoroutines();
        if (m_lastNumber != newNum)
        {
            m_newNumber = newNum;
            m_diff = m_newNumber - m_lastNumber;
            // When the object is inactive, the target is still stored but the slider is not moved,
            // and the next call animates from this target.
            if (gameObject.activeInHierarchy)
            {
                m_progress = 0;
                StartCoroutine(UpdateProgress());
            }
        }
    }
    
    IEnumerator UpdateProgress()
    {
        yield return new WaitForEndOfFrame();
        float delta = m_diff * m_progress;
        sliderComp.value = m_lastNumber + delta;
        m_progress += Time.deltaTime * m_multiplier;
        if(m_progress >= 1)
        {
            m_lastNumber = m_newNumber;
            sliderComp.value = m_lastNumber;
        }
        else
        {
            StartCoroutine(UpdateProgress());
        }
    }
}
