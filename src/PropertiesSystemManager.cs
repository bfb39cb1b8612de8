using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// A profile's base: the facilities (headquarters, barrack, hospital, intelligence centre, ...)
/// and the income properties of the "Properties" config, at the levels and quantities the profile
/// document gives (a facility missing there is at level 0, an income property owned 0 times).
/// </summary>
public class PropertiesSystemManager
{
	private const string HEADQUARTER_ID = "hq";
	private const string BARRACK_ID = "barrack";
	private const string HOSPITAL_ID = "hospital";
	private const string INTELLIGENCE_CENTER_ID = "intelligence_center";

	private eProfileObjectType m_objectType;

	private List<FacilityPropertyInfo> m_facilityPropertyInfoList = new List<FacilityPropertyInfo>();
	private List<IncomePropertyInfo> m_incomePropertyInfoList = new List<IncomePropertyInfo>();

	private FacilityPropertyInfo m_headquarter;
	private FacilityPropertyInfo m_barrack;
	private HospitalPropertyInfo m_hospital;
	private IntelligenceCenterPropertyInfo m_intelligenceCenter;

	public PropertiesSystemManager(eProfileObjectType objType)
	{
		m_objectType = objType;
	}

	public void LoadData(GSData data, Dictionary<string, int> facilityLevelList, Dictionary<string, int> incomeOwnedQtyList)
	{
		foreach (GSData facilityData in data.GetGSDataList("facility_properties"))
		{
			string id = facilityData.GetString("property_id");
			int level = facilityLevelList.ContainsKey(id) ? facilityLevelList[id] : 0;
			FacilityPropertyInfo facility;
			if (id == HOSPITAL_ID)
			{
				m_hospital = new HospitalPropertyInfo(m_objectType, facilityData, level);
				facility = m_hospital;
			}
			else if (id == INTELLIGENCE_CENTER_ID)
			{
				m_intelligenceCenter = new IntelligenceCenterPropertyInfo(m_objectType, facilityData, level);
				facility = m_intelligenceCenter;
			}
			else
			{
				facility = new FacilityPropertyInfo(m_objectType, facilityData, level);
			}
			if (id == HEADQUARTER_ID)
				m_headquarter = facility;
			if (id == BARRACK_ID)
				m_barrack = facility;
			facility.IndexOfList = m_facilityPropertyInfoList.Count;
			m_facilityPropertyInfoList.Add(facility);
		}

		foreach (GSData incomeData in data.GetGSDataList("income_properties"))
		{
			string id = incomeData.GetString("property_id");
			int ownedQty = incomeOwnedQtyList.ContainsKey(id) ? incomeOwnedQtyList[id] : 0;
			m_incomePropertyInfoList.Add(new IncomePropertyInfo(incomeData, ownedQty));
		}
	}

	public List<FacilityPropertyInfo> FacilityPropertyInfoList
	{
		get { return m_facilityPropertyInfoList; }
	}

	public List<IncomePropertyInfo> IncomePropertyInfoList
	{
		get { return m_incomePropertyInfoList; }
	}

	public FacilityPropertyInfo Headquarter
	{
		get { return m_headquarter; }
	}

	public FacilityPropertyInfo Barrack
	{
		get { return m_barrack; }
	}

	public HospitalPropertyInfo HospitalObj
	{
		get { return m_hospital; }
	}

	public IntelligenceCenterPropertyInfo IntelligenceCenter
	{
		get { return m_intelligenceCenter; }
	}

	/// <summary>
	/// The facility whose build or upgrade is running, or null.
	/// </summary>
	public FacilityPropertyInfo AnyFacilityUpgrading
	{
		get { return m_facilityPropertyInfoList.Find(x => x.TimeRemainingToCompleteUpgrade > 0); }
	}

	/// <summary>
	/// Completes at most one build or upgrade whose time is up and returns that facility, or null.
	/// </summary>
	public FacilityPropertyInfo CheckConstructAndUpgradeCompleted()
	{
		FacilityPropertyInfo facility = m_facilityPropertyInfoList.Find(x => x.IsUpgradeInProgress && x.TimeRemainingToCompleteUpgrade <= 0);
		if (facility != null)
		{
			facility.Upgrade();
		}
		return facility;
	}

	/// <summary>
	/// The income properties owned.
	/// </summary>
	public long GetTotalProperties()
	{
		long sum = 0;
		foreach (IncomePropertyInfo property in m_incomePropertyInfoList)
		{
			sum += property.OwnedQty;
		}
		return sum;
	}

	/// <summary>
	/// Puts the own profile's count of income properties and its income per hour into its stats.
	/// </summary>
	public void UpdateIncomePropertyCountAndIncome()
	{
		long income = 0;
		foreach (IncomePropertyInfo property in m_incomePropertyInfoList)
		{
			income += property.OwnedQty * property.IncomePerHour;
		}
		MyProfile.Instance.StatsObj.PropertiesOwned = GetTotalProperties();
		MyProfile.Instance.StatsObj.TotalIncomePerHour = income;
	}
}
