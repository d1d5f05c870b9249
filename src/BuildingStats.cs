/*
 * Sets both maximum and current health of this object's vCharacterStandalone to the given value.
 */
using UnityEngine;

public class BuildingStats : MonoBehaviour
{
    public BuildingType Type = BuildingType.ALCOVE;

    public void SetBuildingsStats(float hp)
    {
        vCharacterStandalone cc = GetComponent<vCharacterStandalone>();
        if (cc)
        {
            cc.maxHealth = cc.currentHealth = hp;
        }
    }
}
