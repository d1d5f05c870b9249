/*
 * Loads mob stats from a cloud sheet into a dictionary keyed by weapon type and records the
 * highest speed among them. The singleton is either found in the scene or created on first access,
 * and it persists across scene loads. Init runs in Awake. The building and turret dictionaries are
 * not filled anywhere in this class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MobCloudData
{
    public string Name;
    public MobWeaponType Type;
    public float Health;
    public float Damage;
    public float Speed;
    public float FireRate;
    public float Scatter;
    public int BulletsInShot;    
    public float HealthSpeedRate;
    public float DamageSpeedRate;
    public float Distance;
}

[Serializable]
public class BuildingsCloudData
{
    public string Name;
    public BuildingType Type;
    public float Health;
    public float Damage;
    public float FireDistance;
    public float FireRate;
    public float SpeedRotate;
    public float BulletSpeed;
    public float SoldierCreateSpeed;
}

[Serializable]
public class TurretsCloudData
{
    public string Name;
    public float Health;
    public float Damage;
    public float FireDistance;
    public float FireRate;
    public float SpeedRotate;
    public float BulletSpeed;
    public float SoldierCreateSpeed;
}

public class BotsStatsLoader : MonoBehaviour
{
    // singleton
    private static BotsStatsLoader _instance;

    [HideInInspector]
    public float MaxSpeed;

    // sheets
    [Header("Sheets:")]
    public string mobSheetName = "mobs";

    // mobs
    public Dictionary<MobWeaponType, MobCloudData> mobsStats = new Dictionary<MobWeaponType, MobCloudData>();

    // buildings
    public Dictionary<BuildingType, BuildingsCloudData> buildingStats = new Dictionary<BuildingType, BuildingsCloudData>();

    // turrets
    public Dictionary<string, TurretsCloudData> turretsStats = new Dictionary<string, TurretsCloudData>();

    // получаем экземпляр одиночки
    public static BotsStatsLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                // The lookup order is the cached instance, then a search of the scene, then a new
                // object. AddComponent runs Awake at once, which loads the stats.
                _instance = GameObject.FindObjectOfType<BotsStatsLoader>();

                if (_instance == null)
                {
                    GameObject loaderObject = new GameObject("BotsStatsLoader");
                    _instance = loaderObject.AddComponent<BotsStatsLoader>();
                    DontDestroyOnLoad(loaderObject);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        Init();
        DontDestroyOnLoad(this);
    }  

    public void Init()
    {
        // A name that is empty or only whitespace skips loading.
        mobSheetName = mobSheetName.Trim();
        
        if (mobSheetName.Length > 0)
        {
            MobCloudData[] mobs = LANRIDORCloud.ReadSheet<MobCloudData>(GBNHZinit.CloudBalanceId, mobSheetName);

            if (mobs != null && mobs.Length > 0)
            {
                for (int i = 0; i < mobs.Length; i++)
                {
                    // MaxSpeed starts at 0, so a negative speed never raises it.
                    if (mobs[i].Speed > MaxSpeed)
                        MaxSpeed = mobs[i].Speed;

                    // Dictionary.Add throws on a duplicate key. Two rows with the same Type
                    // therefore stop the loading, and so would a second Init after stats are
                    // loaded.
                    mobsStats.Add(mobs[i].Type, mobs[i]);
                }
            }
        }
    }

}
