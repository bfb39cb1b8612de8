/*
 * Simulates an auto-battle between a player side and an opponent side made of unit groups.
 * LoadBattleLogicData fills two static tables: speed values, and the target priority for each unit
 * type. These must be ready before units are added, because each UnitGroup receives the speed
 * table. An instance then takes each side's units through AddPlayerUnits and AddOpponentUnits,
 * which group them by type, total their health and set how much health each side may lose. Each
 * ProcessTurn call lets the fastest living group attack once its speed reaches 100, records the
 * hit side's remaining margin, and returns false once a side falls to its end threshold or no
 * target is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameSparks.Core;

/// <summary>
/// This class holds the core battle logic that 
/// no graphic bacis class should depend on.
/// </summary>
public class BattleLogic
{
    /// <summary>
    /// Holds one group per unit type, in the order AddPlayerUnits builds them; that order decides
    /// which group wins speed ties in ProcessTurn.
    /// </summary>
    private List<UnitGroup> m_playerUnitGroupList = new List<UnitGroup>();
    private List<UnitGroup> m_opponentUnitGroupList = new List<UnitGroup>();

    /// <summary>
    /// Shared by every instance and filled only by LoadBattleLogicData. The same dictionary is
    /// handed to each UnitGroup, so it must be loaded before any units are added.
    /// </summary>
    private static Dictionary<eUnitSpeed, int> m_unitSpeedValueList = new Dictionary<eUnitSpeed, int>();
    /// <summary>
    /// Maps an attacking type to the enemy types it targets, most preferred first. Every type that
    /// can take a turn needs an entry, or SelectAttackTarget throws on the lookup.
    /// </summary>
    private static Dictionary<eUnitType, List<eUnitType>> m_attackOrderPriorityList = new Dictionary<eUnitType, List<eUnitType>>();

    /// <summary>
    /// Fraction of a side's starting health at which the battle ends; for example, a config value
    /// of 30 gives 0.3.
    /// </summary>
    private float m_battleEndHealthPerc;
    private float m_playerTotalHealth;
    private float m_opponentTotalHealth;
    private float m_playerCurrentHealth;
    private float m_opponentCurrentHealth;

    /// <summary>
    /// Health a side can lose before reaching the end threshold: its total minus the total times
    /// the fraction. The current values track what remains of that margin, floored at 0.
    /// </summary>
    private float m_playerSurrenderMaxHealth;
    private float m_opponentSurrenderMaxHealth;
    private float m_playerSurrenderCurrentHealth;
    private float m_opponentSurrenderCurrentHealth;

    public BattleLogic()
    {
        m_playerTotalHealth = 0;
        m_opponentTotalHealth = 0;
        m_playerCurrentHealth = 0;
        m_opponentCurrentHealth = 0;

        // The config value is a percentage, so dividing by 100 turns it into the fraction used in
        // every threshold check. The key must exist in the config list.
        m_battleEndHealthPerc = GameConfigDataManager.Instance.ConfigDataList["pvp_battle_end_total_health_percentage"] / 100.0f;
    }

    public static void LoadBattleLogicData(GSData data)
    {
        // Clearing first lets the data be reloaded; without it, the Add calls below would throw on
        // keys already present.
        if(m_unitSpeedValueList.Count > 0)
        {
            m_unitSpeedValueList.Clear();
        }

        List<GSData> speedConfigList = data.GetGSDataList("speed_config");
        foreach(GSData gsData in speedConfigList)
        {
            // Enum.Parse throws on a name that matches no enum member, and Add throws if the data
            // lists the same speed twice.
            eUnitSpeed unitSpeedType = (eUnitSpeed)System.Enum.Parse(typeof(eUnitSpeed), gsData.GetString("unit_speed"));
            int speedValue = gsData.GetInt("speed_value").Value;

            m_unitSpeedValueList.Add(unitSpeedType, speedValue);
        }

        if(m_attackOrderPriorityList.Count > 0)
        {
            m_attackOrderPriorityList.Clear();
        }

        List<GSData> attackPriorityList = data.GetGSDataList("attack_order_priority");
        foreach(GSData gsData in attackPriorityList)
        {
            eUnitType unitType = (eUnitType)System.Enum.Parse(typeof(eUnitType), gsData.GetString("unit_type"));
            // Each attack_order string is parsed in sequence, so the list keeps the data's
            // preference order, which SelectAttackTarget walks front to back.
            List<string> unitPriorityList = gsData.GetStringList("attack_order");
            List<eUnitType> attackUnitTypeList = new List<eUnitType>();
            for(int ctr = 0; ctr < unitPriorityList.Count; ctr++)
            {
                attackUnitTypeList.Add((eUnitType)System.Enum.Parse(typeof(eUnitType), unitPriorityList[ctr]));
            }

            m_attackOrderPriorityList.Add(unitType, attackUnitTypeList);
        }
    }

    public void AddPlayerUnits(List<UnitInfo> allPlayerUnits)
    {
        //Add Armored Vehicle type unit group
        List<UnitInfo> armoredVehicleType = allPlayerUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.ArmoredVehicle);
        // Only units with a selected quantity above zero count. A type with none produces no
        // group, so the list may hold fewer than four groups.
        if(armoredVehicleType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.PlayerProfile, eUnitType.ArmoredVehicle, armoredVehicleType, m_unitSpeedValueList);
            m_playerUnitGroupList.Add(unitGroup);

            m_playerTotalHealth += unitGroup.TotalHealth;
        }

        //Add Artillery type unit group
        List<UnitInfo> artillaryType = allPlayerUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Artillary);
        // Artillery joins the group list, but its health is not added to the player total. This
        // matches GetCurrentTotalHealth, which also skips player artillery, so artillery losses
        // never move the player toward the end threshold.
        if(artillaryType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.PlayerProfile, eUnitType.Artillary, artillaryType, m_unitSpeedValueList);
            m_playerUnitGroupList.Add(unitGroup);
        }

        //Add Infantry type unit group
        List<UnitInfo> infantryType = allPlayerUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Infantry);
        if(infantryType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.PlayerProfile, eUnitType.Infantry, infantryType, m_unitSpeedValueList);
            m_playerUnitGroupList.Add(unitGroup);

            m_playerTotalHealth += unitGroup.TotalHealth;
        }

        //Add Tactical type unit group
        List<UnitInfo> tacticalType = allPlayerUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Tactical);
        if(tacticalType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.PlayerProfile, eUnitType.Tactical, tacticalType, m_unitSpeedValueList);
            m_playerUnitGroupList.Add(unitGroup);

            m_playerTotalHealth += unitGroup.TotalHealth;
        }

        //Calculate the health required for the player to surrender
        m_playerCurrentHealth = m_playerTotalHealth;
        // Example: a total of 1000 with fraction 0.3 gives 1000 - 300 = 700, the health the player
        // can lose before the battle ends. The remaining margin starts at that full amount.
        m_playerSurrenderMaxHealth = m_playerTotalHealth - (m_playerTotalHealth * m_battleEndHealthPerc);
        m_playerSurrenderCurrentHealth = m_playerSurrenderMaxHealth;
        Debug.Log("Player Total Health " + m_playerTotalHealth);
        Debug.Log("Player Health for Battle " + m_playerSurrenderCurrentHealth);
    }

    /// <summary>
    /// Mirrors AddPlayerUnits for the opponent, with a Defense group in place of Artillery; every
    /// group built here counts toward the opponent total.
    /// </summary>
    public void AddOpponentUnits(List<UnitInfo> allOpponentUnits)
    {
        //Add Armored Vehicle type unit group
        List<UnitInfo> armoredVehicleType = allOpponentUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.ArmoredVehicle);
        if(armoredVehicleType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.OpponentProfile, eUnitType.ArmoredVehicle, armoredVehicleType, m_unitSpeedValueList);
            m_opponentUnitGroupList.Add(unitGroup);

            m_opponentTotalHealth += unitGroup.TotalHealth;
        }

        //Add Defense type unit group
        List<UnitInfo> defenseType = allOpponentUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Defense);
        if(defenseType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.OpponentProfile, eUnitType.Defense, defenseType, m_unitSpeedValueList);
            m_opponentUnitGroupList.Add(unitGroup);

            m_opponentTotalHealth += unitGroup.TotalHealth;
        }

        //Add Infantry type unit group
        List<UnitInfo> infantryType = allOpponentUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Infantry);
        if(infantryType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.OpponentProfile, eUnitType.Infantry, infantryType, m_unitSpeedValueList);
            m_opponentUnitGroupList.Add(unitGroup);

            m_opponentTotalHealth += unitGroup.TotalHealth;
        }

        //Add Tactical type unit group
        List<UnitInfo> tacticalType = allOpponentUnits.FindAll(x => x.SelectedQty > 0 && x.UnitType == eUnitType.Tactical);
        if(tacticalType.Count > 0)
        {
            UnitGroup unitGroup = new UnitGroup(eProfileObjectType.OpponentProfile, eUnitType.Tactical, tacticalType, m_unitSpeedValueList);
            m_opponentUnitGroupList.Add(unitGroup);

            m_opponentTotalHealth += unitGroup.TotalHealth;
        }

        //Calculate the health required for the opponent to surrender
        m_opponentCurrentHealth = m_opponentTotalHealth;
        m_opponentSurrenderMaxHealth = m_opponentTotalHealth - (m_opponentTotalHealth * m_battleEndHealthPerc);
        m_opponentSurrenderCurrentHealth = m_opponentSurrenderMaxHealth;
        Debug.Log("Opponent Total Health " + m_opponentTotalHealth);
        Debug.Log("Opponent Health for Battle " + m_opponentSurrenderCurrentHealth);
    }

    /// <summary>
    /// Process Turn for all the player and opponent 
    /// unit group based on the speed
    /// </summary>
    /// <returns>true if the health of player or opponent is above the Battle health set</returns>
    ///         Also return false if the attack target is null or Either Player or Opponent have 0 units to fight
    public bool ProcessTurn()
    {
        bool isCombatPossible = true;
        // Only groups with health left can act or gain speed. At least one group must remain, or
        // First throws on the empty sequence.
        List<UnitGroup> allUnitGroupList = new List<UnitGroup>(m_playerUnitGroupList.FindAll(x => x.CurrentHealth > 0));
        allUnitGroupList.AddRange(m_opponentUnitGroupList.FindAll(x => x.CurrentHealth > 0));
        // OrderByDescending is a stable sort, so on equal speed the group earlier in the list
        // acts, and player groups come before opponent groups.
        UnitGroup turnedUnitGroup = allUnitGroupList.OrderByDescending(x => x.CurrentSpeed).First();

        // A group acts only once its speed reaches 100. Otherwise the turn just advances every
        // living group's speed and returns true.
        if(turnedUnitGroup.CurrentSpeed >= 100)
        {
            // Speed is reset before the attack. The loop below still raises this group's speed,
            // since the list was built before the reset.
            turnedUnitGroup.ResetCurrentSpeed();
            Debug.Log(turnedUnitGroup.ObjectType.ToString() + "'s " + turnedUnitGroup.UnitGroupType.ToString()+ " will take turn.");
            UnitGroup attackTarget = SelectAttackTarget(turnedUnitGroup);

            // No living enemy group matches the attacker's priority list, so the battle cannot go
            // on.
            if(attackTarget == null)
            {
                return false;
            }

            Debug.Log(turnedUnitGroup.ObjectType.ToString() + "'s "+turnedUnitGroup.UnitGroupType.ToString() + " attack on " + attackTarget.ObjectType.ToString() + "'s " + attackTarget.UnitGroupType.ToString());
            attackTarget.ReduceHealth(turnedUnitGroup.TotalDamage);

            // Recomputes the hit side's health from its groups, which also refreshes that side's
            // cached current health.
            float totalHealth = GetCurrentTotalHealth(attackTarget.ObjectType);
            if(attackTarget.ObjectType == eProfileObjectType.PlayerProfile)
            {
                // The battle ends once the side's summed health is at or below its end threshold,
                // for example 300 for a total of 1000 with fraction 0.3.
                if(totalHealth <= (m_playerTotalHealth * m_battleEndHealthPerc))
                {
                    isCombatPossible = false;
                }

                // The remaining margin is current health minus the threshold: with total 1000,
                // margin 700 and health 850, it is 850 - 300 = 550. Health under the threshold
                // would give a negative value, hence the floor at 0.
                m_playerSurrenderCurrentHealth = totalHealth - (m_playerTotalHealth - m_playerSurrenderMaxHealth);
                if(m_playerSurrenderCurrentHealth < 0)
                {
                    m_playerSurrenderCurrentHealth = 0;
                }

                // Adds one entry per hit on this side, giving the sequence of margins in attack
                // order.
                m_playerRemainingHealthSteps.Add(m_playerSurrenderCurrentHealth);
                Debug.Log("Player Health Remaining " + m_playerSurrenderCurrentHealth);
            }

            if(attackTarget.ObjectType == eProfileObjectType.OpponentProfile)
            {
                if(totalHealth <= (m_opponentTotalHealth * m_battleEndHealthPerc))
                {
                    isCombatPossible = false;
                }

                m_opponentSurrenderCurrentHealth = totalHealth - (m_opponentTotalHealth - m_opponentSurrenderMaxHealth);
                if(m_opponentSurrenderCurrentHealth < 0)
                {
                    m_opponentSurrenderCurrentHealth = 0;
                }

                m_opponentRemainingHealthSteps.Add(m_opponentSurrenderCurrentHealth);
                Debug.Log("Opponent Health Remaining " + m_opponentSurrenderCurrentHealth);
            }

            // After firing, an artillery group has DestroyHealth called on it. For the player this
            // leaves the side total unchanged, since that total leaves artillery out.
            if(turnedUnitGroup.UnitGroupType == eUnitType.Artillary)
            {
                turnedUnitGroup.DestroyHealth();
            }
        }

        //Update the current speed of all
        for(int ctr = 0; ctr < allUnitGroupList.Count; ctr++)
        {
            // Every group that was alive at the start of the turn gains speed, including the
            // attacker and any target this hit may have emptied.
            allUnitGroupList[ctr].IncreaseCurrentSpeed();
        }

        // True when no end condition was met this turn, including turns where no group was fast
        // enough to act.
        return isCombatPossible;
    }

    /// <summary>
    /// Select the attack target for attacking unit group
    /// </summary>
    /// <param name="unitGroup">The attacking unit group</param>
    /// <returns>UnitGroup of the target to attack</returns>
    private UnitGroup SelectAttackTarget(UnitGroup unitGroup)
    {
        // Walks the attacker's priority list and stops at the first listed type whose group on the
        // other side has health above zero, or gives null when none has. The attacker's type must
        // be a key in the priority table, or the lookup throws.
        UnitGroup attackTargetGroup = null;

        if(unitGroup.ObjectType == eProfileObjectType.PlayerProfile)
        {
            int ctr = 0;
            while(ctr < m_attackOrderPriorityList[unitGroup.UnitGroupType].Count)
            {
                // Find returns the first group of the wanted type; since each side builds at most
                // one group per type, that group is the only candidate.
                attackTargetGroup = m_opponentUnitGroupList.Find(x => x.UnitGroupType == m_attackOrderPriorityList[unitGroup.UnitGroupType][ctr]);
                if(attackTargetGroup != null && attackTargetGroup.CurrentHealth > 0)
                {
                    break;
                }

                // Cleared so that an empty group found at the last priority is not returned as the
                // result.
                attackTargetGroup = null;
                ctr++;
            }
        }

        // The opponent branch mirrors the player one, searching the player's groups instead.
        if(unitGroup.ObjectType == eProfileObjectType.OpponentProfile)
        {
            int ctr = 0;
            while(ctr < m_attackOrderPriorityList[unitGroup.UnitGroupType].Count)
            {
                attackTargetGroup = m_playerUnitGroupList.Find(x => x.UnitGroupType == m_attackOrderPriorityList[unitGroup.UnitGroupType][ctr]);
                if(attackTargetGroup != null && attackTargetGroup.CurrentHealth > 0)
                {
                    break;
                }
                attackTargetGroup = null;
                ctr++;
            }
        }

        return attackTargetGroup;
    }

    /// <summary>
    /// Gets the current total health of either player or opponent
    /// </summary>
    /// <param name="objType">ProfileObjectType enum</param>
    /// <returns>Current total health after attack</returns>
    private float GetCurrentTotalHealth(eProfileObjectType objType)
    {
        // Only the target side is summed, so the other side's cached current health keeps its last
        // value.
        float totalHealth = 0;
        if(objType == eProfileObjectType.PlayerProfile)
        {
            for(int ctr = 0; ctr < m_playerUnitGroupList.Count; ctr++)
            {
                // Player artillery is left out of the sum, matching its exclusion from the player
                // total; all opponent groups are counted.
                if(m_playerUnitGroupList[ctr].UnitGroupType != eUnitType.Artillary)
                {
                    totalHealth += m_playerUnitGroupList[ctr].CurrentHealth;
                }
            }

            m_playerCurrentHealth = totalHealth;
        }

        if(objType == eProfileObjectType.OpponentProfile)
        {
            for(int ctr = 0; ctr < m_opponentUnitGroupList.Count; ctr++)
            {
                totalHealth += m_opponentUnitGroupList[ctr].CurrentHealth;
            }

            m_opponentCurrentHealth = totalHealth;
        }

        return totalHealth;
    }

    /// <summary>
    /// Each list grows by one margin per hit on that side, and nothing in this class clears it.
    /// </summary>
    private List<float> m_playerRemainingHealthSteps = new List<float>();
    private List<float> m_opponentRemainingHealthSteps = new List<float>();

    public float PlayerTotalHealth { get { return m_playerTotalHealth; } }
    public float OpponentTotalHealth { get { return m_opponentTotalHealth; } }
    public float PlayerSurrenderMaxHealth { get { return m_playerSurrenderMaxHealth; } }
    public float OpponentSurrenderMaxHealth { get { return m_opponentSurrenderMaxHealth; } }
    public float PlayerCurrentHealth { get { return m_playerCurrentHealth; } }
    public float OpponentCurrentHealth { get { return m_opponentCurrentHealth; } }
    public float PlayerSurrenderCurrentHealth { get { return m_playerSurrenderCurrentHealth; } }
    public float OpponentSurrenderCurrentHealth { get { return m_opponentSurrenderCurrentHealth; } }
    /// <summary>
    /// Returns the live list, so callers see later additions and can change its contents.
    /// </summary>
    public List<float> PlayerRemainingHealthSteps { get { return m_playerRemainingHealthSteps; } }
    public List<float> OpponentRemainingHealthSteps { get { return m_opponentRemainingHealthSteps; } }
}
