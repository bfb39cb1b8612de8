using GameSparks.Core;

/// <summary>
/// The signed-in player's supply and ammo. Init runs after the profile has loaded (batch 6): the
/// maxima are the profile's stats, a unit grows back every "supply_refill_rate" /
/// "ammo_refill_rate" seconds, and the counts saved in the profile are read back.
/// </summary>
public class EnergyManager
{
	private static EnergyManager m_instance;

	private EnergyInfo m_supply;
	private EnergyInfo m_ammo;

	public static EnergyManager Instance {
		get {
			if (m_instance == null)
				m_instance = new EnergyManager();
			return m_instance;
		}
	}

	public void Init()
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_supply = new EnergyInfo(profileData, "Supply", () => MyProfile.Instance.StatsObj.MaxSupply,
			(int)GameConfigDataManager.Instance.ConfigDataList["supply_refill_rate"]);
		m_ammo = new EnergyInfo(profileData, "Ammo", () => MyProfile.Instance.StatsObj.MaxAmmo,
			(int)GameConfigDataManager.Instance.ConfigDataList["ammo_refill_rate"]);
	}

	public EnergyInfo SupplyObj {
		get {
			return m_supply;
		}
	}

	public EnergyInfo AmmoObj {
		get {
			return m_ammo;
		}
	}
}
