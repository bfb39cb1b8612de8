/*
 * Drives one unit row on the selection screen, where a slider picks how many of the owned units go
 * along. The row adds its share to running totals kept on the screen manager: a population count
 * for the unit's branch (army, navy, airforce or missiles), plus power and, except for missiles,
 * loot capacity. Each branch count is capped by that branch's command capacity from the captains
 * manager. FillDetails stores the unit and manager and calls AddInSelectionList, which takes as
 * many units as fit and only then attaches the slider listener. After that, every slider move,
 * including the plus and minus buttons, goes through SelectionValueChangeDelegate, which applies
 * just the change from m_prevSelectionVal.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitSelectionPanel : BasePanel
{
	public Image unitImg;
	public Text nameTxt;
	public Text unitLevelTxt;
	public Text quantityTxt;
	/// <summary>
	/// Its maxValue is the owned quantity, and its value is how many of this unit are currently
	/// counted in the manager's totals.
	/// </summary>
	public Slider selectionSlider;
	public Text unitCountVal;

	private UnitInfo m_unitInfo;
	private UnitSelectionScreenManager m_unitSelectionScrMgr;
	/// <summary>
	/// The slider value already counted into the totals. Each change is applied as the difference
	/// from it, and it is reset to the slider value after every change.
	/// </summary>
	private float m_prevSelectionVal = 0;
	
	private void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	void Start ()
	{
		base.Start();

		// Keeps m_prevSelectionVal matched to the slider, so the first change is measured from the
		// right base.
		m_prevSelectionVal = selectionSlider.value;
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update();
	}

	/// <summary>
	/// Refreshes the level and owned text, then rebuilds this row's selection against the current
	/// owned quantity.
	/// </summary>
	public override void UpdatePanel()
	{
		unitLevelTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_unitInfo.CurrentLevel);
		quantityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_unit_owned_txt"), m_unitInfo.OwnedQty);
		// Resetting the value while the listener added in AddInSelectionList is still attached
		// takes this unit's share back out of the manager's totals. The listeners then come off,
		// so the range change does not reach them, and AddInSelectionList adds the share again
		// and one listener back at the end.
		selectionSlider.value = 0;
		selectionSlider.onValueChanged.RemoveAllListeners();
		// The range is set while nothing listens, so AddInSelectionList starts from zero within
		// the new range.
		selectionSlider.maxValue = m_unitInfo.OwnedQty;

		AddInSelectionList();
	}

	/// <summary>
	/// Must run before UpdatePanel, the slider handler and the buttons, because all of them read
	/// m_unitInfo and m_unitSelectionScrMgr. maxValue is set before AddInSelectionList so that
	/// method can move the slider up to the full owned quantity.
	/// </summary>
	public void FillDetails(UnitInfo unitInfo, UnitSelectionScreenManager scrMgr)
	{
		m_unitInfo = unitInfo;
		m_unitSelectionScrMgr = scrMgr;

		nameTxt.text = m_unitInfo.Name;
		unitLevelTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_unitInfo.CurrentLevel);
		quantityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_unit_owned_txt"), m_unitInfo.OwnedQty);
		selectionSlider.maxValue = m_unitInfo.OwnedQty;

		// A missing texture leaves the current sprite in place; otherwise the whole texture
		// becomes the sprite, pivoted at its center.
		Texture2D textureObj = Resources.Load("images/units/listing/" + m_unitInfo.ImageName) as Texture2D;
		if (textureObj != null)
		{
			unitImg.sprite = Sprite.Create (textureObj, new Rect(0f, 0f, textureObj.width, textureObj.height), new Vector2 (0.5f, 0.5f));
		}

		AddInSelectionList();
	}

	/// <summary>
	/// Seeds the selection. If all owned units fit in the branch's remaining command capacity it
	/// takes them all; otherwise it takes as many whole units as fit. The count times UnitSize is
	/// added to the branch count and the count times CurrentPower to power. For non-missile
	/// branches the count times LootCapacity is added to loot. The manager's labels are then
	/// redrawn. The slider is set here before the listener is attached at the end, so no runtime
	/// listener may be attached when this runs, or the totals would be counted twice.
	/// </summary>
	private void AddInSelectionList()
	{
		int commandCapacity = 0;
		switch(m_unitInfo.UnitCommandType)
		{
			case eUnitCommandType.Army:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army);
				// The fit test uses the whole owned quantity: for example, 10 owned of size 2 need
				// 20 free population.
				if (m_unitSelectionScrMgr.SelectedArmyUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize) <= commandCapacity)
				{
					m_unitSelectionScrMgr.SelectedArmyUnitsCount = m_unitSelectionScrMgr.SelectedArmyUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize);
					selectionSlider.value = m_unitInfo.OwnedQty;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (m_unitInfo.OwnedQty * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (m_unitInfo.OwnedQty * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				else
				{
					// Example: capacity 50, 30 already selected, 8 owned of size 3. Since 30 + 24
					// = 54 is over 50, spaceLeft is 20, integer division gives 6 units, the branch
					// count becomes 48 and the slider shows 6.
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedArmyUnitsCount;
					int unitCount = spaceLeft / m_unitInfo.UnitSize;

					m_unitSelectionScrMgr.SelectedArmyUnitsCount = m_unitSelectionScrMgr.SelectedArmyUnitsCount + (unitCount * m_unitInfo.UnitSize);
					selectionSlider.value = unitCount;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (unitCount * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (unitCount * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				// The population label shows the branch's selected size over its capacity. The
				// power and loot labels show totals summed over every row that adds to the
				// manager.
				m_unitSelectionScrMgr.armyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedArmyUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Navy:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy);
				// Navy and airforce repeat the army logic with their own count, capacity and
				// label.
				if (m_unitSelectionScrMgr.SelectedNavyUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize) <= commandCapacity)
				{
					m_unitSelectionScrMgr.SelectedNavyUnitsCount = m_unitSelectionScrMgr.SelectedNavyUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize);
					selectionSlider.value = m_unitInfo.OwnedQty;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (m_unitInfo.OwnedQty * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (m_unitInfo.OwnedQty * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				else
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedNavyUnitsCount;
					int unitCount = spaceLeft / m_unitInfo.UnitSize;

					m_unitSelectionScrMgr.SelectedNavyUnitsCount = m_unitSelectionScrMgr.SelectedNavyUnitsCount + (unitCount * m_unitInfo.UnitSize);
					selectionSlider.value = unitCount;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (unitCount * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (unitCount * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				m_unitSelectionScrMgr.navyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedNavyUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Airforce:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Airforce);
				if (m_unitSelectionScrMgr.SelectedAirforceUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize) <= commandCapacity)
				{
					m_unitSelectionScrMgr.SelectedAirforceUnitsCount = m_unitSelectionScrMgr.SelectedAirforceUnitsCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize);
					selectionSlider.value = m_unitInfo.OwnedQty;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (m_unitInfo.OwnedQty * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (m_unitInfo.OwnedQty * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				else
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedAirforceUnitsCount;
					int unitCount = spaceLeft / m_unitInfo.UnitSize;

					m_unitSelectionScrMgr.SelectedAirforceUnitsCount = m_unitSelectionScrMgr.SelectedAirforceUnitsCount + (unitCount * m_unitInfo.UnitSize);
					selectionSlider.value = unitCount;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (unitCount * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (unitCount * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				m_unitSelectionScrMgr.airforceCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedAirforceUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Missiles:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Missiles);
				// Missiles use the same capacity rule but add nothing to loot capacity and leave
				// the loot label unchanged.
				if (m_unitSelectionScrMgr.SelectedMissilesCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize) <= commandCapacity)
				{
					m_unitSelectionScrMgr.SelectedMissilesCount = m_unitSelectionScrMgr.SelectedMissilesCount + (m_unitInfo.OwnedQty * m_unitInfo.UnitSize);
					selectionSlider.value = m_unitInfo.OwnedQty;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (m_unitInfo.OwnedQty * m_unitInfo.CurrentPower);
				}
				else
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedMissilesCount;
					int unitCount = spaceLeft / m_unitInfo.UnitSize;

					m_unitSelectionScrMgr.SelectedMissilesCount = m_unitSelectionScrMgr.SelectedMissilesCount + (unitCount * m_unitInfo.UnitSize);
					selectionSlider.value = unitCount;
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (unitCount * m_unitInfo.CurrentPower);
				}
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.missilesCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedMissilesCount, 2), Utility.FormatNumber(commandCapacity, 2));
				break;
			}
		}

		// The final slider value becomes the base for later changes and is reported to the
		// manager's selected-unit grid.
		unitCountVal.text = string.Format ("{0}", selectionSlider.value);
		m_prevSelectionVal = selectionSlider.value;
		m_unitSelectionScrMgr.UpdateSelectedUnitGrid(m_unitInfo, (int)selectionSlider.value);
		// The listener ignores the value it is passed and reads the slider itself. Each call adds
		// one listener, which is why UpdatePanel clears the runtime listeners before calling this
		// again.
		selectionSlider.onValueChanged.AddListener((float value) => { SelectionValueChangeDelegate(); });
	}

	/// <summary>
	/// Applies only the difference between the slider and m_prevSelectionVal: moving from 5 to 8
	/// adds 3 units, and moving back to 5 removes them. A decrease gives a negative count, which
	/// subtracts from the totals whenever the result is within capacity.
	/// </summary>
	public void SelectionValueChangeDelegate()
	{
		int count = (int)(selectionSlider.value - m_prevSelectionVal);
		int commandCapacity = 0;
		switch(m_unitInfo.UnitCommandType)
		{
			case eUnitCommandType.Army:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army);
				// When the change does not fit, the slider is pulled back to the base plus the
				// number of whole units that do fit. Setting Slider.value raises onValueChanged
				// again, so that nested call adds the fitting units; this branch changes no totals
				// itself. Example: capacity 100, 90 selected, size 4, slider moved from 5 to 10.
				// Since 90 + 20 is over 100, spaceLeft 10 gives 2, the slider goes to 7 and the
				// nested call adds 8, making 98.
				if (m_unitSelectionScrMgr.SelectedArmyUnitsCount + (count * m_unitInfo.UnitSize) > commandCapacity)
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedArmyUnitsCount;
					count = spaceLeft / m_unitInfo.UnitSize;
					selectionSlider.value = m_prevSelectionVal + count;
				}
				else
				{
					m_unitSelectionScrMgr.SelectedArmyUnitsCount = m_unitSelectionScrMgr.SelectedArmyUnitsCount + (count * m_unitInfo.UnitSize);
					
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (count * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (count * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				m_unitSelectionScrMgr.armyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedArmyUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Navy:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy);
				if (m_unitSelectionScrMgr.SelectedNavyUnitsCount + (count * m_unitInfo.UnitSize) > commandCapacity)
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedNavyUnitsCount;
					count = spaceLeft / m_unitInfo.UnitSize;
					selectionSlider.value = m_prevSelectionVal + count;
				}
				else
				{
					m_unitSelectionScrMgr.SelectedNavyUnitsCount = m_unitSelectionScrMgr.SelectedNavyUnitsCount + (count * m_unitInfo.UnitSize);
					
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (count * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (count * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				m_unitSelectionScrMgr.navyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedNavyUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Airforce:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Airforce);
				if (m_unitSelectionScrMgr.SelectedAirforceUnitsCount + (count * m_unitInfo.UnitSize) > commandCapacity)
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedAirforceUnitsCount;
					count = spaceLeft / m_unitInfo.UnitSize;
					selectionSlider.value = m_prevSelectionVal + count;
				}
				else
				{
					m_unitSelectionScrMgr.SelectedAirforceUnitsCount = m_unitSelectionScrMgr.SelectedAirforceUnitsCount + (count * m_unitInfo.UnitSize);
					
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (count * m_unitInfo.CurrentPower);
					m_unitSelectionScrMgr.SelectedUnitsLootCapacity = m_unitSelectionScrMgr.SelectedUnitsLootCapacity + (count * m_unitInfo.CurrentLevelObj.LootCapacity);
				}
				m_unitSelectionScrMgr.airforceCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedAirforceUnitsCount, 2), Utility.FormatNumber(commandCapacity, 2));
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.selectedUnitsLootCapacityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsLootCapacity, 2));
				break;
			}
			
			case eUnitCommandType.Missiles:
			{
				commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Missiles);
				// Missiles clamp the same way but leave loot capacity untouched.
				if (m_unitSelectionScrMgr.SelectedMissilesCount + (count * m_unitInfo.UnitSize) > commandCapacity)
				{
					int spaceLeft = commandCapacity - m_unitSelectionScrMgr.SelectedMissilesCount;
					count = spaceLeft / m_unitInfo.UnitSize;
					selectionSlider.value = m_prevSelectionVal + count;
				}
				else
				{
					m_unitSelectionScrMgr.SelectedMissilesCount = m_unitSelectionScrMgr.SelectedMissilesCount + (count * m_unitInfo.UnitSize);
					
					m_unitSelectionScrMgr.SelectedUnitsPower = m_unitSelectionScrMgr.SelectedUnitsPower + (count * m_unitInfo.CurrentPower);
				}
				m_unitSelectionScrMgr.selectedUnitsPowerTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), Utility.FormatNumber(m_unitSelectionScrMgr.SelectedUnitsPower, 2));
				m_unitSelectionScrMgr.missilesCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(m_unitSelectionScrMgr.SelectedMissilesCount, 2), Utility.FormatNumber(commandCapacity, 2));
				break;
			}
		}

		// Runs after any nested call from a clamp, so the base and the grid both end on the
		// clamped value.
		unitCountVal.text = string.Format ("{0}", selectionSlider.value);
		m_prevSelectionVal = selectionSlider.value;
		m_unitSelectionScrMgr.UpdateSelectedUnitGrid(m_unitInfo, (int)selectionSlider.value);
	}

	/// <summary>
	/// Stepping down goes through the slider listener, so the totals drop by one unit's share. At
	/// zero, the press only plays the click.
	/// </summary>
	public void MinusBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		if (selectionSlider.value == 0)
			return;

		selectionSlider.value = selectionSlider.value - 1;
	}

	/// <summary>
	/// Stepping up is checked against capacity by the listener. If one more unit does not fit, the
	/// clamp returns the slider to its earlier value and the nested call adds nothing. At maxValue,
	/// the press only plays the click.
	/// </summary>
	public void PlusBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		if (selectionSlider.value == selectionSlider.maxValue)
			return;

		selectionSlider.value = selectionSlider.value + 1;
	}
}
