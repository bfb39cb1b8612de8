/*
 * Slides a UI element each frame with SmoothDamp toward a target that is either its starting local
 * position or that position plus offsetValue. MoveOut and MoveIn only switch the target, and
 * m_isOutPos keeps repeated calls from stacking offsets.
 */
using UnityEngine;
public class UIElementMovementTransition : MonoBehaviour {

    Vector3 m_myPos;
    Vector3 m_targetPos;
    RectTransform m_myRectTransform;

    [SerializeField]
    Vector3 offsetValue = new Vector3(100, 0, 0);
    [SerializeField]
    float smoothTime = 0.5f;    

    Vector3 m_velocity = Vector3.zero;
    float m_smoothTime = 0.5f;
    bool m_isOutPos = false;
    void Awake()
    {
        m_myRectTransform = GetComponent<RectTransform>();
    }
    
    void Start()
    {
        m_myPos = m_myRectTransform.localPosition;
        m_targetPos = m_myPos;
    }

    void Update()
    {
        m_myRectTransform.localPosition = Vector3.SmoothDamp(m_myRectTransform.localPosition, m_targetPos, ref m_velocity, smoothTime);
    }

    public void MoveOut()
    {
        if (!m_isOutPos)
        {
            // Adds the offset once: from a start of (20,0,0) with the default offset, the target
            // becomes (120,0,0).
            m_targetPos = m_targetPos + offsetValue;
            m_isOutPos = true;
        }

    }

    public void MoveIn()
    {
        if (m_isOutPos)
        {
            m_targetPos = m_myPos;
            m_isOutPos = false;
        }

    }
}
