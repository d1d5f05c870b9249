/*
 * Plays bot sound effects through SoundManager on a local AudioSource, adding one if none exists.
 * It listens for death on the vCharacter or, when there is none, for death and damage on the
 * EnemyBot. It also listens for hit and attack events on a vMeleeManager. At death it plays the
 * death sound and drops the death and hit subscriptions. Of the two BotAttack overloads, one plays
 * a given sound type and the other plays BotAttackSound.
 */
using UnityEngine;
using Invector.CharacterController;

public class BotSoundEffects : MonoBehaviour
{
    public bool isSkeleton = false;
    public SoundType BotHitSound = SoundType.BOT_HIT;
    public SoundType BotDeathSound = SoundType.BOT_DEATH;
    /// <summary>
    /// Attack sound for Stalker and Zombie
    /// </summary>
    public SoundType BotAttackSound = SoundType.ZOMBIE_ATTACK;

    AudioSource audioSource;
    vCharacter character;
    EnemyBot enemyBot;
    vMeleeManager meleeManager;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (!audioSource)
            audioSource = gameObject.AddComponent<AudioSource>();
        // Event hooks are set up only when an AudioSource was found or added.
        if (audioSource)
        {
            character = GetComponent<vCharacter>();
            if (character)
                character.onDead.AddListener(BotDeath);
            else
            {
                enemyBot = GetComponent<EnemyBot>();
                if (enemyBot)
                {
                    enemyBot.onDead += BotDeath;
                    // The damage sound is subscribed only on the EnemyBot path.
                    enemyBot.onReceiveDamage += BotReceiveDamage;
                }
            }

            meleeManager = GetComponent<vMeleeManager>();
            if (meleeManager)
            {
                meleeManager.onDamageHit.AddListener(BotHit);
                // The attack event supplies a SoundType, so it binds to the BotAttack overload
                // that takes one.
                meleeManager.onEnableAttackAction += BotAttack;
            }
        }
    }

    void BotDeath(GameObject obj)
    {
        if (audioSource && SoundManager.Instance)
            SoundManager.Instance.PlaySound(BotDeathSound, ref audioSource);
        // Only the death and hit subscriptions are removed here; the damage and attack hooks stay.
        if (character)
            character.onDead.RemoveListener(BotDeath);
        else
        {
            if (enemyBot)
                enemyBot.onDead -= BotDeath;
        }
        if (meleeManager)
            meleeManager.onDamageHit.RemoveListener(BotHit);
    }

    void BotHit(vHitInfo info)
    {
        if (audioSource && SoundManager.Instance)
            SoundManager.Instance.PlaySound(BotHitSound, ref audioSource);
    }

    public void BotReceiveDamage(vDamage damage)
    {
        if (audioSource && SoundManager.Instance)
            SoundManager.Instance.PlaySound(BotHitSound, ref audioSource);
    }

    public void BotAttack(SoundType type)
    {
        if (audioSource && SoundManager.Instance)
            SoundManager.Instance.PlaySound(type, ref audioSource);
    }

    /// <summary>
    /// Plays the configured BotAttackSound; BotShootWeapon calls this overload for each launched
    /// projectile.
    /// </summary>
    public void BotAttack()
    {
        if (audioSource && SoundManager.Instance)
            SoundManager.Instance.PlaySound(BotAttackSound, ref audioSource);
    }
}
