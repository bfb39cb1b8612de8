/// <summary>
/// Four corners; TopLeft is 0, so an unset alignment is TopLeft.
/// </summary>
public enum eToolTipsAlignment
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
