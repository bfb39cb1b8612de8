using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The tutorial's steps ("FTUEConfig") and the player's place in them. Steps are numbered one
/// after another; the tutorial is over once the current step is past the last one. The step to
/// resume from is kept in the profile document ("ftueStep"); a profile without it starts at the
/// first step.
/// </summary>
public class FTUEConfigManager
{
	private static FTUEConfigManager m_instance;

	private const int FIRST_STEP = 1;

	private Dictionary<int, FTUEStep> m_stepList = new Dictionary<int, FTUEStep>();
	private int m_lastStep;
	private int m_currentStep;

	public static FTUEConfigManager Instance {
		get {
			if (m_instance == null)
				m_instance = new FTUEConfigManager();
			return m_instance;
		}
	}

	public void Init()
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_currentStep = FIRST_STEP;
		if (profileData.ContainsKey("ftueStep"))
			m_currentStep = (int)profileData.GetInt("ftueStep");
	}

	public void LoadData(GSData data)
	{
		m_stepList.Clear();
		m_lastStep = 0;
		foreach (GSData stepData in data.GetGSDataList("steps"))
		{
			FTUEStep step = new FTUEStep(stepData);
			m_stepList.Add(step.Step, step);
			if (step.Step > m_lastStep)
				m_lastStep = step.Step;
		}
	}

	public bool IsFTUECompleted {
		get {
			return m_currentStep > m_lastStep;
		}
	}

	public int CurrentStep {
		get {
			return m_currentStep;
		}
		set {
			m_currentStep = value;
		}
	}

	/// <summary>
	/// The current step, null when it has none (the tutorial is over).
	/// </summary>
	public FTUEStep FTUEStepObj {
		get {
			FTUEStep step;
			m_stepList.TryGetValue(m_currentStep, out step);
			return step;
		}
	}

	/// <summary>
	/// Resume from the current step.
	/// </summary>
	public void SaveFTUEPrimaryStep()
	{
		SaveStep(m_currentStep);
	}

	/// <summary>
	/// Resume from the step after the current one (the current step's work is done).
	/// </summary>
	public void SaveFTUENextPrimaryStep()
	{
		SaveStep(m_currentStep + 1);
	}

	/// <summary>
	/// Resume stepsToSkip steps after the current one.
	/// </summary>
	public void SaveFTUESkipPrimaryStep(int stepsToSkip)
	{
		SaveStep(m_currentStep + stepsToSkip);
	}

	private void SaveStep(int step)
	{
		ServerUpdates.UpdateProfileData("ftueStep", step);
	}
}
