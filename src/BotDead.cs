/*
 * Handles a bot's death. In Awake it hooks the death event of the vCharacter on this object or, if
 * there is none, of the EnemyBot. The first death starts the dying sequence, asks
 * BonusesController to drop a bonus for the mob type and reports kill missions for stalkers and
 * zombies. The coroutine turns the colliders into triggers, freezes the body, plays a sound and
 * may spawn a particle. It then waits, sinks the body unless the type is PARTICLE, and destroys
 * the object.
 */
using System.Collections;
using UnityEngine;
using Invector.CharacterController;

public class BotDead : MonoBehaviour
{
    vCharacter character;
    EnemyBot enemyBot;
    public GameObject DeadParticle;
    bool isDead;
    Rigidbody body;
    Transform botTransform;
    public DeadType deadType;
    public MobType mobType;

    [Range(0f, 40f)]
    public float waitSinkingTimer;
    public bool HasListenSound;
    public SoundType DeadSoundType;
    vRagdoll ragdoll;

    private void Awake()
    {
        // A vCharacter takes priority; EnemyBot is looked up only when no vCharacter is present.
        character = GetComponent<vCharacter>();
        if (character)
        {
            body = character.GetComponent<Rigidbody>();
            botTransform = character.transform;
            character.onDead.AddListener(Dead);
            ragdoll = character.GetComponent<vRagdoll>();
        }
        else
        {
            enemyBot = GetComponent<EnemyBot>();
            if (enemyBot)
            {
                body = enemyBot.GetComponent<Rigidbody>();
                botTransform = enemyBot.transform;
                enemyBot.onDead += Dead;
                ragdoll = enemyBot.GetComponent<vRagdoll>();
            }
        }
    }

    void Dead(GameObject obj)
    {
        // The isDead flag keeps a repeated death event from dropping bonuses or counting missions
        // twice.
        if (!isDead)
        {
            isDead = true;

            StartCoroutine(DeadWithParticle());

            if (BonusesController.Instance)
                BonusesController.Instance.DeadSoldierBonus(botTransform, mobType);

            if (MissionManager.Instance)
                switch (mobType)
                {
                    case MobType.STALKER:
                        MissionManager.Instance.CheckMissionComplete(MissionType.KILL_STALKER);
                        break;
                    case MobType.ZOMBIE:
                        MissionManager.Instance.CheckMissionComplete(MissionType.KILL_ZOMBIE);
                        break;
                }
        }
    }

    IEnumerator DeadWithParticle()
    {
        Collider[] colls = null;
        // The true argument includes colliders on inactive children as well.
        if (character)
            colls = character.GetComponentsInChildren<Collider>(true);
        else if (enemyBot)
            colls = enemyBot.GetComponentsInChildren<Collider>(true);

        // Trigger colliders no longer collide physically, so the body stops blocking other
        // objects.
        if (colls.Length > 0)
            foreach (var coll in colls)
            {
                if (coll)
                    coll.isTrigger = true;
            }

        // Without a ragdoll the rigidbody is frozen at once; with a ragdoll it is frozen only
        // after waitSinkingTimer.
        if (body && !ragdoll)
            body.isKinematic = true;

        if (SoundManager.Instance && HasListenSound)
            SoundManager.Instance.PlayOneShotSound(DeadSoundType);

        // A particle is spawned only for death types other than SINKING, at the body's position
        // and with the prefab's own rotation.
        if (deadType != DeadType.SINKING && DeadParticle)
            Instantiate(DeadParticle, botTransform.position, DeadParticle.transform.rotation);

        // The wait lasts waitSinkingTimer seconds, which the inspector limits to between 0 and 40.
        yield return new WaitForSeconds(waitSinkingTimer);

        if (body && ragdoll)
            body.isKinematic = true;
        // Any death type except PARTICLE sinks; PARTICLE is destroyed right after the wait.
        if (deadType != DeadType.PARTICLE)
        {
            float timer = 0f;
            // 0.25 units per second over 2 seconds lowers the body 0.5 units in total before it is
            // destroyed.
            while (timer < 2f)
            {
                yield return 0;
                timer += Time.deltaTime;
                botTransform.Translate(0f, -0.25f * Time.deltaTime, 0f);
            }
        }
        Destroy(gameObject);
    }
}
