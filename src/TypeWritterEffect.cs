/*
 * Reveals a string one character at a time over timeToFinish seconds. OnEnable looks the string up
 * by the Text object's name and resets only while the reveal is unfinished, so a completed effect
 * keeps its full text when re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeWritterEffect : MonoBehaviour {

	[SerializeField]
	private Text textObj;
	
	[SerializeField]
	private float timeToFinish = 2.0f;
	
	private string m_txt;
	private float m_perSecondCount;
	private float m_elapsedTime;

	public bool startEffect = true;
	
	
	
	
	// Use this for initialization
	void Awake () 
	{
		if(textObj == null)
		{
			textObj = GetComponent<Text>();
		}
		m_elapsedTime = 0;
	}
	
	void Start () {
	
	}
	void Update () 
	{
		if(!startEffect) {
			return;
		}

		if(m_elapsedTime < timeToFinish)
		{
			m_elapsedTime = m_elapsedTime + Time.deltaTime;
			// With 20 characters over 2 seconds the rate is 10 per second, so after 0.53 s the
			// count rounds to 5.
			int charCnt = System.Convert.ToInt32(m_perSecondCount * m_elapsedTime);
			if(charCnt > m_txt.Length) charCnt = m_txt.Length;
			textObj.text = m_txt.Substring(0, charCnt) ;
		}
	}
	
	void OnEnable()
	{
		if(m_elapsedTime < timeToFinish) {
			m_txt = LangaugesTextManager.Instance.GetTextById(textObj.name);
			m_perSecondCount = m_txt.Length / timeToFinish ;
			m_elapsedTime = 0;
			textObj.text = string.Empty;
		}
	}
}
