using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Scrolls a vertical ScrollRect so that this element sits near the middle of the viewport.
/// </summary>
public class MakeMeVisibleInScroll : MonoBehaviour
{
    public ScrollRect scrollRect;
    Transform m_scrollT;
    RectTransform m_content;
    RectTransform m_myRect;
    // The element whose scroll is running: a later snap stops it, so two never pull the content at once.
    static MakeMeVisibleInScroll m_snapping;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // Needs a ScrollRect either assigned or found among the parents.
        if (scrollRect == null)
        {
            scrollRect = GetComponentInParent<ScrollRect>();
        }
        m_scrollT = scrollRect.transform;
        m_content = scrollRect.content;
        m_myRect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator ScrollToNewPos(Vector2 newPos)
    {
        // Each frame moves a share of the remaining distance (5 × deltaTime), so the motion eases
        // out. Within 20 units it jumps to the target.
        m_content.anchoredPosition = Vector2.Lerp(m_content.anchoredPosition, newPos, Time.deltaTime * 5);
        yield return new WaitForEndOfFrame();
        if (Vector2.Distance(m_content.anchoredPosition, newPos) > 20)
        {
            StartCoroutine(ScrollToNewPos(newPos));
        }
        else
        {
            m_content.anchoredPosition = newPos;
        }
    }

    public void SnapMe()
    {
        // An element made this frame may be snapped before its Start has run.
        if (m_content == null)
        {
            Start();
        }
        // Layout is forced first so that positions of newly added content are current.
        Canvas.ForceUpdateCanvases();
        Vector2 pos = scrollRect.transform.InverseTransformPoint(m_content.transform.position) - scrollRect.transform.InverseTransformPoint(m_myRect.transform.position);
        pos.x = 0;
        // Subtracts half the viewport height to centre the element, then clamps to the scrollable
        // range. Example: content 1000 and viewport 400 allow 0 to 600.
        pos.y = pos.y - (scrollRect.viewport.rect.height / 2);
        if (pos.y > (m_content.rect.height - scrollRect.viewport.rect.height))
        {
            pos.y = m_content.rect.height - scrollRect.viewport.rect.height;
        }
        if (pos.y < 0)
        {
            pos.y = 0;
        }
        if (m_snapping != null)
        {
            m_snapping.StopAllCoroutines();
        }
        m_snapping = this;
        StartCoroutine(ScrollToNewPos(pos));
    }
}
