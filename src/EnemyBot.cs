/*
 * A melee enemy run by one polling coroutine. CheckDistance wakes once a second, measures the
 * squared distance to the player found through vThirdPersonController.instance, and chooses to
 * attack, chase, or patrol random waypoints of a vWaypointArea. Awake caches components and
 * squared thresholds and copies body and weapon setup from child components into animator
 * parameters. OnEnable starts the loop through SetWeapon. The shared fields attackRange,
 * isPlayerTarget and target record the current mode. OnReceiveAttack lowers health and, at zero,
 * stops both coroutines; the fighter interface members give fixed false or null answers or do
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Invector;
using Invector.EventSystems;
using Invector.CharacterController;
using UnityEngine.AI;

public class EnemyBot : MonoBehaviour, vIMeleeFighter, vIAttackReceiver
{
	[HideInInspector]
	public NavMeshAgent agent;
	private Animator animator;
	private float move;
	private float timer;
	private vMeleeManager meleeManager;
	private  Transform playerTransform;
	[HideInInspector]
	public Transform selfTransform;

	public vWaypointArea pathArea;

	public bool randomWaypoints = false;
	private bool isPlayerTarget;

	/// <summary>
	/// Holds -1 while no attack variant is chosen; during an attack it holds 0 or 1. Together with
	/// isPlayerTarget being false, -1 is what lets the patrol branch run.
	/// </summary>
	private int attackRange = -1;

	/// <summary>
	/// Kept squared so it can be compared straight against sqrMagnitude with no square root.
	/// SetWeapon overwrites it from the right weapon's distanceToAttack.
	/// </summary>
	[HideInInspector]
	public float attackDistSqr = 1.0f;
	private float attackDist = 1.0f;

	public Transform GetTransform
	{
		get{return transform;}
	}

	[Header("Player check distance: ")]
	[Range(10.0f,150.0f)]
	public float playerDistance = 50.0f;
	/// <summary>
	/// Awake recomputes this from the inspector value. The initializer only matches the default of
	/// 50.
	/// </summary>
	private float playerDistanceSqr = 2500.0f;

	[Header("Player lost distance: ")]
	[Range(10.0f,150.0f)]
	public float playerLostDistance = 50.0f;
	/// <summary>
	/// When this is larger than playerDistanceSqr, distances between the two thresholds hit no
	/// branch. For example, with check 50 and lost 80, a player 60 units away (3600) leaves a
	/// chasing bot heading to its last destination.
	/// </summary>
	private float playerLostDistanceSqr = 2500.0f;

	public float BodyID;
	public float UpperBody_ID = 2;

	[Header("Rotate speed: ")]
	[Range(0.1f,20.0f)]
	public float rotateSpeed = 10.0f;

	public float maxHealth = 50.0f;
	public float currentHealth = 50.0f;

	/// <summary>
	/// The squared radius at which a waypoint counts as reached.
	/// </summary>
	private float sqrDistanceToWaypoint = 1.0f;
	/// <summary>
	/// yi is the period of the decision loop. yiAttack is how long the weapons deal damage in each
	/// attack cycle.
	/// </summary>
	private YieldInstruction yi = new WaitForSeconds(1.0f);
	private YieldInstruction yiAttack = new WaitForSeconds(2.0f);
	public bool isDead = false;
	private bool isSignToReload;

	public float attackRotationSpeed = 0.5f;

	/// <summary>
	/// Null when the bot is not turning. The attack path starts the coroutine only if this is null,
	/// and GoToPlayer stops it and clears it, so at most one runs through these paths.
	/// </summary>
	private Coroutine rotateCoroutine;

	private Vector3 nextTargetPos;

	private void Awake()
	{
		playerDistanceSqr = playerDistance * playerDistance;
		playerLostDistanceSqr = playerLostDistance * playerLostDistance;
		currentHealth = maxHealth;

		agent = GetComponent<NavMeshAgent>();
		if(agent)
		{
			// The 1.1 factor widens the squared agent radius. For example, radius 0.5 gives 0.275,
			// which is raised to 1.0, so a waypoint counts as reached within 1 unit.
			sqrDistanceToWaypoint = agent.radius * agent.radius * 1.1f;
			if(sqrDistanceToWaypoint < 1.0f)
				sqrDistanceToWaypoint = 1.0f;
		}
		animator = GetComponent<Animator>();
		selfTransform = transform;
		meleeManager = GetComponent<vMeleeManager>();
		spriteHealth = GetComponentInChildren<v_SpriteHealthUpdate>();

		// Child components supply the setup: the weapon's UpperBody_ID and the body's avatar and
		// BodyID are pushed into the animator.
		StalkerWeapon weap = GetComponentInChildren<StalkerWeapon>();
		StalkerBody body = GetComponentInChildren<StalkerBody>();

		if(weap)
			SetWeaponUpperBody(weap.UpperBody_ID);
		
		if(body)
		{
			if(body.avatar)
				SetAvatar(body.avatar);
			SetBody(body.BodyID);
		}
	}

	private void OnEnable()
	{
		SetWeapon();
	}

	public void SetWeaponUpperBody(float id)
	{
		if(animator)
		{
			UpperBody_ID = id;
			animator.SetFloat("UpperBody_ID", id);
		}
	}
	public void SetBody(float id)
	{
		if(animator)
		{
			BodyID = id;
			animator.SetFloat("BodyID", id);
		}
	}
	public void SetAvatar(Avatar enemyAvatar)
	{
		if(animator && enemyAvatar)
		{
			animator.avatar = enemyAvatar;
		}
	}

	public void Rebind()
	{
		if(animator)
		{
			animator.Rebind();
		}
	}

	/// <summary>
	/// Runs only when both meleeManager and animator exist; otherwise the loop is never started.
	/// Any running loop is stopped before a new one starts, so calling this again does not stack
	/// loops.
	/// </summary>
	public void SetWeapon()
	{

		if(meleeManager && animator)
		{
			if(meleeManager.rightWeapon)
			{
				attackDist = meleeManager.rightWeapon.distanceToAttack;
				attackDistSqr = attackDist * attackDist;
			}

			if(botCoroutine != null)
				StopCoroutine(botCoroutine);
			botCoroutine = StartCoroutine(CheckDistance());
		}
	}

	/// <summary>
	/// The new wait object is used at the next attack yield; an attack already waiting keeps the
	/// old duration.
	/// </summary>
	public void SetWeaponAttackPause(float timeBetweenAttack)
	{
		yiAttack = new WaitForSeconds(timeBetweenAttack);
	}

	/// <summary>
	/// Sets health and max health together and resizes the health sprite to match.
	/// </summary>
	public void SetStartHealthParameters(float maxHP)
	{
		currentHealth = maxHealth = maxHP;

		if(spriteHealth) spriteHealth.SetParameters(maxHealth, currentHealth);
	}

	private Coroutine botCoroutine;

	/// <summary>
	/// Each pass makes one decision and then waits yi. An attack pass also waits yiAttack, so it
	/// lasts about three seconds by default.
	/// </summary>
	private IEnumerator CheckDistance()
	{
		if(pathArea)
			waypoint = pathArea.GetRandomWayPoint();

		do
		{

			if(agent)
			{
				// The player is found lazily, and the death listener is added at the same moment
				// the player is first found.
				if(playerTransform == null && vThirdPersonController.instance)
				{
					playerTransform = vThirdPersonController.instance.transform;
					vThirdPersonController.instance.onDead.AddListener(PlayerDeath);
				}



				if(playerTransform)
				{

					Vector3 point = playerTransform.position - selfTransform.position;
					float playerDist = point.sqrMagnitude;

					// Attacking needs both range and line of sight. The linecast runs from one
					// unit in front of and above the bot to one unit above the player. If a
					// Player-tagged collider is hit first, the bot attacks; any other hit makes it
					// chase. No hit changes nothing this tick.
					if(playerDist < attackDistSqr)
					{
						RaycastHit hit;
						if (Physics.Linecast(selfTransform.position + selfTransform.forward + selfTransform.up, playerTransform.position + playerTransform.up, out hit)) 
						{
							if (hit.collider != null) 
							{

								if (hit.collider.CompareTag("Player"))  
								{
									// The agent is disabled so the bot holds still while
									// attacking. GoToPlayer, PlayerDeath, losing the player, or
									// patrolling re-enable it.
									agent.enabled = false;
									animator.SetFloat("move", 0.0f);
									animator.SetBool("attack", true);

									// The attack variant is picked once per engagement; it is
									// reset to -1 whenever the bot chases or loses the player.
									if(attackRange == -1)
									{
										attackRange = UnityEngine.Random.Range(0,2);
										animator.SetFloat("attackRange", attackRange);
									}
									if(rotateCoroutine == null)
										rotateCoroutine = StartCoroutine(RotateToPlayer());
									// The weapons can deal damage only between these two calls,
									// for the yiAttack duration.
									SetWeapons(true);
									yield return yiAttack;
									SetWeapons(false);
									animator.SetBool("attack", false);

								}
								else
								{
									GoToPlayer();
								}
							}
							else
								GoToPlayer();
						}
					}
					else
					if(playerDist <= playerDistanceSqr)
					{
						GoToPlayer();

					}
					else
					if(playerDist >= playerLostDistanceSqr)
					{
						if(!agent.isActiveAndEnabled)
							agent.enabled = true;
						
						isPlayerTarget = false;

						attackRange = -1;
					}
				}
				else
				{
					isPlayerTarget = false;
					attackRange = -1;
				}
					

				// This branch is skipped while an attack variant is set, so a bot that has
				// attacked does not patrol until it chases or loses the player.
				if(attackRange == -1 && !isPlayerTarget)
				{
					if(waypoint)
					{
						animator.SetBool("attack", false);
						animator.SetFloat("move", 0.75f);

						// On arrival the next waypoint is picked at random, and it can be the same
						// waypoint again.
						if ((selfTransform.position - waypoint.position).sqrMagnitude <= sqrDistanceToWaypoint)
							waypoint = pathArea.waypoints[UnityEngine.Random.Range(0,pathArea.waypoints.Count)];

						target = waypoint.transform;

						agent.SetDestination(waypoint.position);

						if(!agent.isActiveAndEnabled)
							agent.enabled = true;
					}
					else
					{

						animator.SetBool("attack", false);
						animator.SetFloat("move", 0.0f);

						// With no current waypoint the bot stands still this tick and, if an area
						// exists, picks a random waypoint to start walking to.
						if(pathArea)
						{
							waypoint = pathArea.waypoints[UnityEngine.Random.Range(0,pathArea.waypoints.Count)]; 
							agent.SetDestination(waypoint.position);
							target = waypoint.transform;
							if(agent.isStopped)
								agent.isStopped = false;
						}
					}
				}
			}
			// The health check runs after each wait, so a bot killed mid-wait exits on its next
			// pass unless OnReceiveAttack has already stopped the loop.
			yield return yi;
		}while(currentHealth > 0.0f);
	}
	/// <summary>
	/// Called only after playerTransform has been confirmed. It stops the rotation coroutine
	/// because the agent steers the bot while chasing.
	/// </summary>
	private void GoToPlayer()
	{
		if(!agent.isActiveAndEnabled)
			agent.enabled = true;

		agent.SetDestination(playerTransform.position);
		attackRange = -1;
		animator.SetBool("attack", false);
		animator.SetFloat("move", 0.75f);
		isPlayerTarget = true;
		target = playerTransform;

		if(rotateCoroutine != null)
		{
			StopCoroutine(rotateCoroutine);
			rotateCoroutine = null;
		}


	}

	private void OnDestroy()
	{
		// The player outlives its bots, so the death listener goes with the bot.
		if(playerTransform && vThirdPersonController.instance)
			vThirdPersonController.instance.onDead.RemoveListener(PlayerDeath);
	}

	/// <summary>
	/// Clears the chase and attack state so the patrol branch can run on the next tick, unless the
	/// distance checks pick the player again.
	/// </summary>
	private void PlayerDeath(GameObject obj)
	{
		if(!agent.isActiveAndEnabled)
			agent.enabled = true;

		isPlayerTarget = false;

		attackRange = -1;
	}

	/// <summary>
	/// Each frame, Lerp moves the bot deltaTime times rotateSpeed of the remaining turn. At 60 fps
	/// and speed 10 that is about 0.17 of the turn per frame. The loop runs until it is stopped or
	/// the player is destroyed.
	/// </summary>
	private IEnumerator RotateToPlayer()
	{

		while (playerTransform != null)
		{
			yield return 0;
			if(playerTransform)
			{
				Quaternion neededRotation = Quaternion.LookRotation(playerTransform.position - selfTransform.position);
				selfTransform.rotation = Quaternion.Lerp(selfTransform.rotation, neededRotation, Time.deltaTime * rotateSpeed);
			}
		}
	}

	/// <summary>
	/// Toggles damage on both hands. onUseWeapon fires only when damage is switched on, once per
	/// attack.
	/// </summary>
	private void SetWeapons(bool isActive)
	{
		if(meleeManager.rightWeapon)
		{
			meleeManager.rightWeapon.SetActiveDamage(isActive);
			if(isActive)
				meleeManager.rightWeapon.onUseWeapon.Invoke();
		}
		if(meleeManager.leftWeapon)
		{
			meleeManager.leftWeapon.SetActiveDamage(isActive);
			if(isActive)
				meleeManager.leftWeapon.onUseWeapon.Invoke();
		}
	}

	#region vIMeleeFighter

	public bool isBlocking
	{
		get{ return false; }
	}

	public bool isAttacking
	{
		get{ return false; }
	}

	public bool isArmed
	{
		get{ return false; }
	}

	public vCharacter character
	{
		get {return null; }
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

	#endregion

   
	/// <summary>
	/// Invoked once, when health first drops to zero or below.
	/// </summary>
	public System.Action<GameObject> onDead;

	public System.Action<vDamage> onReceiveDamage;


	[HideInInspector]
	public Transform target;
	private vWaypoint waypoint;

	private v_SpriteHealthUpdate spriteHealth;



	/// <summary>
	/// Hits after death are ignored, as are null damage objects.
	/// </summary>
	public void OnReceiveAttack(vDamage damage, vIMeleeFighter attacker)
	{
		
		if(isDead)
			return;
		
		if(damage != null)
		{
			currentHealth -= damage.damageValue;

			if(spriteHealth)
				spriteHealth.Damage(damage.damageValue);

			if(onReceiveDamage != null)
			{
				onReceiveDamage(damage);
			}

			// On death the bot plays the death trigger, switches off weapon damage, and disables
			// the agent. It then raises onDead and stops both coroutines, so the bot takes no
			// further decisions.
			if(currentHealth <= 0.0f)
			{
				isDead = true;

				animator.SetTrigger("death");
				SetWeapons(false);
				agent.enabled = false;
				if(onDead != null)
					onDead(this.gameObject);

				if(botCoroutine != null)
					StopCoroutine(botCoroutine);
				
				if(rotateCoroutine != null)
					StopCoroutine(rotateCoroutine);
			}
			else
			{
				
				// A hit from an Enemy-tagged sender while the bot is not targeting the player
				// sends it back to patrol toward a new random waypoint instead of retaliating.
				bool isEnemy = damage.sender.gameObject.CompareTag("Enemy");
				if(isEnemy && target != playerTransform)
				{
					isPlayerTarget = false;

					attackRange = -1;
					if(pathArea)
					{
						waypoint = pathArea.waypoints[UnityEngine.Random.Range(0,pathArea.waypoints.Count)]; 
						agent.SetDestination(waypoint.position);
						target = waypoint.transform;
					}

					if(agent.isStopped)
						agent.isStopped = false;

					animator.SetBool("attack", false);
					animator.SetFloat("move", 0.75f);
					SetWeapons(false);
				}

			}

		}

		
	}

	#region vIMeleeFighter

	Transform vIMeleeFighter.transform
	{
		get{return transform;}
	}

	GameObject vIMeleeFighter.gameObject
	{
		get{return gameObject;}
	}

	#endregion
}
