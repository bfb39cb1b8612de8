using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The "Languages" entry: the game's texts by id. Screens are titled with the text whose id is
/// their object's name.
/// </summary>
public class LangaugesTextManager
{
	private static LangaugesTextManager m_instance;

	private Dictionary<string, string> m_textList = new Dictionary<string, string>();

	public static LangaugesTextManager Instance {
		get {
			if (m_instance == null)
				m_instance = new LangaugesTextManager();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		m_textList.Clear();
		foreach (string key in data.BaseData.Keys)
		{
			m_textList.Add(key, data.GetString(key));
		}
	}

	/// <summary>
	/// An id without a text shows as itself.
	/// </summary>
	public string GetTextById(string id)
	{
		string text;
		if (m_textList.TryGetValue(id, out text))
			return text;
		return id;
	}
}
