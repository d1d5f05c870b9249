using UnityEngine;

/// <summary>
/// A melee weapon model on the player, found by PlayerStatManager under its weaponName.
/// </summary>
public class PlayerWeapon : MonoBehaviour
{
    public string weaponName;

    public void SetWeaponActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
