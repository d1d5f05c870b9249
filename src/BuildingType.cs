/// <summary>
/// Seven building kinds, from fence and tent up to tower, castle and alcove.
/// </summary>
public enum BuildingType
{
	FENCE,
    DRUGLAB,
	TENT,
    TURRET,
	TOWER,
    CASTLE,
    ALCOVE
}
