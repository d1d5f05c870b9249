/*
 * Turns a melee weapon's use event into ranged shots for a bot driven by either a v_AIController
 * or an EnemyBot. Awake picks the shot sound, gives the AI controller its burst size and recharge
 * range, loads stats and hooks death so the muzzle flash stops. SetStats copies this weapon type's
 * stats from BotsStatsLoader and subscribes ShootFromWeapon to the weapon's use event. Each shot
 * turns the bot toward its target and spawns bulletsInShot projectiles, taken from the
 * BulletController pool or else instantiated from the prefab. Each projectile gets its damage and
 * range and is then launched.
 */
using System.Collections;
using UnityEngine;
using Invector;

public class BotShootWeapon : MonoBehaviour
{
    [Header("Weapon properties")]
    public MobWeaponType weaponType;
    public GameObject BulletPrefab;
    public Transform BulletPoint;
    public vMeleeWeapon weapon;
    [HideInInspector]
    public float bulletScatter = 0f;

    [Header("Bots controller")]
    public vMeleeManager meleeManager;
    public v_AIController aiController;
    public EnemyBot botController;

    [Range(5, 50)]
    public int bulletsInCage = 10;
    [Range(2f, 10f)]
    public float minRechargeTime = 5f;
    [Range(3f, 10f)]
    public float maxRechargeTime = 6f;
    [Range(0.1f, 10f)]
    public float attackPause = 1f;
    [HideInInspector]
    public int bulletsInShot = 1;

    [HideInInspector]
    public MobCloudData mobData;

    AudioSource audioSource;
    SoundType shootSoundType = SoundType.PISTOL_SHOT;
    public ParticleSystem GunFireParticle;
    BotSoundEffects soundEffects;
    Vector3 vecZero = new Vector3(0f, 0f, 0f);
    YieldInstruction yi = new WaitForSeconds(0.2f);

    private void Awake()
    {
        // A shot sound type is chosen only when an AudioSource exists; otherwise the pistol
        // default stays, and shots play no sound because playback needs the source.
        audioSource = GetComponentInChildren<AudioSource>();
        if (audioSource)
            switch (weaponType)
            {
                case MobWeaponType.PISTOL:
                    shootSoundType = SoundType.PISTOL_SHOT;
                    break;
                case MobWeaponType.RIFLE:
                    shootSoundType = SoundType.RIFLE_SHOT;
                    break;
                case MobWeaponType.SHOTGUN:
                    shootSoundType = SoundType.SHOTGUN_SHOT;
                    break;
            }

        // If no muzzle flash is assigned, the first ParticleSystem among the children is used.
        if (!GunFireParticle)
            GunFireParticle = GetComponentInChildren<ParticleSystem>();
        if (GunFireParticle)
            GunFireParticle.Stop(true);

        if (aiController)
        {
            soundEffects = aiController.GetComponent<BotSoundEffects>();
            aiController.maxAttackCount = bulletsInCage;
            // Reversed limits are swapped: a minimum of 8 and a maximum of 4 become a range of 4
            // to 8.
            if (maxRechargeTime < minRechargeTime)
            {
                float minRT = minRechargeTime;
                minRechargeTime = maxRechargeTime;
                maxRechargeTime = minRT;
            }
            aiController.minTimeToAttack = minRechargeTime;
            aiController.maxTimeToAttack = maxRechargeTime;
            // The AI controller's death event stops the muzzle flash.
            aiController.onDead.AddListener(Death);

            SetStats();
        }

        if (botController)
        {
            soundEffects = botController.GetComponent<BotSoundEffects>();
            SetStats();
            // The EnemyBot path loads stats before SetWeapon runs and subscribes to the death
            // event last.
            botController.SetWeapon();
            botController.onDead += Death;
        }
    }

    private void OnEnable()
    {
        // The weapon is equipped again each time the object is enabled.
        SetShootingWeapon();
    }

    private void SetShootingWeapon()
    {
        if (meleeManager && weapon)
        {
            meleeManager.SetRightWeapon(weapon);
            if (botController != null)
            {
                // Attack range is stored squared: a distanceToAttack of 5 gives 25.
                botController.attackDistSqr = weapon.distanceToAttack * weapon.distanceToAttack;
                botController.SetWeaponAttackPause(attackPause);
            }
        }
    }

    private void OnDisable()
    {
        if (GunFireParticle)
            GunFireParticle.Stop(true);
    }

    public void SetStats()
    {
        // If no stats exist for this weapon type, mobData keeps its current value.
        if (BotsStatsLoader.Instance.mobsStats.ContainsKey(weaponType))
            mobData = BotsStatsLoader.Instance.mobsStats[weaponType];

        if (weapon && meleeManager)
        {
            // Removing before adding keeps a single subscription, even when SetStats runs twice
            // because both controllers are set.
            weapon.onUseWeapon.RemoveListener(ShootFromWeapon);
            weapon.onUseWeapon.AddListener(ShootFromWeapon);
            weapon.distanceAttackFrequency = attackPause;
            if (aiController)
                aiController.chaseStopDistance = 0.8f * weapon.distanceToAttack;

            meleeManager.isGun = true;
        }
    }

    public void ShootFromWeapon()
    {
        // When both controllers have a target, the AI controller is the one turned toward it.
        bool isAIController = aiController && aiController.target != null;
        bool isBotController = botController && botController.target != null;
        if (!isAIController && !isBotController) return;

        #region looking at target
        if (isAIController)
        {
            Vector3 directionToTarget;
            directionToTarget = (aiController.target.position - aiController.selfTransform.position).normalized;
            // Each shot turns the bot only part of the way, by the fraction attackRotationSpeed: 1
            // snaps it to face the target, 0 leaves it as it is.
            aiController.selfTransform.forward = Vector3.Lerp(aiController.selfTransform.forward, directionToTarget, aiController.attackRotationSpeed);
        }
        else if (isBotController)
        {
            Vector3 directionToTarget;
            directionToTarget = (botController.target.position - botController.selfTransform.position).normalized;
            botController.selfTransform.forward = Vector3.Lerp(botController.selfTransform.forward, directionToTarget, botController.attackRotationSpeed);
        }
        #endregion

        if (BulletPoint && BulletPrefab)
        {
            vEnemyProjectileControl projectile;
            // bulletsInShot is hidden in the inspector and defaults to 1; each pass spawns and
            // launches one projectile.
            for (int i = 0; i < bulletsInShot; i++)
            {
                projectile = null;
                // On a pooled bullet, GetBullet fills projectile through the ref argument.
                if (BulletController.Instance && BulletController.Instance.GetBullet(ref projectile))
                {
                    // The spawn point is moved by a random offset of up to 0.1 units in any
                    // direction.
                    projectile.transform.position = BulletPoint.position + Random.onUnitSphere * 0.1f;
                    projectile.transform.rotation = BulletPoint.rotation;
                    if (bulletScatter > 0)
                        projectile.transform.rotation *= Quaternion.Euler(Random.Range(-bulletScatter, bulletScatter), Random.Range(-bulletScatter, bulletScatter), 0f);
                    projectile.gameObject.SetActive(true);
                }
                else
                {
                    projectile = Instantiate(BulletPrefab, BulletPoint.position + Random.onUnitSphere * 0.1f, BulletPoint.rotation).GetComponent<vEnemyProjectileControl>();
                    if (bulletScatter > 0)
                        projectile.transform.rotation *= Quaternion.Euler(Random.Range(-bulletScatter, bulletScatter), Random.Range(-bulletScatter, bulletScatter), 0f);
                }

                if (projectile)
                {
                    Rigidbody rb = projectile.GetComponent<Rigidbody>();
                    // Sound, damage, launch and muzzle flash happen only for projectiles that have
                    // a Rigidbody.
                    if (rb)
                    {
                        if (soundEffects)
                            soundEffects.BotAttack();

                        vEnemyProjectileControl enemyProjectile = projectile.GetComponent<vEnemyProjectileControl>();
                        if (enemyProjectile)
                        {
                            // The projectile's range is stored squared, in the same way as the
                            // bot's attack distance.
                            enemyProjectile.distance = weapon.distanceToAttack * weapon.distanceToAttack;
                        }

                        // Damage from the loaded stats takes priority when it is positive; a stat
                        // damage of exactly zero falls back to the weapon's own damage value.
                        if (mobData.Damage > 0)
                            projectile.maxDamage = projectile.minDamage = projectile.damage.damageValue = (int)mobData.Damage;
                        if (weapon)
                        {
                            // The weapon's transform is recorded as the sender of the damage.
                            projectile.damage.sender = weapon.transform;
                            if (mobData.Damage == 0)
                            {
                                projectile.damage.damageValue = weapon.damage.damageValue;
                                projectile.maxDamage = projectile.minDamage = projectile.damage.damageValue;
                            }
                        }

                        // Velocity is reset before the push along the bullet's own, scattered, facing.
                        // VelocityChange ignores mass, so speed is forceMultiplier times damage: 2
                        // and 20 give 40 units per second.
                        rb.velocity = vecZero;
                        rb.AddForce(projectile.transform.forward * projectile.forceMultiplier * projectile.damage.damageValue, ForceMode.VelocityChange);

                        if (audioSource && SoundManager.Instance)
                            SoundManager.Instance.PlaySound(shootSoundType, ref audioSource);

                        // Each bullet flashes the muzzle particle for 0.2 seconds.
                        StartCoroutine(ShootingParticles());
                    }
                }
            }
        }
    }

    IEnumerator ShootingParticles()
    {
        if (GunFireParticle)
            GunFireParticle.Play(true);

        yield return yi;

        if (GunFireParticle)
            GunFireParticle.Stop(true);
    }

    /// <summary>
    /// Death only stops the muzzle flash, which could otherwise keep playing.
    /// </summary>
    void Death(GameObject obj)
    {
        if (GunFireParticle)
            GunFireParticle.Stop(true);
    }
}
