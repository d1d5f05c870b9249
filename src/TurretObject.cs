/*
 * A Unity turret that, while a round is running, checks the player's position every frame, turns
 * toward the player when within horizontal range, and fires projectiles on a timer. Start hooks
 * StartChecking and StopChecking to the menu's round events. StartChecking stores the player
 * transform and launches the CheckPlayerPos coroutine, and StopChecking halts it. The Invector
 * fighter and attack-receiver members are empty or return constants.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector;
using Invector.CharacterController;
using Invector.EventSystems;

public class TurretObject : MonoBehaviour, vIMeleeFighter, vIAttackReceiver {

    private Transform selfTransform;
    private Transform playerTransform;
    public Transform[] SpawnPoints;
    public GameObject TurretBullet;
    private AudioSource audioSource;
    private Coroutine coroutine;

    [Header("Turret parameters:")]
    public string TurretName = "TURRET1";

    [Range(0.1f, 10f)]
    public float BulletSpeed = 1f;

    [Range(0.5f, 50f)]
    public float BulletDamage = 1f;

    [Range(0.05f, 10f)]
    public float ShootingTimer = 1f;

    /// <summary>
    /// Countdown to the next volley, reset to ShootingTimer after each firing attempt; it starts at
    /// 1 and StartChecking does not reset it, so its value carries across rounds.
    /// </summary>
    private float shootingTimer = 1f;

    [Header("Rotation speed:")]
    [Range(1f, 20f)]
    public float SpeedRotation = 4f;

    [Header("Distance to target:")]
    [Range(50f, 250f)]
    public float dist = 100f;

    /// <summary>
    /// Cached square of dist for the range test, recomputed in Awake; for example dist 100 gives
    /// 10000.
    /// </summary>
    private float sqrDist = 2500f;

    private YieldInstruction yi = new WaitForSeconds(1f);
    
    private Vector3 vecZero = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Assigning through this setter keeps sqrDist in step; writing the public dist field directly
    /// leaves sqrDist unchanged.
    /// </summary>
    public float Distance
    {
        set
        {
            dist = value;
            sqrDist = dist * dist;
        }
    }

    public bool isBlocking { get { return false; } }

    public bool isAttacking { get { return false; } }

    public bool isArmed { get { return false; } }

    public vCharacter character { get { return null; } }

    private void Awake()
    {
        sqrDist = dist * dist;
        selfTransform = this.transform;
        audioSource = GetComponent<AudioSource>();
        // The fallback AudioSource goes on the first spawn point, so at least one spawn point must
        // be assigned when the object has no AudioSource.
        if (!audioSource)
        {
            audioSource = SpawnPoints[0].gameObject.AddComponent<AudioSource>();
            audioSource.loop = false;
            audioSource.playOnAwake = false;
        }
    }

    private void Start()
    {
        if (MenuManager.Instance)
        {
            // Each round starts one check; one left running from the last round is stopped first.
            MenuManager.Instance.startGameAction += StopChecking;
            MenuManager.Instance.startGameAction += StartChecking;
            MenuManager.Instance.stopGameAction += StopChecking;
        }
    }

    public void StartChecking()
    {
        // With no player controller present, no coroutine starts and the turret stays idle this
        // round.
        if (vThirdPersonController.instance)
        {
            playerTransform = vThirdPersonController.instance.transform;
            coroutine = StartCoroutine(CheckPlayerPos());
        }
    }

    public void StopChecking()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    IEnumerator CheckPlayerPos()
    {
        Vector3 vecUp = Vector3.up * 5.5f;
        RaycastHit hitInfo;
        while (true) {
            yield return 0;        
            Vector3 targetPos = playerTransform.position - selfTransform.position;

            // Only the horizontal offset counts, so height is ignored; an offset of (60, 40, 80)
            // gives 3600 + 6400 = 10000, in range at dist 100.
            if (targetPos.x * targetPos.x + targetPos.z * targetPos.z <= sqrDist)
            {
                //rotate turret to target
                Quaternion targetRotation = Quaternion.LookRotation(targetPos + vecUp, vecUp);
                // Slerp by deltaTime times SpeedRotation closes a fraction of the remaining angle
                // each frame, so turning slows as the turret nears the target.
                selfTransform.rotation = Quaternion.Slerp(selfTransform.rotation, targetRotation, Time.deltaTime * SpeedRotation);

                Vector3 turretAngles = selfTransform.eulerAngles;
                // Only yaw is compared, and DeltaAngle handles wraparound: 358 and 2 degrees
                // differ by 4, which counts as aimed.
                if (Mathf.Abs(Mathf.DeltaAngle(turretAngles.y, targetRotation.eulerAngles.y)) <= 5f)
                {
                    // The countdown only advances while the turret is aimed within 5 degrees.
                    shootingTimer -= Time.deltaTime;
                    if (shootingTimer <= 0f)
                    {
                        if (SpawnPoints.Length > 0 && TurretBullet)
                        {
                            for (int i = 0, j = SpawnPoints.Length; i < j; i++)
                            {
                                // Each spawn point fires only if its own ray, within dist, first
                                // hits a collider tagged Player.
                                if (Physics.Raycast(SpawnPoints[i].position, SpawnPoints[i].forward, out hitInfo, dist)
                                    && hitInfo.collider != null && hitInfo.collider.CompareTag("Player"))
                                {
                                    vEnemyProjectileControl script = null;
                                    GameObject go = GameObject.Instantiate(TurretBullet, SpawnPoints[i].position, SpawnPoints[i].rotation);
                                    script = go.GetComponent<vEnemyProjectileControl>();

                                    if (script != null)
                                    {
                                        // Damage is truncated to an int, so 2.7 becomes 2, and the
                                        // minimum and maximum are set equal to give a fixed hit.
                                        script.minDamage = script.maxDamage = script.damage.damageValue = (int)BulletDamage;
                                        script.damage.sender = selfTransform;
                                        script.distance = dist;

                                        Rigidbody rb = script.GetComponent<Rigidbody>();
                                        if (rb)
                                        {
                                            // Clearing the velocity before a VelocityChange force
                                            // makes the launch speed exactly forward times
                                            // forceMultiplier times BulletSpeed.
                                            rb.velocity = vecZero;
                                            rb.AddForce(SpawnPoints[i].forward * script.forceMultiplier * BulletSpeed, ForceMode.VelocityChange);
                                        }

                                        if (SoundManager.Instance)
                                        {
                                            SoundManager.Instance.PlaySound(SoundType.RIFLE_SHOT, ref audioSource);
                                        }
                                    }
                                }
                            }
                        }

                        // The reset happens even when no spawn point fired, so the next attempt
                        // waits a full interval.
                        shootingTimer = ShootingTimer;
                    }
                }
            }
        }
    }

    public void OnEnableAttack()
    {
    }

    public void OnDisableAttack()
    {
    }

    public void ResetAttackTriggers()
    {
    }

    public void BreakAttack(int breakAtkID)
    {
    }

    public void OnRecoil(int recoilID)
    {
    }

    public void OnReceiveAttack(vDamage damage, vIMeleeFighter attacker)
    {
    }

    /// <summary>
    /// The explicit interface property returns this component's own transform.
    /// </summary>
    Transform vIMeleeFighter.transform
    {
        get
        {
            return this.transform;
        }
    }

    GameObject vIMeleeFighter.gameObject
    {
        get
        {
            return this.gameObject;
        }
    }
}
