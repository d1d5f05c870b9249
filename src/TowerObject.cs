/*
 * A turret that checks the player's distance four times a second while a round runs. When the
 * player is in range, it aims TowerCursor at a point 5 units above the player and fires
 * TurretBullet whenever its cooldown has run out. MenuManager's start and stop actions drive
 * StartChecking and StopChecking. The fighter-style properties give fixed false or null answers,
 * and the handlers do nothing.
 */
using UnityEngine;
using System.Collections;
using Invector;
using Invector.CharacterController;
using Invector.EventSystems;

public class TowerObject : MonoBehaviour {

    private Transform playerTransform;
    private Transform selfTransform;
    public Transform TowerCursor;
    public GameObject TurretBullet;

    /// <summary>
    /// The spawn base uses the tower's x and z with the cursor's height. It is computed once in
    /// Start, so later tower moves do not update it.
    /// </summary>
    private Vector3 towerCursorVector;
    /// <summary>
    /// Counts down 0.25 per tick; starting at 0 lets the first in-range tick fire at once.
    /// </summary>
    public float shootingTimer = 0.0f;

    [Header("Turret parameters:")]
    [Range(0.1f,10.0f)]
    public float BulletSpeed = 1.0f;
    [Range(0.5f, 50.0f)]
    public float BulletDamage = 1.0f;
    [Range(0.05f, 10.0f)]
    public float ShootingTimer = 1.0f;

    [Header("Distance to target:")]
    [Range(50.0f,250.0f)]
    public float dist = 100.0f;
    /// <summary>
    /// Awake recomputes this from dist without the setter's margin.
    /// </summary>
    private float sqrDist = 2500.0f;

    /// <summary>
    /// The setter adds a 10% margin to the squared range. For example, 100 gives 11000, an
    /// effective radius of about 104.9.
    /// </summary>
    public float Distance
    {
        set
        {
            dist = value;
            sqrDist = dist * dist * 1.1f;
        }
    }

    public bool isBlocking
    {
        get { return false; }
    }

    public bool isAttacking
    {
        get { return false; }
    }

    public bool isArmed
    {
        get { return false; }
    }

    public vCharacter character
    {
        get { return null; }
    }

    private YieldInstruction yi = new WaitForSeconds(0.25f);

    private void Awake()
    {
        sqrDist = dist * dist;
        selfTransform = transform;
    }

    // Use this for initialization
    void Start () {
        

        if(TowerCursor)
        towerCursorVector = new Vector3(selfTransform.position.x, TowerCursor.position.y, selfTransform.position.z);

        if (MenuManager.Instance)
        {
            // Each round starts one check; one left running from the last round is stopped first.
            MenuManager.Instance.startGameAction += StopChecking;
            MenuManager.Instance.startGameAction += StartChecking;
            MenuManager.Instance.stopGameAction += StopChecking;
        }
	}

    /// <summary>
    /// Does nothing until the player controller exists; the handle is kept so StopChecking can end
    /// the loop.
    /// </summary>
    public void StartChecking()
    {

        if(vThirdPersonController.instance)
        {
            playerTransform = vThirdPersonController.instance.transform;
            coroutine = StartCoroutine(CheckPlayerPos());
        }
    }

    public void StopChecking()
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    private Coroutine coroutine;

    private Vector3 vecPlayerUp = Vector3.up * 5.0f;

    private Vector3 vecZero = Vector3.zero;

    private IEnumerator CheckPlayerPos()
    {

        while (true)
        {
            yield return yi;
            // The decrement matches the 0.25 s wait, so the timer is in seconds. With
            // ShootingTimer 1, the turret shoots every fourth tick while the player is in range.
            // The timer keeps dropping out of range too, so a player returning after the cooldown
            // is shot on the next tick. Values below 0.25 still give at most one shot per tick.
            shootingTimer -= 0.25f;
            Vector3 targetPos = playerTransform.position - selfTransform.position;

            if (targetPos.sqrMagnitude <= sqrDist)
            {
                TowerCursor.LookAt(playerTransform.position + vecPlayerUp);

                if (shootingTimer <= 0.0f)
                {
                    vEnemyProjectileControl bullet = null;
                    // The bullet spawns 30 units along the cursor's forward from the base point,
                    // facing the cursor's rotation.
                    bullet = Instantiate(TurretBullet, towerCursorVector + TowerCursor.forward * 30.0f, TowerCursor.rotation).GetComponent<vEnemyProjectileControl>();

                    if (bullet != null)
                    {
                        // Damage is truncated with a floor of 1, so 0.7 gives 1 and 3.9 gives 3.
                        int bulletDamage = (BulletDamage < 1.0f) ? 1 : (int)BulletDamage;

                        bullet.damage.damageValue = bulletDamage;
                        bullet.minDamage = bullet.maxDamage = bulletDamage;

                        Rigidbody rBody = bullet.GetComponent<Rigidbody>();
                        if (rBody)
                        {
                            rBody.velocity = vecZero;

                            // Velocity is zeroed first, and VelocityChange ignores mass, so launch
                            // speed is forceMultiplier times BulletSpeed.
                            rBody.AddForce(bullet.transform.forward * bullet.forceMultiplier * BulletSpeed, ForceMode.VelocityChange);
                        }

                        if (SoundManager.Instance)
                            SoundManager.Instance.PlayOneShotSound(SoundType.RIFLE_SHOT);
                    }
                    // The cooldown resets even when the spawned object has no projectile
                    // component.
                    shootingTimer = ShootingTimer;
                }
            }
        }
    }

    #region vIMeleeFighter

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

    #endregion
}
