// Replacement for the Invector character-controller asset (characters): a small working
// replacement written from the game's calls. vCharacter carries health and raises onReceiveDamage
// and onDead; the player (vThirdPersonController) has stamina with recovery and moves by the
// Horizontal/Vertical virtual axes; the zombie AI (v_AIController) patrols, chases and attacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityStandardAssets.CrossPlatformInput;

namespace Invector.CharacterController
{
    [Serializable] public class OnDeadEvent : UnityEvent<GameObject> { }
    [Serializable] public class OnReceiveDamage : UnityEvent<vDamage> { }

    public class vCharacter : MonoBehaviour
    {
        public float maxHealth = 100f;
        public float currentHealth;
        public OnDeadEvent onDead = new OnDeadEvent();
        public OnReceiveDamage onReceiveDamage = new OnReceiveDamage();

        public bool isDead => currentHealth <= 0f;
        public Transform selfTransform => transform;
        public Animator animator => GetComponent<Animator>();

        protected virtual void Awake()
        {
            currentHealth = maxHealth;
        }

        /// <summary>Hits on a dead character are ignored; onDead is raised once, when health reaches 0.</summary>
        public virtual void TakeDamage(vDamage damage)
        {
            if (isDead || damage == null) return;
            currentHealth = Mathf.Max(0f, currentHealth - damage.damageValue);
            onReceiveDamage.Invoke(damage);
            if (isDead) onDead.Invoke(gameObject);
        }

        /// <summary>Adds (or with a negative value takes) health within 0..maxHealth; health given back revives.</summary>
        public void ChangeHealth(int value)
        {
            bool wasAlive = !isDead;
            currentHealth = Mathf.Clamp(currentHealth + value, 0f, maxHealth);
            if (wasAlive && isDead) onDead.Invoke(gameObject);
        }
    }

    [Serializable]
    public class vMovementSpeed
    {
        public float walkSpeed = 2f;
        public float runningSpeed = 4.5f;
        public float sprintSpeed = 5.6f;
        public float crouchSpeed = 2f;
    }

    /// <summary>The player: moves on the ground plane by the virtual axes and spends and recovers stamina.</summary>
    public class vThirdPersonController : vCharacter
    {
        public static vThirdPersonController instance;

        public float maxStamina = 200f;
        public float currentStamina;
        /// <summary>Stamina regained per second, after staminaRecoveryDelay seconds without spending.</summary>
        public float staminaRecovery = 10f;
        public float staminaRecoveryDelay = 1f;
        public float speed = 4.5f;
        public vMovementSpeed freeSpeed = new vMovementSpeed();
        /// <summary>The virtual axis of the forward/backward buttons: +1 ahead, -1 back.</summary>
        public string forwardAxisName = "Forward";
        Camera view;

        float lastStamina, recoveryWait;

        /// <summary>Where the character looks: one unit ahead of it.</summary>
        public Vector3 lookPos => transform.position + transform.forward;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            lastStamina = currentStamina = maxStamina;
        }

        public void ChangeStamina(int value)
        {
            currentStamina = Mathf.Clamp(currentStamina + value, 0f, maxStamina);
        }

        void Update()
        {
            if (currentStamina < lastStamina) recoveryWait = staminaRecoveryDelay;
            recoveryWait -= Time.deltaTime;
            if (recoveryWait <= 0f && currentStamina < maxStamina)
                currentStamina = Mathf.Min(maxStamina, currentStamina + staminaRecovery * Time.deltaTime);
            lastStamina = currentStamina;

            // The controller drives its body every frame, so a push from a hit lasts one step.
            var body = GetComponent<Rigidbody>();
            if (body) body.velocity = Vector3.zero;
            if (isDead) return;
            var input = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0f, CrossPlatformInputManager.GetAxis("Vertical"));
            float push = CrossPlatformInputManager.GetAxis(forwardAxisName);
            if (input.sqrMagnitude < 1e-4f)
            {
                // The forward/backward buttons move along the facing, without turning.
                if (push != 0f) transform.position += transform.forward * (push * freeSpeed.runningSpeed * Time.deltaTime);
                return;
            }
            if (input.sqrMagnitude > 1f) input = input.normalized;
            // The stick's up is the camera's facing on the ground, so it stays the screen's up.
            if (!view) view = Camera.main;
            if (view) input = Quaternion.LookRotation(new Vector3(view.transform.forward.x, 0f, view.transform.forward.z)) * input;
            transform.position += input * freeSpeed.runningSpeed * Time.deltaTime;
            transform.rotation = Quaternion.LookRotation(input);
            if (animator) animator.SetFloat("InputMagnitude", input.magnitude);
        }
    }

    /// <summary>Marks a body that falls as a ragdoll; BotDead keeps its physics running while it sinks.</summary>
    public class vRagdoll : MonoBehaviour { }
}

namespace Invector
{
    using Invector.CharacterController;

    public enum InputDevice { MouseKeyboard, Mobile }

    /// <summary>The input settings shared by the controllers.</summary>
    public class vInput
    {
        public static readonly vInput instance = new vInput();
        public InputDevice inputDevice = InputDevice.MouseKeyboard;
    }

    public class vGameController : MonoBehaviour
    {
        public static vGameController instance;
        public UnityEvent OnReloadGame = new UnityEvent();
        vThirdPersonController controller;

        /// <summary>The player controller in the scene.</summary>
        public vThirdPersonController currentController
        {
            get
            {
                if (!controller) controller = vThirdPersonController.instance ? vThirdPersonController.instance : FindObjectOfType<vThirdPersonController>();
                return controller;
            }
        }

        public GameObject currentPlayer => currentController ? currentController.gameObject : null;

        void Awake() { instance = this; }
    }

    public class vWaypoint : MonoBehaviour
    {
        public Vector3 position => transform.position;
    }

    public class vWaypointArea : MonoBehaviour
    {
        public List<vWaypoint> waypoints = new List<vWaypoint>();
        public vWaypoint GetRandomWayPoint() => waypoints.Count > 0 ? waypoints[UnityEngine.Random.Range(0, waypoints.Count)] : null;
    }

    /// <summary>A health bar over a bot's head.</summary>
    public class v_SpriteHealthUpdate : MonoBehaviour
    {
        public UnityEngine.UI.Image healthSlider;
        public float maxHealth = 100f, currentHealth = 100f;

        public void SetParameters(float max, float current)
        {
            maxHealth = max;
            currentHealth = current;
            Show();
        }

        public void Damage(float value)
        {
            currentHealth = Mathf.Max(0f, currentHealth - value);
            Show();
        }

        void Show()
        {
            if (healthSlider && maxHealth > 0f) healthSlider.fillAmount = currentHealth / maxHealth;
        }
    }

    public class v_AIMotor : vCharacter
    {
        public enum AIStates { Idle, PatrolWaypoints, Chase }

        public AIStates currentState = AIStates.PatrolWaypoints;
        [HideInInspector] public Transform target;
        public float maxDetectDistance = 10f;
        public float distanceToLostTarget = 20f;
        public float chaseStopDistance = 1f;
        public float patrolSpeed = 1.5f;
        public float chaseSpeed = 3.5f;
        public float strafeSpeed = 2f;
        public vWaypointArea pathArea;
        public bool randomWaypoints;
        public float minTimeToAttack = 4f;
        public float maxTimeToAttack = 6f;
        public int maxAttackCount = 3;
        public float attackRotationSpeed = 0.5f;

        protected NavMeshAgent agent;
        protected vWaypoint waypoint;

        protected override void Awake()
        {
            base.Awake();
            agent = GetComponent<NavMeshAgent>();
        }

        /// <summary>Stops the agent where it is; patrol picks a new waypoint.</summary>
        public void AgentStopping()
        {
            if (agent) agent.ResetPath();
            waypoint = null;
        }
    }

    /// <summary>
    /// The zombie AI: patrols random waypoints of its pathArea, chases the player inside
    /// maxDetectDistance and drops it beyond distanceToLostTarget, stops at chaseStopDistance and
    /// attacks through its vMeleeManager, resting min..maxTimeToAttack after maxAttackCount attacks.
    /// </summary>
    public class v_AIController : v_AIMotor
    {
        vMeleeManager meleeManager;
        int attackCount;
        float nextAttack;

        protected override void Awake()
        {
            base.Awake();
            meleeManager = GetComponent<vMeleeManager>();
        }

        static float Flat(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, 0f, a.z - b.z).magnitude;

        void Update()
        {
            if (isDead)
            {
                if (agent) agent.isStopped = true;
                return;
            }
            var player = vThirdPersonController.instance;
            if (target == null && player && !player.isDead && player.gameObject.activeInHierarchy
                && Flat(player.transform.position, transform.position) <= maxDetectDistance)
                target = player.transform;
            if (target != null)
            {
                var character = target.GetComponent<vCharacter>();
                if (!target.gameObject.activeInHierarchy || (character && character.isDead)
                    || Flat(target.position, transform.position) > distanceToLostTarget)
                {
                    target = null;
                    currentState = AIStates.PatrolWaypoints;
                }
            }
            if (target != null) Chase();
            else Patrol();
        }

        void Chase()
        {
            currentState = AIStates.Chase;
            float distance = Flat(target.position, transform.position);
            MoveTo(target.position, chaseSpeed, distance > chaseStopDistance);
            vMeleeWeapon weapon = meleeManager ? meleeManager.rightWeapon : null;
            if (weapon == null || distance > Math.Max(weapon.distanceToAttack, chaseStopDistance) || Time.time < nextAttack) return;
            Vector3 look = target.position - transform.position;
            look.y = 0f;
            if (look.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(look);
            meleeManager.Attack();
            attackCount++;
            if (attackCount >= maxAttackCount)
            {
                attackCount = 0;
                nextAttack = Time.time + UnityEngine.Random.Range(minTimeToAttack, maxTimeToAttack);
            }
            else nextAttack = Time.time + weapon.distanceAttackFrequency;
        }

        void Patrol()
        {
            if (currentState == AIStates.Idle || pathArea == null || pathArea.waypoints.Count == 0) return;
            if (waypoint == null || Flat(waypoint.position, transform.position) <= 1f)
            {
                int next = waypoint == null ? 0 : (pathArea.waypoints.IndexOf(waypoint) + 1) % pathArea.waypoints.Count;
                waypoint = randomWaypoints ? pathArea.GetRandomWayPoint() : pathArea.waypoints[next];
            }
            MoveTo(waypoint.position, patrolSpeed, true);
        }

        void MoveTo(Vector3 point, float moveSpeed, bool moving)
        {
            if (agent)
            {
                if (!agent.enabled) agent.enabled = true;
                agent.speed = moveSpeed;
                agent.SetDestination(point);
                agent.isStopped = !moving;
            }
            else if (moving)
            {
                Vector3 to = new Vector3(point.x, transform.position.y, point.z);
                if ((to - transform.position).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(to - transform.position);
                transform.position = Vector3.MoveTowards(transform.position, to, moveSpeed * Time.deltaTime);
            }
            if (animator) animator.SetFloat("InputVertical", moving ? moveSpeed : 0f);
        }
    }

    /// <summary>Locks the nearest living enemy in range when toggled (the lock-on button), and lets it go.</summary>
    public class vLockOn : MonoBehaviour
    {
        [Serializable] public class vLockOnEvent : UnityEvent<Transform> { }

        public float range = 25f;
        public vLockOnEvent onLockOnTarget = new vLockOnEvent();
        public vLockOnEvent onUnLockOnTarget = new vLockOnEvent();
        public Transform currentTarget;

        public void ToggleLockOn()
        {
            if (currentTarget != null) { UnLock(); return; }
            Component nearest = Utils.vTargets.Nearest(transform, range, false);
            if (nearest == null) return;
            currentTarget = nearest.transform;
            onLockOnTarget.Invoke(currentTarget);
        }

        void UnLock()
        {
            Transform old = currentTarget;
            currentTarget = null;
            onUnLockOnTarget.Invoke(old);
        }

        /// <summary>The lock ends when its target dies, goes or leaves the range.</summary>
        void Update()
        {
            if (currentTarget == null && !ReferenceEquals(currentTarget, null)) UnLock();
            else if (currentTarget != null && (!Utils.vTargets.IsAlive(currentTarget.gameObject)
                     || Vector3.Distance(currentTarget.position, transform.position) > range)) UnLock();
        }
    }
}

public class vCharacterStandalone : Invector.CharacterController.vCharacter { }

namespace Invector.CharacterController.TopDownShooter
{
    /// <summary>The top-down shooter input: where the player looks and aims.</summary>
    public class vTopDownShooterInput : MonoBehaviour
    {
        public vThirdPersonController topDownController => GetComponent<vThirdPersonController>();
        public Vector3 aimPosition => transform.position + transform.forward * 50f;
    }
}
