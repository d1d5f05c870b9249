/*
 * Serializable asset holding saved progress, which SaveManager writes as JSON; HEALTH, ENDURANCE
 * and SPEED are upgrade levels that select characteristics-shop values.
 */
using UnityEngine;

[System.Serializable]
public class SaveCell : ScriptableObject
{
	public int MONEY;

	public int HEALTH;
	public int ENDURANCE;
	public int SPEED;

	public WeaponItem[] Weapons;
	public int[] Skins;

	public int FIRST_AID_KIT;
	public int MISSION;
	public int LEVEL;
	public int FIRST_AID_KIT_MAX;

	public float reload_time;
	public int cartridges;

	public int ENERGY_DRINK;
	public int ENERGY_DRINK_MAX;

	public int AMMO_PACK;
	public int AMMO_PACK_MAX;
}
