/// <summary>
/// Three helpful kinds (first aid, energy drink, ammo), used as HelpfulItem's Type field.
/// </summary>
public enum HelpfulType
{
	FIRST_AID,
	ENERGY_DRINK,
	AMMO
}
