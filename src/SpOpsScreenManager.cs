using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special operations: a list of one SpOpsPanel per operation, or the attack panel of the
/// operation whose attack is running.
/// </summary>
public class SpOpsScreenManager : BaseScreen
{
	public GameObject spOpsList;
	public Transform spOpsPanelPrefab;
	public SpOpsAttackPanel spOpsAttackPanel;
	public MoreUnitsPopup moreUnitsPopup;
	public SpOpsRewardPopup spOpsRewardPopup;

	private Dictionary<string, SpOpsPanel> m_spOpsPanelList = new Dictionary<string, SpOpsPanel>();

	void Awake()
	{
		base.Awake();
		AddSpOps();
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}

	void OnEnable()
	{
		base.OnEnable();
		UpdateList();
	}

	public void UpdateList()
	{
		SpOpsInfo currAttackInfo = null;
		foreach(SpOpsInfo spOpsInfo in SpOpsManager.Instance.SpOpsList)
		{
			if(spOpsInfo.IsAttackActive)
			{
				currAttackInfo = spOpsInfo;
			}
			m_spOpsPanelList[spOpsInfo.ID].UpdatePanel();
		}

		if(currAttackInfo == null)
		{
			spOpsAttackPanel.gameObject.SetActive(false);
			spOpsList.SetActive(true);
		}
		else
		{
			spOpsAttackPanel.gameObject.SetActive(true);
			spOpsList.SetActive(false);
			spOpsAttackPanel.FillDetails(currAttackInfo, m_spOpsPanelList[currAttackInfo.ID], this);
		}
	}

	private void AddSpOps()
	{
		foreach(SpOpsInfo spOpsInfo in SpOpsManager.Instance.SpOpsList)
		{
			Transform clone = Instantiate(spOpsPanelPrefab);
			clone.name = spOpsInfo.ID;
			clone.SetParent(spOpsList.transform, false);
			SpOpsPanel spOpsPanel = clone.GetComponent<SpOpsPanel>();
			spOpsPanel.FillDetails(spOpsInfo, this);
			m_spOpsPanelList.Add(spOpsInfo.ID, spOpsPanel);
		}
	}
}
