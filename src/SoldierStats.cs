/*
 * At Start, looks up stats for this object's MobWeaponType in BotsStatsLoader and applies them to
 * the AI controller and to the right-hand shooter weapon found in Awake.
 */
using UnityEngine;
using Invector.CharacterController;

public class SoldierStats : MonoBehaviour {

    private Invector.v_AIController aiController;
    private vShooterManager shooterManager;
    private vShooterWeapon shooterWeapon;

    public MobWeaponType mobWeaponType;

    // Use this for initialization
    void Awake () {
	
        aiController = GetComponent<Invector.v_AIController>();

        shooterManager = GetComponent<vShooterManager>();

        if (shooterManager)
            shooterWeapon = shooterManager.rWeapon;
	}

    void Start()
    {
        MobCloudData data;
        // With no entry for this weapon type, both components keep their prefab values.
        if (BotsStatsLoader.Instance.mobsStats.TryGetValue(mobWeaponType, out data))
            SetSoldierStats(ref data);
    }

    public void SetSoldierStats(ref MobCloudData data)
    {
        if (data != null)
        {
            if (aiController)
            {
                float ratio = 1.0f;
                // Speeds scale by Speed divided by MaxSpeed. For example, Speed 3 and MaxSpeed 6
                // give 0.5, halving patrol, chase and strafe speed. A MaxSpeed of zero keeps the
                // ratio at 1. Because the scaling multiplies, each later call compounds it.
                if (BotsStatsLoader.Instance && BotsStatsLoader.Instance.MaxSpeed > 0.0f)
                    ratio = data.Speed / BotsStatsLoader.Instance.MaxSpeed;

                aiController.currentHealth = aiController.maxHealth = data.Health;
                aiController.patrolSpeed *= ratio;
                aiController.chaseSpeed *= ratio;
                aiController.strafeSpeed *= ratio;
            }
            if (shooterWeapon)
            {
                // Damage is fixed by setting min and max to the same truncated value, so 12.7
                // becomes 12.
                shooterWeapon.maxDamage = shooterWeapon.minDamage = (int)data.Damage;
                shooterWeapon.projectilesPerShot = data.BulletsInShot;
                shooterWeapon.shootFrequency = data.FireRate;
                shooterWeapon.dispersion = data.Scatter;
                // Each listed type gets a fixed clip size; any other type keeps the prefab's clip
                // size.
                switch (mobWeaponType)
                {
                    case MobWeaponType.PISTOL:
                        shooterWeapon.clipSize = 16;
                        break;

                    case MobWeaponType.RIFLE:
                        shooterWeapon.clipSize = 30;
                        break;

                    case MobWeaponType.SHOTGUN:
                        shooterWeapon.clipSize = 7;
                        break;

                }
                
            }
                
        }
    }
}
