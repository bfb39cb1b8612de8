using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cash-flow figures behind the top bar's "+X in T": the income per hour, the upkeep (total,
/// actual and reserved for units being healed or upgraded), the cash flow added each collection
/// and the time to the next collection. Refreshed every second while it shows.
/// </summary>
public class CashFlowDetailPopup : BasePopup
{
	public Text totalIncomeTxt;
	public Text totalUpkeepTxt;
	public Text actualUpkeepTxt;
	public Text reservedUpkeepTxt;
	public Text cashFlowTxt;
	public Text collectionTimeTxt;

	void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(UpdateDetail());
	}

	IEnumerator UpdateDetail()
	{
		Stats stats = MyProfile.Instance.StatsObj;
		totalIncomeTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(stats.TotalIncomePerHour, 2));
		totalUpkeepTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(stats.TotolUpkeep, 2));
		actualUpkeepTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(stats.ActualUpkeep, 2));
		reservedUpkeepTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(stats.ReservedUpkeep, 2));
		cashFlowTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(stats.CashFlow, 2));
		collectionTimeTxt.text = Utility.FormatTime(MyProfile.Instance.TimeRemainingForCashFlowCollection);
		yield return new WaitForSeconds(1);
		StartCoroutine(UpdateDetail());
	}

	public void CloseDelegate()
	{
		base.CloseDelegate();
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
	}
}
