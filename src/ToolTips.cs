/*
 * Displays one message bubble at a given position, with a pointer arrow at one of four corners.
 * Show stores the alignment, a 10-unit vertical offset (down for top alignments, up for bottom
 * ones), the position and the text, then activates the object. OnEnable clears every arrow and
 * delays SizeAdjust by 0.05 seconds. SizeAdjust then sizes the bubble from the text's line count,
 * sets the pivot and arrow, places the bubble and makes the background and text opaque. Hide makes
 * both transparent and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTips : MonoBehaviour {
	public eToolTipsAlignment tooltipsAlignment;

	[SerializeField]
	private Text msgTxt;

	[SerializeField]
	private GameObject topLeftArrow;
	[SerializeField]
	private GameObject topRightArrow;
	[SerializeField]
	private GameObject bottomLeftArrow;
	[SerializeField]
	private GameObject bottomRightArrow;

	Image m_bgImg;
	RectTransform myRect;

	Vector2 m_topLeftPivot = new Vector2(0.17f, 1);
	Vector2 m_topRightPivot = new Vector2(0.83f, 1);
	Vector2 m_bottomLeftPivot = new Vector2(0.17f, 0);
	Vector2 m_bottomRightPivot = new Vector2(0.83f, 0);

	Color m_bgColor;
	Color m_msgColor;

	Vector3 m_posOffset = Vector3.zero;
	Vector3 m_pos = Vector3.zero;

	void Awake() {
		myRect = GetComponent<RectTransform>();	
		m_bgImg = GetComponent<Image>();
		m_bgColor = m_bgImg.color;
		m_msgColor = msgTxt.color;
		Invoke("Hide",0);
	}

	void Start() {
	
	}
	

	void Update() {
	
	}

	void OnEnable() {
		topLeftArrow.SetActive(false);
		topRightArrow.SetActive(false);
		bottomLeftArrow.SetActive(false);
		bottomRightArrow.SetActive(false);
		Invoke("SizeAdjust", 0.05f);
	}

	void SizeAdjust() {
		// Height is a 44-unit base plus 45 per rendered line, so two lines give 44+90=134; the
		// width keeps its current value.
		myRect.sizeDelta = new Vector2(myRect.sizeDelta.x, 44+msgTxt.cachedTextGenerator.lineCount*45);

		switch(tooltipsAlignment) {
			case eToolTipsAlignment.TopLeft:
				myRect.pivot = m_topLeftPivot;
				topLeftArrow.SetActive(true);
				break;
			case eToolTipsAlignment.TopRight:
				myRect.pivot = m_topRightPivot;
				topRightArrow.SetActive(true);
				break;
			case eToolTipsAlignment.BottomLeft:
				myRect.pivot = m_bottomLeftPivot;
				bottomLeftArrow.SetActive(true);
				break;
			case eToolTipsAlignment.BottomRight:
				myRect.pivot = m_bottomRightPivot;
				bottomRightArrow.SetActive(true);
				break;
		}

		transform.position = m_pos + m_posOffset;
		m_bgColor.a = 1;
		m_bgImg.color = m_bgColor;
		m_msgColor.a = 1;
		msgTxt.color = m_msgColor;
	}

	public void Show(eToolTipsAlignment alignment, Vector3 pos, string msg) {
		// SetActive(true) on an already active object does not raise OnEnable again, so hiding
		// first is what resets the arrows and reschedules SizeAdjust for the new message.
		if(IsVisible) {
			Hide();
		}

		tooltipsAlignment = alignment;

		switch(alignment) {
			case eToolTipsAlignment.TopLeft:
			case eToolTipsAlignment.TopRight:
				m_posOffset = new Vector3(0,-10f,0);
				break;
			case eToolTipsAlignment.BottomLeft:
			case eToolTipsAlignment.BottomRight:
				m_posOffset = new Vector3(0,10f,0);
				break;
		}

		m_pos = pos;

		msgTxt.text = msg;
		gameObject.SetActive(true);
	}
	
	public void Hide() {
		m_bgColor.a = 0;
		m_bgImg.color = m_bgColor;
		m_msgColor.a = 0;
		msgTxt.color = m_msgColor;
		gameObject.SetActive(false);
	}

	public bool IsVisible {
		get { return gameObject.activeSelf; }
	}
}
