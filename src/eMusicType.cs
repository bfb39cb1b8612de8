/// <summary>
/// One music kind, MainBG, which is 0 and so the default.
/// </summary>
public enum eMusicType
{
	MainBG
}
