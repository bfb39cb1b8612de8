/*
 * Shows a tutorial battle popup whose continue button is hidden on Awake and revealed battleTime
 * seconds after each enable. Revealing it advances the tutorial step, and pressing it closes the
 * popup and advances again. Disabling cancels a pending reveal. Index-based methods play or stop
 * effects and clips, and ignore out-of-range indices.
 */
using UnityEngine;

public class FTUEBattlePopup : BasePopup 
{
	[SerializeField]
	private ParticleSystem[] vfxList;
	
	[SerializeField]
	private AudioClip[] sfxList;
	
	[SerializeField]
	private GameObject continueBtnObj;
	
	[SerializeField]
	private float battleTime = 5.0f;
	
	
	private void Awake()
	{
		base.Awake();
		continueBtnObj.SetActive(false);
	}
	
	void Start ()
	{
		base.Start ();
	}
	
	void Update ()
	{
		base.Update ();
	}
	
	private void OnEnable()
	{
		base.OnEnable();
		if(!continueBtnObj.activeSelf)
        {
			// Invoke finds EnableContinue by its string name, so renaming the method stops the
			// reveal. With battleTime 5, the button appears 5 seconds after enabling.
			Invoke("EnableContinue", battleTime);	
		}
	}
	
	private void OnDisable()
    {
		CancelInvoke("EnableContinue");
	}
	
	private void EnableContinue()
	{
		// This guards against the delayed call landing on an inactive popup, where advancing the
		// tutorial would be out of step.
		if(!this.gameObject.activeInHierarchy)
        {
            return;
        }
		
		continueBtnObj.SetActive(true);
		BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
	}
	
	public void ContinueDelegate()
	{
		CloseDelegate();
		BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
	}
	
	
	public void TriggerEffect(int index)
	{
		// For a list of 3 effects, index 3 or -1 returns without doing anything.
		if(index < 0 || index >= vfxList.Length) return;
		
		vfxList[index].Play(true);
	}
	
	public void StartEffect(int index)
	{
		if(index < 0 || index >= vfxList.Length) return;
		
		vfxList[index].Play(true);
	}
	
	public void StopEffect(int index)
	{
		if(index < 0 || index >= vfxList.Length) return;
		
		vfxList[index].Stop(true);
	}
	
	public void PlayAudioClip(int index)
	{
		if(index < 0 || index >= sfxList.Length) return;
		
		SoundController.Instance.PlayClip(sfxList[index], Vector3.zero);
	}
}
