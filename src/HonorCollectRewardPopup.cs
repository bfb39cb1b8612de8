using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Closes itself 0.5 seconds after each time it is shown.
/// </summary>
public class HonorCollectRewardPopup : BasePopup
{
	//	public member(s)
	public Text cashRewardTxt;
	public Text goldRewardTxt;
	public Text xpRewardTxt;
	public Text skillsRewardTxt;
	
	
	//	function(s)
	
	//method to initialize object
	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update();
	}
	
	//method which is called when script is enabled
	//method to handle on enabled event
	void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(HidePopup());
	}

	/// <summary>
	/// Stops the pending close if the popup is hidden earlier, so it never closes twice.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	//	coroutine(s)
	
	IEnumerator HidePopup()
	{
		yield return new WaitForSeconds(0.5f);
		
		CloseDelegate();
	}
}
