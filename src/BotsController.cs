/*
 * Keeps the zombie and stalker populations topped up around the player during a round. StartRound
 * launches two coroutines that wake every two seconds and count living bots. Missing bots are
 * replaced by reactivating inactive pooled ones, or by instantiating new ones at district spawn
 * points farther than MinBotDistance from the player. Idle zombies that drift beyond
 * MaxBotDistance are moved to dummy points closer to the player. StopBotCoroutine stops both
 * coroutines and destroys every bot. Distances are compared as squares computed in Awake, so
 * changing MinBotDistance or MaxBotDistance at runtime has no effect.
 */
using System;
using UnityEngine;
using Invector;
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;

public class BotsController : MonoBehaviour
{
    // player
    public vThirdPersonController TPC;
    public v_AIController zombiePrefab;
    public EnemyBot[] stalkerPrefab;
    // areas
    public vWaypointArea waypointArea;
    // districts
    public MissionManager missionManager;
    // *******************

    // bots list
    private List<v_AIController> botList = new List<v_AIController>();
    private List<EnemyBot> stalkersList = new List<EnemyBot>();
    // min bot distance
    [Range(15, 100)]
    public float MinBotDistance = 30;
    [Range(50, 150)]
    public float MaxBotDistance = 100;
    private float sqrMinBotDistance;
    private float sqrMaxBotDistance;

    // player detection
    private bool playerDetected;
    public bool isPlayerDetected
    {
        get
        {
            return playerDetected;
        }
    }

    public Transform[] zombieDummies;

    // square squads bots
    [Header("Zombie squads:")]
    [Range(12, 20)]
    public int maxZombie = 20;
    /// <summary>
    /// Awake overwrites this with half of maxZombie, so 20 gives 10.
    /// </summary>
    private int minZombie = 10;

    // square soldiers bots
    private int minStalkers = 3;
    /// <summary>
    /// Each round's stalker target is drawn from minStalkers to maxStalkers inclusive.
    /// </summary>
    private int maxStalkers = 5;
    private int currentStalkers = 5;

    // coroutine
    private Coroutine botZombieCoroutine;
    private Coroutine botStalkerCoroutine;
    /// <summary>
    /// Both coroutines yield this same two-second wait. A WaitForSeconds instance can be yielded
    /// repeatedly.
    /// </summary>
    private YieldInstruction yi = new WaitForSeconds(2f);

    public static BotsController Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;

        minZombie = maxZombie / 2;

        sqrMinBotDistance = MinBotDistance * MinBotDistance;
        sqrMaxBotDistance = MaxBotDistance * MaxBotDistance;
    }

    // add soldier to list
    public void AddBot(ref v_AIController bot)
    {
        // Bots are pooled by reference. A bot already in the list is ignored and does not get its
        // waypoints set again.
        if (!botList.Contains(bot))
        {
            botList.Add(bot);
            SetWaypoint(bot);
        }
    }

    public void SetPlayerAsTarget(v_AIController bot)
    {
        if (bot && TPC)
        {
            // Widens detection to 1.2 times the current distance. At 50 units away both ranges
            // become at least 60. They are only ever raised, never lowered.
            float distance = (TPC.transform.position - bot.transform.position).magnitude * 1.2f;
            bot.target = TPC.transform;

            if (bot.maxDetectDistance < distance)
            {
                bot.maxDetectDistance = distance;
            }

            if (bot.distanceToLostTarget < distance)
            {
                bot.distanceToLostTarget = distance;
            }
        }
    }

    // add waypoints to Soldier
    public void SetWaypoint(v_AIController soldier)
    {
        if (soldier && waypointArea && waypointArea.waypoints.Count > 0)
        {
            soldier.pathArea = waypointArea;
            soldier.randomWaypoints = true;
            // Zombies are also switched into patrol. The stalker overload below only assigns the
            // area.
            soldier.currentState = v_AIMotor.AIStates.PatrolWaypoints;
        }
    }

    // add waypoints to Stalker
    public void SetWaypoint(EnemyBot soldier)
    {
        if (soldier && waypointArea && waypointArea.waypoints.Count > 0)
        {
            soldier.pathArea = waypointArea;
            soldier.randomWaypoints = true;
        }
    }

    public void StartRound()
    {
        if (missionManager)
        {
            // missionManager is required because every spawn point comes from its districts.
            botZombieCoroutine = StartCoroutine(ZombieBotCoroutine());            
            botStalkerCoroutine = StartCoroutine(StalkerBotCoroutine());
        }
    }

    #region Bot Coroutine & Methods

    public void StopBotCoroutine()
    {
        if (botZombieCoroutine != null)
        {
            StopCoroutine(botZombieCoroutine);
            botZombieCoroutine = null;
        }

        if (botStalkerCoroutine != null)
        {
            StopCoroutine(botStalkerCoroutine);
            botStalkerCoroutine = null;
        }

        // Stopping the round also destroys all bots, so the next round starts with empty pools.
        DeactivateAllBots();
    }

    public void DeactivateAllBots()
    {
        int count = botList.Count;

        if (count > 0)
        {
            // Starts one past the last index. The i < Count test skips that index. Destroy is
            // deferred, so the list entries stay valid until Clear.
            for (int i = count; i >= 0; i--)
            {
                if (i < botList.Count && botList[i])
                {
                    Destroy(botList[i].gameObject);
                }
            }
        }

        botList.Clear();

        count = stalkersList.Count;

        if (count > 0)
        {
            for (int i = count; i >= 0; i--)
            {
                if (i < stalkersList.Count && stalkersList[i])
                {
                    Destroy(stalkersList[i].gameObject);
                }
            }
        }

        stalkersList.Clear();
    }

    private IEnumerator ZombieBotCoroutine()
    {
        Transform playerTransform = null;
        int aliveBots = 0;
        // The number of dummy points is read once, when the coroutine starts.
        int zombiePointsNum = zombieDummies.Length;

        // Collects the dummy points taken during this tick, so no two zombies are moved to the
        // same point in one pass.
        List<Transform> capturedPoints = new List<Transform>();

        while (true)
        {
            yield return yi;

            aliveBots = 0;

            if (!TPC && vGameController.instance)
            {
                TPC = vGameController.instance.currentController;
            }

            if (TPC && playerTransform == null)
            {
                playerTransform = TPC.selfTransform;
            }

            capturedPoints.Clear();

            for (int i = 0; i < botList.Count; i++)
            {
                if (botList[i] && !botList[i].isDead)
                {
                    // A zombie that is alive but inactive is switched back on with no target,
                    // stopped, and set to patrol.
                    if (!botList[i].gameObject.activeSelf)
                    {
                        botList[i].gameObject.SetActive(true);
                        botList[i].target = null;
                        botList[i].AgentStopping();
                        botList[i].currentState = v_AIMotor.AIStates.PatrolWaypoints;
                    }

                    aliveBots++;

                    // Only zombies that are not chasing and are at least MaxBotDistance away are
                    // moved. Each one goes to the first free dummy point whose squared distance
                    // lies in [1.5·sqrMin, sqrMax). With 30 and 100 that is roughly 36.7 to 100
                    // units.
                    if (botList[i].currentState != v_AIMotor.AIStates.Chase && playerTransform != null && zombiePointsNum > 0)
                    {
                        Vector3 vecs = botList[i].selfTransform.position - playerTransform.position;

                        if (vecs.sqrMagnitude >= sqrMaxBotDistance)
                        {
                            for (int j = 0; j < zombiePointsNum; j++)
                            {
                                Vector3 vec = zombieDummies[j].position - playerTransform.position;
                                float sqrMagnitude = vec.sqrMagnitude;
                                
                                if (sqrMagnitude >= (sqrMinBotDistance * 1.5f) && sqrMagnitude < sqrMaxBotDistance && !capturedPoints.Contains(zombieDummies[j]))
                                {
                                    botList[i].selfTransform.position = zombieDummies[j].position;
                                    capturedPoints.Add(zombieDummies[j]);
                                    break;
                                }
                            }                            
                        }
                    }
                }
            }

            //spawn normal zombie
            if (aliveBots < maxZombie && TPC && zombiePrefab)
            {                
                // The shortfall is replaced in one tick. With maxZombie 20 and 14 alive, six
                // zombies are reused or created.
                playerTransform = TPC.selfTransform;

                //spawn zombie
                for (int i = 0; i < (maxZombie - aliveBots); i++)
                {
                    float sqrMagnitude = 0;
                    int zombieIndex = -1;
                    // The district is random, and the point inside it is redrawn until it lies
                    // strictly beyond MinBotDistance. So the chosen district needs at least one
                    // such point for this loop to exit.
                    int districtIndex = UnityEngine.Random.Range(0, missionManager.missionDistricts.Length);
                    bool reused = false;

                    do
                    {
                        zombieIndex = UnityEngine.Random.Range(0, missionManager.missionDistricts[districtIndex].ZombiePoints.Length);
                        sqrMagnitude = (playerTransform.position - missionManager.missionDistricts[districtIndex].ZombiePoints[zombieIndex].position).sqrMagnitude;
                    }
                    while (sqrMinBotDistance >= sqrMagnitude);

                    for (int j = 0; j < botList.Count; j++)
                    {
                        // An inactive pooled zombie is reused first, with full health, scattered
                        // up to 2 units on x and z around the point.
                        if (botList[j] && !botList[j].gameObject.activeSelf)
                        {
                            botList[j].currentHealth = botList[j].maxHealth;
                            botList[j].transform.position = missionManager.missionDistricts[districtIndex].ZombiePoints[zombieIndex].position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(-2f, 2f));
                            botList[j].gameObject.SetActive(true);
                            botList[j].target = null;
                            botList[j].AgentStopping();
                            botList[j].currentState = v_AIMotor.AIStates.PatrolWaypoints;                            
                            reused = true;
                            break;
                        }
                    }

                    if (!reused)
                    {
                        // A new zombie is created 0.2 units above the point with a random facing,
                        // then pooled and given waypoints.
                        v_AIController zombie = Instantiate(zombiePrefab, missionManager.missionDistricts[districtIndex].ZombiePoints[zombieIndex].position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0.2f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));

                        if (zombie && !botList.Contains(zombie))
                        {
                            botList.Add(zombie);
                            SetWaypoint(zombie);
                        }
                    }
                }
            }
        }
    }

    private IEnumerator StalkerBotCoroutine()
    {
        // The integer Range excludes its maximum, so the +1 makes the draw 3 to 5.
        currentStalkers = UnityEngine.Random.Range(minStalkers, maxStalkers + 1);
        int aliveBots = 0;

        // At round start only the first currentStalkers pooled stalkers are switched back on.
        for (int i = 0; i < stalkersList.Count; i++)
        {
            if (i >= currentStalkers)
            {
                break;
            }

            if (stalkersList[i] && !stalkersList[i].isDead)
            {
                stalkersList[i].gameObject.SetActive(true);
            }
        }

        while (true)
        {
            yield return yi;

            aliveBots = 0;

            // Every stalker that is not dead counts as alive, whether it is active or not.
            for (int i = 0; i < stalkersList.Count; i++)
            {
                if (stalkersList[i] && !stalkersList[i].isDead)
                {
                    aliveBots++;
                }
            }

            if (aliveBots < currentStalkers)
            {
                // spawn stalkers
                if (!TPC && vGameController.instance)
                {
                    TPC = vGameController.instance.currentController;
                }

                if (TPC && stalkerPrefab.Length > 0)
                {
                    Transform playerTransform = TPC.transform;

                    for (int i = 0; i < currentStalkers - aliveBots; i++)
                    {
                        float sqrMagnitude = 0;
                        int stalkerIndex = -1;
                        int districtIndex = UnityEngine.Random.Range(0, missionManager.missionDistricts.Length);
                        bool reused = false;

                        do
                        {
                            stalkerIndex = UnityEngine.Random.Range(0, missionManager.missionDistricts[districtIndex].StalkerPoints.Length);
                            sqrMagnitude = (playerTransform.position - missionManager.missionDistricts[districtIndex].StalkerPoints[stalkerIndex].position).sqrMagnitude;
                        }
                        while (sqrMinBotDistance >= sqrMagnitude);

                        for (int j = 0; j < stalkersList.Count; j++)
                        {
                            if (stalkersList[j] && !stalkersList[j].gameObject.activeSelf)
                            {
                                // Only health, position and active state are reset on a reused
                                // stalker.
                                stalkersList[j].currentHealth = stalkersList[j].maxHealth;
                                stalkersList[j].transform.position = missionManager.missionDistricts[districtIndex].StalkerPoints[stalkerIndex].position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0, UnityEngine.Random.Range(-2f, 2f));
                                stalkersList[j].gameObject.SetActive(true);
                                reused = true;
                                break;
                            }
                        }

                        if (!reused)
                        {
                            EnemyBot stalker = Instantiate(stalkerPrefab.RandomItem(), missionManager.missionDistricts[districtIndex].StalkerPoints[stalkerIndex].position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0.2f, UnityEngine.Random.Range(-2f, 2f)), Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));

                            if (stalker && !stalkersList.Contains(stalker))
                            {
                                stalkersList.Add(stalker);
                                SetWaypoint(stalker);
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion

    public void PlayerDetected()
    {
        // The flag is never cleared in this class, so only the first call retargets anything.
        // Zombies spawned later are not targeted here.
        if (!playerDetected)
        {
            playerDetected = true;

            if (botList.Count > 0 && TPC)
            {
                foreach (v_AIController item in botList)
                {
                    if (item)
                    {
                        SetPlayerAsTarget(item);
                    }
                }
            }
        }
    }
}
