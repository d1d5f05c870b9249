/*
 * Manages bonus pickups. It keeps per-type pools of dropped pickups, places pickups and registered
 * objects on the location, and applies a collected bonus to the player's state. Pickups add
 * themselves to the pools through RegisterBonus. CreateBonus reuses an inactive pooled pickup, or
 * instantiates the type's prefab when that pool is empty. Awake has to run before RegisterBonus or
 * CreateBonus, because it builds the four pool lists and the prefab lookup. SpawnBonuses and
 * DespawnBonuses work as a pair over the placed pickups, and AddBonus credits the reward and
 * raises the UI callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BonusesController : MonoBehaviour
{
    // bonuses
    public Bonus[] BonusPrefab;
    public GameObject NotebookPrefab;
    public Transform[] NotebookSpawnPoints;

    private int deadSoldiers;
    private Dictionary<BonusType, List<Bonus>> bonusesDictionary = new Dictionary<BonusType, List<Bonus>>();
    /// <summary>
    /// Prefab lookup used when a pool list is empty. Only the first prefab of each type in
    /// BonusPrefab is stored.
    /// </summary>
    private Dictionary<BonusType, Bonus> bonusPrefabs = new Dictionary<BonusType, Bonus>();
    /// <summary>
    /// Objects registered here, such as the notebooks created in Awake, are reactivated on every
    /// SpawnBonuses call. Nothing in this class ever removes them from the list.
    /// </summary>
    private List<GameObject> ObjectsList = new List<GameObject>();

    // event
    public Action<string, float> SetEventAction;
    public Action UpdateInterfaceAction;

    // spawn position and rotation
    public BonusesOnLocation[] bonusesArray;
    private List<BonusObject> bonusesOnLocationList = new List<BonusObject>();
    /// <summary>
    /// Drops are placed at a quarter of this vector, so they appear 0.75 units above the given
    /// point.
    /// </summary>
    private Vector3 vecUp = Vector3.up * 3f;

    public static BonusesController Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;

        // If two prefabs share a type, the ContainsKey check keeps the one that comes earlier in
        // the array and ignores the later one.
        for (int i = 0; i < BonusPrefab.Length; i++)
        {
            if (!bonusPrefabs.ContainsKey(BonusPrefab[i].bonusType))
            {
                bonusPrefabs.Add(BonusPrefab[i].bonusType, BonusPrefab[i]);
            }
        }

        // init bonuses dictionary
        bonusesDictionary[BonusType.AMMO] = new List<Bonus>();
        // Together with AMMO, only these four types get pool lists. RegisterBonus and the Vector3
        // CreateBonus index the dictionary directly, so they throw KeyNotFoundException for any
        // other type.
        bonusesDictionary[BonusType.FIRST_AID_KIT] = new List<Bonus>();
        bonusesDictionary[BonusType.MONEY] = new List<Bonus>();
        bonusesDictionary[BonusType.ENERGY_DRINK] = new List<Bonus>();
        
        ///////
        // спавн записок на локации
        if (NotebookSpawnPoints.Length > 0 && NotebookPrefab)
        {
            // One notebook is created per spawn point, once per scene load. The notebooks are
            // registered so that SpawnBonuses can switch them back on in every round.
            for (int i = 0; i < NotebookSpawnPoints.Length; i++)
            {
                RegisterObject(Instantiate(NotebookPrefab, NotebookSpawnPoints[i].position, NotebookSpawnPoints[i].rotation));
            }
        }
    }

    public void RegisterBonus(Bonus bonusObject)
    {
        // The Contains check makes repeat registration harmless. The search is linear in the size
        // of the pool.
        if (!bonusesDictionary[bonusObject.bonusType].Contains(bonusObject))
        {
            bonusesDictionary[bonusObject.bonusType].Add(bonusObject);
        }
    }

    /// <summary>
    /// Hides every pooled drop, which makes each one reusable by CreateBonus. Pickups placed by
    /// SpawnBonuses are not in these pools and are left alone.
    /// </summary>
    public void DeactivateBonuses()
    {
        foreach (BonusType item in bonusesDictionary.Keys)
        {
            for (int i = 0; i < bonusesDictionary[item].Count; i++)
            {
                bonusesDictionary[item][i].gameObject.SetActive(false);
            }
        }
    }

    public void SpawnBonuses()
    {
        // Бонусы в локации
        for (int i = 0; i < bonusesArray.Length; i++)
        {
            // Entries with no prefab or no spawn points are skipped.
            if (bonusesArray[i].bonusPrefab && bonusesArray[i].spawnPoints.Length > 0)
            {
                for (int j = 0; j < bonusesArray[i].spawnPoints.Length; j++)
                {
                    // Each call adds fresh instances. A second SpawnBonuses without a
                    // DespawnBonuses in between places a second copy at every point.
                    bonusesOnLocationList.Add(Instantiate(bonusesArray[i].bonusPrefab, bonusesArray[i].spawnPoints[j].position, bonusesArray[i].spawnPoints[j].rotation));
                }
            }
        }

        ///////
        // объекты на локации
        for (int i = 0; i < ObjectsList.Count; i++)
        {
            // Unity's overloaded bool check skips objects that have already been destroyed.
            if (ObjectsList[i])
            {
                ObjectsList[i].SetActive(true);
            }
        }
    }

    public void RegisterObject(GameObject obj)
    {
        if (!ObjectsList.Contains(obj))
        {
            ObjectsList.Add(obj);
        }
    }

    public void DespawnBonuses()
    {
        // Бонусы в локациях
        int count = bonusesOnLocationList.Count - 1;

        // Destroy only takes effect at the end of the frame. The list is cleared afterwards, so
        // the next spawn starts from empty.
        for (int i = count; i >= 0; i--)
        {
            if (bonusesOnLocationList[i])
            {
                Destroy(bonusesOnLocationList[i].gameObject);
            }
        }

        bonusesOnLocationList.Clear();
    }

    public void DeadSoldierBonus(Vector3 pos)
    {
        // The counter is never reset in this class, so its parity carries over between rounds.
        // First kill: 1, nothing drops. Second kill: 2, ammo drops.
        deadSoldiers++;

        if (deadSoldiers % 2 == 0)
        {
            // The amount comes from the CAGE_BONUS parameter, and the int cast truncates it (2.9
            // becomes 2). Without ParamsLoader the amount is 1.
            CreateBonus(BonusType.AMMO, !ParamsLoader.Instance ? 1 : (int)ParamsLoader.Instance.ParamsStats["CAGE_BONUS"], pos);
        }
    }

    public void DeadSoldierBonus(Transform trans, MobType type)
    {
        // The float Range includes both ends. Stalker: below 0.7 nothing (70%), 0.7–0.85 energy
        // drink (15%), 0.85–0.95 ammo (10%), otherwise first-aid kit (about 5%). Zombie: below
        // 0.85 nothing, 0.85–0.95 energy drink, otherwise first-aid kit.
        float rand = UnityEngine.Random.Range(0f, 1f);

        switch (type)
        {
            case MobType.STALKER:
                if (rand >= 0.7f && rand < 0.85f)
                {
                    CreateBonus(BonusType.ENERGY_DRINK, 1, trans);
                }
                else if (rand >= 0.85f && rand < 0.95f)
                {
                    CreateBonus(BonusType.AMMO, 1, trans);
                }
                else if (rand >= 0.95f)
                {
                    CreateBonus(BonusType.FIRST_AID_KIT, 1, trans);
                }
                break;

            case MobType.ZOMBIE:
                if (rand >= 0.85f && rand < 0.95f)
                {
                    CreateBonus(BonusType.ENERGY_DRINK, 1, trans);
                }
                else if (rand >= 0.95f)
                {
                    CreateBonus(BonusType.FIRST_AID_KIT, 1, trans);
                }
                break;

            // ANOTHER, and any type without a case, drops nothing.
            case MobType.ANOTHER:
                break;
        }
    }

    public void CreateBonus(BonusType neededType, int nums, Transform trans)
    {
        // The first inactive pooled bonus is reused at trans, unparented so it outlasts a body that
        // is destroyed. If every pooled one is active, nothing drops. A new one is created only
        // when the pool list is empty, and it is not added to the pool.
        if (bonusesDictionary.ContainsKey(neededType) && bonusesDictionary[neededType].Count > 0)
        {
            for (int i = 0; i < bonusesDictionary[neededType].Count; i++)
            {
                if (bonusesDictionary[neededType][i] && !bonusesDictionary[neededType][i].gameObject.activeSelf)
                {
                    bonusesDictionary[neededType][i].ActivateBonus(trans.position + vecUp * 0.25f, nums, 30f);
                    bonusesDictionary[neededType][i].transform.SetParent(null);
                    break;
                }
            }
        }
        else if (bonusPrefabs.ContainsKey(neededType))
        {
            Bonus bonusObj = Instantiate(bonusPrefabs[neededType], trans.position + vecUp * 0.25f, Quaternion.identity);
            bonusObj.ActivateBonus(trans.position + vecUp * 0.25f, nums, 30f);
        }
    }

    /// <summary>
    /// Same selection as the Transform overload, but it takes a raw point and does not change the
    /// reused pickup's parent.
    /// </summary>
    public void CreateBonus(BonusType neededType, int nums, Vector3 point)
    {
        if (bonusesDictionary[neededType].Count > 0)
        {
            for (int i = 0; i < bonusesDictionary[neededType].Count; i++)
            {
                if (bonusesDictionary[neededType][i] && !bonusesDictionary[neededType][i].gameObject.activeSelf)
                {
                    bonusesDictionary[neededType][i].ActivateBonus(point + vecUp * 0.25f, nums, 30f);
                    break;
                }
            }
        }
        else if (bonusPrefabs.ContainsKey(neededType))
        {
            Bonus bonusObj = Instantiate(bonusPrefabs[neededType], point + vecUp * 0.25f, Quaternion.identity);
            bonusObj.ActivateBonus(point + vecUp * 0.25f, nums, 30f);
        }
    }

    /// <summary>
    /// value is read only for MONEY. Ammo always adds exactly one cage. Each branch does nothing
    /// when the singleton it needs is absent.
    /// </summary>
    public void AddBonus(BonusType type, int value = 1)
    {
        switch (type)
        {
            case BonusType.AMMO:
                if (PlayerWeaponController.Instance)
                {
                    PlayerWeaponController.Instance.AddOneAmmoCage();

                    if (SetEventAction != null)
                        SetEventAction("+1 ammo cage", 2f);

                    if (UpdateInterfaceAction != null)
                        UpdateInterfaceAction();
                }
                break;

            case BonusType.MONEY:
                if (MoneyController.Instance)
                {
                    MoneyController.Instance.AddMissionMoney(value);

                    // Unlike the other bonuses, money raises no UpdateInterfaceAction.
                    if (SetEventAction != null)
                        SetEventAction("+" + value + " coins", 2f);
                }
                break;

            case BonusType.FIRST_AID_KIT:
                // The count is capped at FIRST_AID_KIT_MAX. At the cap nothing is added and no
                // message is sent. The energy drink case below uses the same rule.
                if (SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.FIRST_AID_KIT < SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX)
                {
                    SaveManager.Instance.saveCell.FIRST_AID_KIT++;

                    if (SetEventAction != null)
                        SetEventAction("+1 first-aid kit", 2f);

                    if (UpdateInterfaceAction != null)
                        UpdateInterfaceAction();
                }
                break;

            case BonusType.ENERGY_DRINK:
                if (SaveManager.Instance && SaveManager.Instance.saveCell && SaveManager.Instance.saveCell.ENERGY_DRINK < SaveManager.Instance.saveCell.ENERGY_DRINK_MAX)
                {
                    SaveManager.Instance.saveCell.ENERGY_DRINK++;

                    if (SetEventAction != null)
                        SetEventAction("+1 energy drink", 2f);

                    if (UpdateInterfaceAction != null)
                        UpdateInterfaceAction();
                }
                break;
        }
    }
}
