/*
 * Finds what a moving bullet hit and applies the result; the bullet is moved by its Rigidbody, not
 * by this script. Each frame three linecasts run from last frame's position to the current one. An
 * accepted hit can reduce damage with distance, raise events, damage the receiver and push its
 * Rigidbody. With bulletLifeSettings, a hit also uses per-tag and per-layer rules to reduce life
 * and damage, cross thin surfaces or ricochet, and bend the velocity. previousPosition,
 * startPosition and castDist carry over between frames, and OnEnable resets the first two before
 * Update runs.
 */
using Invector;
using Invector.EventSystems;
using Invector.vCharacterController.vActions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class vEnemyProjectileControl : MonoBehaviour
{
    /// <summary>
    /// Listeners receive the projectile. It is raised on timeout, at the range limit, on a destroy
    /// tag, and after each accepted hit when destroyOnCast is set.
    /// </summary>
    [System.Serializable] public class ProjectileDestroyEvent : UnityEvent<vEnemyProjectileControl> { }
    /// <summary>
    /// Raised with the hit data on each accepted hit, and again with the exit point when the bullet
    /// crosses a surface.
    /// </summary>
    [System.Serializable] public class ProjectileCastColliderEvent : UnityEvent<RaycastHit> { }
    /// <summary>
    /// Raised with the damage just before it is applied through the helper, and only when the
    /// damage value is above zero.
    /// </summary>
    [System.Serializable] public class ProjectilePassDamage : UnityEvent<vDamage> { }
    
    [HideInInspector]
    public float velocity = 580;
    [Range(1, 10)]
    public float bulletLifeTimer = 3;
    private float bulletTimer = 3;
    /// <summary>
    /// Compared with the distance from startPosition, which moves to each hit point, so this limit
    /// counts from the last hit rather than from the muzzle.
    /// </summary>
    public float distance = 10000; 
    [HideInInspector]
    public float DropOffStart = 8;
    [HideInInspector]
    public float DropOffEnd = 50;
    [HideInInspector]
    public LayerMask hitLayer = -1;

    /// <summary>
    /// Each hit handled through bulletLifeSettings subtracts lostLife. At zero or below the bullet
    /// no longer tries to cross a surface.
    /// </summary>
    public int bulletLife = 100;
    public float forceMultiplier = 1f;
    public bool destroyOnCast = true;
    public bool debug;
    protected Color debugColor = Color.green;
    public vBulletLifeSettings bulletLifeSettings;
    
    public vDamage damage;
    public bool isTurretBullet;
    public ProjectileDestroyEvent onDestroyEvent;
    public ProjectilePassDamage onPassDamage;   
    public ProjectileCastColliderEvent onCastCollider;
    [HideInInspector]
    public bool damageByDistance;
    [HideInInspector]
    public int minDamage;
    [HideInInspector]
    public int maxDamage;
    [HideInInspector]
    public Vector3 startPosition;
    public List<string> ignoreTags;
    public List<string> destroyBulletTags;

    [HideInInspector]
    public Transform shooterTransform;
    protected Vector3 previousPosition;    
    protected Rigidbody _rigidBody;
    private int debugLife;
    /// <summary>
    /// Travel up to the last hit. It is added to distanceFromStart so falloff covers the whole path
    /// even after startPosition is reset.
    /// </summary>
    private float castDist;
    private RaycastHit hitInfo;
    private Transform selfTransform;
    /// <summary>
    /// Offsets along the bullet's right axis: one unit left, centre and one unit right. The three
    /// parallel casts widen the area that can be hit.
    /// </summary>
    private float[] shiftArray = new float[] { -1 , 0, 1};
    private float distanceFromStart;

    void Awake()
    {
        // Cached here because OnEnable reads it. Registration only happens if a BulletController
        // instance already exists at this point.
        selfTransform = transform;
        if (BulletController.Instance)
            BulletController.Instance.AddBulletToList(this);
    }

    protected virtual void OnEnable()
    {
        debugLife = bulletLife;
        if (!_rigidBody)
            _rigidBody = GetComponent<Rigidbody>();
        // Both positions start at the current spot, so the first casts cover only this frame's
        // movement.
        startPosition = selfTransform.position;
        previousPosition = selfTransform.position;        
        bulletTimer = bulletLifeTimer;
    }

    protected virtual void Update()
    {
        bulletTimer -= Time.deltaTime;
        distanceFromStart = Vector3.Distance(startPosition, selfTransform.position);

        // Invoking the event does not end this frame. The casts below still run, so a bullet can
        // hit something in the frame it expires.
        if (distanceFromStart >= distance || bulletTimer <= 0)
            onDestroyEvent.Invoke(this);

        for(int i = 0; i < shiftArray.Length; i++)
        {
            // Each cast ends half a unit ahead of the current position, so surfaces passed between
            // frames are found even at high speed.
            if (Physics.Linecast(previousPosition, selfTransform.position + selfTransform.right * shiftArray[i] + selfTransform.forward * 0.5f, out hitInfo, hitLayer, QueryTriggerInteraction.Ignore))
            {
                // Returning here also skips the previousPosition update at the end of Update.
                if (!hitInfo.collider) return;
                
                float currentDist = distanceFromStart + castDist;

                // A destroy tag raises the event without a break, so the remaining offsets are
                // still cast.
                if (destroyBulletTags.Count > 0 && destroyBulletTags.Contains(hitInfo.collider.gameObject.tag))
                {
                    onDestroyEvent.Invoke(this);
                }
                else if (!ignoreTags.Contains(hitInfo.collider.gameObject.tag))
                {                  
                    onCastCollider.Invoke(hitInfo);                                        
                    damage.damageValue = maxDamage;
                    if (damageByDistance)
                    {
                        float damageAmount = 0;
                        // Example: max 40, min 10, drop-off 8 to 50, currentDist 29. percent =
                        // round(100*21/42) = 50, so the damage is 40 - (int)(30*0.5) = 25. At 50
                        // or beyond, the clamp gives 10.
                        var damageRange = (maxDamage - minDamage);
                        
                        if ((currentDist - DropOffStart) >= 0)
                        {
                            var percent = (int)System.Math.Round((double)(100f * (currentDist - DropOffStart)) / (double)(DropOffEnd - DropOffStart));
                            damageAmount += Mathf.Clamp(percent * 0.01f, 0, 1);
                            damage.damageValue = maxDamage - (int)(damageRange * damageAmount);
                        }
                        else
                            damage.damageValue = maxDamage;
                    }

                    damage.hitPosition = hitInfo.point;
                    damage.receiver = hitInfo.collider.transform;
                    
                    // Zero damage skips the event and the helper, but the push below still runs
                    // and scales with that zero.
                    if (damage.damageValue > 0)
                    {
                        onPassDamage.Invoke(damage);
                        if (damage.sender)
                        {
                            vIMeleeFighter shooter = damage.sender.GetComponent<vIMeleeFighter>();
                            {
                                vIMeeleFighterHelper.ApplyDamage(hitInfo.collider.gameObject, damage, shooter);
                            }
                        }                        
                    }

                    var hitRb = hitInfo.collider.gameObject.GetComponent<Rigidbody>();
                    // Static objects and objects without a Rigidbody get no push. The impulse
                    // follows the bullet's forward direction.
                    if (hitRb && !hitInfo.collider.gameObject.isStatic)
                    {
                        hitRb.AddForce(transform.forward * (float)damage.damageValue * forceMultiplier, ForceMode.Impulse);
                    }
                    
                    // Moves 0.02 past the surface so the next linecast starts beyond it. Resetting
                    // startPosition makes distanceFromStart count from this hit, with castDist
                    // carrying the earlier travel.
                    selfTransform.position = hitInfo.point + selfTransform.forward * 0.02f;
                    startPosition = selfTransform.position;
                    castDist = currentDist;

                    if (debug)
                    {
                        Debug.DrawLine(selfTransform.position, previousPosition, debugColor, 10f);
                    }

                    if (destroyOnCast)
                    {          
                        if (bulletLifeSettings)
                        {
                            var bli = bulletLifeSettings.GetReduceLife(hitInfo.collider.gameObject.tag, hitInfo.collider.gameObject.layer);
                            bulletLife -= bli.lostLife;

                            if (debug)
                            {
                                Debug.DrawRay(hitInfo.point, -selfTransform.forward * 0.1f, Color.red, 10f);
                                Debug.DrawRay(hitInfo.point, selfTransform.right * 0.1f, Color.red, 10f);
                                Debug.DrawRay(hitInfo.point, -selfTransform.right * 0.1f, Color.red, 10f);
                                Debug.DrawRay(hitInfo.point, selfTransform.up * 0.1f, Color.red, 10f);
                                Debug.DrawRay(hitInfo.point, -selfTransform.up * 0.1f, Color.red, 10f);
                            }

                            bool crossHit = false;
                            if (bulletLife > 0)
                            {
                                if (!bli.ricochet)
                                {
                                    // Steps forward 0.01 at a time and takes the first point
                                    // outside the collider's axis-aligned bounds as the exit.
                                    // Because the bounds box can be larger than the mesh, crossing
                                    // may need more than maxThicknessToCross, and the hit then
                                    // counts as not crossed.
                                    for (float j = 0; j <= bli.maxThicknessToCross; j += 0.01f)
                                    {
                                        var pos = selfTransform.position + selfTransform.forward * j;
                                        var bounds = hitInfo.collider.bounds;
                                        if (!bounds.Contains(pos))
                                        {
                                            hitInfo.point = pos;
                                            hitInfo.normal = selfTransform.forward;
                                            onCastCollider.Invoke(hitInfo);
                                            crossHit = true;

                                            break;
                                        }
                                    }
                                }
                            }

                            // Destroy takes effect at the end of the frame, so the damage
                            // reduction, deflection and event below still run.
                            if (!crossHit && !bli.ricochet)
                            {
                                Destroy(gameObject);
                            }

                            // lostDamage is the percent lost, in integer math. For example, 40 with
                            // lostDamage 25 becomes 30.
                            maxDamage -= (maxDamage * bli.lostDamage) / 100;
                            minDamage -= (minDamage * bli.lostDamage) / 100;

                            if (maxDamage < 0)
                                maxDamage = 0;
                            if (minDamage < 0)
                                minDamage = 0;

                            // With int arguments Random.Range excludes the upper bound, so it
                            // returns -1 or 0. The sign is therefore negative or positive with
                            // equal chance.
                            float xRotation = Random.Range(bli.minChangeTrajectory, bli.maxChangeTrajectory) * (Random.Range(-1, 1) < 0 ? -1 : 1);
                            float yRotation = Random.Range(bli.minChangeTrajectory, bli.maxChangeTrajectory) * (Random.Range(-1, 1) < 0 ? -1 : 1);
                            // When the sideways turn exceeds 60 degrees, the vertical turn is
                            // limited to 15 degrees.
                            if (yRotation > 60 || yRotation < -60)
                            {
                                xRotation = Mathf.Clamp(xRotation, -15, 15);
                            }

                            if (xRotation != 0 || yRotation != 0)
                            {
                                // Rotates the current velocity. With ricochet the result is
                                // reversed to head back off the surface. transform.forward follows
                                // it so the next casts and pushes use the new heading.
                                var dir = Quaternion.Euler(xRotation, yRotation, 0) * _rigidBody.velocity;
                                if (dir != Vector3.zero)
                                {                                    
                                    _rigidBody.velocity = dir * (bli.ricochet ? -1 : 1);

                                    transform.forward = dir * (bli.ricochet ? -1 : 1);
                                }
                            }
                            
                            if (debug)
                            {
                                // Remaining life as a share of the life at enable. For example, 60
                                // of 100 is 60 percent, which gives yellow.
                                var percent = (float)bulletLife / (float)debugLife * 100;
                                if (percent > 76)
                                    debugColor = Color.green;
                                else if (percent <= 76 && percent > 51)
                                    debugColor = Color.yellow;
                                else if (percent <= 51 && percent > 26)
                                    debugColor = new Color(1, 0.5f, 0);
                                else
                                    debugColor = Color.red;
                                debugColor.a = 0.5f;
                            }
                        }

                        // Raised after every accepted hit while destroyOnCast is on, whether the
                        // bullet crossed, ricocheted or was destroyed.
                        onDestroyEvent.Invoke(this);
                    }                    
                    // One hit a frame: the other casts still start before this surface.
                    break;
                }
                else
                {
                    // An ignored tag only moves the bullet past the surface without a break, and
                    // the loop continues with the next offset.
                    selfTransform.position = hitInfo.point + selfTransform.forward * 0.02f;                    

                    if (debug)
                    {
                        Debug.DrawLine(selfTransform.position, previousPosition, debugColor, 10f);
                    }
                }
            }
            else if (debug)
            {
                Debug.DrawLine(selfTransform.position, previousPosition, debugColor, 10f);
            }
        }
        
        // Next frame's casts start here, including any small step taken past a hit surface.
        previousPosition = selfTransform.position;
    }
}
