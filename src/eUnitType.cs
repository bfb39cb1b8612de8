/// <summary>
/// A unit's kind in battle: each side fights in one group per kind, and the battle config's attack
/// order names these values (case-sensitive).
/// </summary>
public enum eUnitType
{
	ArmoredVehicle,
	Artillary,
	Infantry,
	Tactical,
	Defense
}
