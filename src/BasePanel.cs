/// <summary>
/// A panel inside a screen or popup; UpdatePanel refreshes what it shows.
/// </summary>
public class BasePanel : BaseUI
{
	public virtual void UpdatePanel()
	{
	}
}
