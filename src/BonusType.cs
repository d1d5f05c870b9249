/// <summary>
/// Six bonus kinds, from money and ammo to food and a bag.
/// </summary>
public enum BonusType
{
    MONEY,
    AMMO,
    FIRST_AID_KIT,
    ENERGY_DRINK,
    FOOD,
    BAG
}
