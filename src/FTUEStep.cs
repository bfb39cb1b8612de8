using GameSparks.Core;

/// <summary>
/// One step of the tutorial ("FTUEConfig" entry, list "steps"): its number ("step"), the id of
/// the text it shows ("text_id"), its parameter ("parameter": the facility to build, the
/// sub-mission to open or the number of units to deploy, as the step needs) and the popup the
/// tutorial shows for it ("popup": the popup's type name, empty when the step waits for an action).
/// </summary>
public class FTUEStep
{
	/// <summary>
	/// The step that congratulates the player on the special operation after its level-up.
	/// </summary>
	public const int FTUE_PRIMARY_SP_OPS_CONGRATULATION_SIX = 256;

	private int m_step;
	private string m_textId;
	private string m_parameter;
	private string m_popup;

	public FTUEStep(GSData data)
	{
		m_step = (int)data.GetInt("step");
		m_textId = data.GetString("text_id");
		m_parameter = data.GetString("parameter");
		m_popup = data.GetString("popup");
	}

	public int Step {
		get {
			return m_step;
		}
	}

	public string TextId {
		get {
			return m_textId;
		}
	}

	public string Parameter {
		get {
			return m_parameter;
		}
	}

	public string Popup {
		get {
			return m_popup;
		}
	}
}
