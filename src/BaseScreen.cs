/// <summary>
/// A screen of the menu scene; hidden until MenuManager.ShowScreen shows it. Its GameObject's name
/// is its title's text id and backScreenObj the screen the back button returns to.
/// </summary>
public class BaseScreen : BaseUI
{
	public BaseScreen backScreenObj;

	protected new void Awake()
	{
		base.Awake();
		gameObject.SetActive(false);
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}
}
