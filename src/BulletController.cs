/*
 * Pools enemy projectiles. enemyBulletsList records every bullet the pool has seen.
 * accessibleBulletsList holds the inactive ones ready to hand out. A bullet registered through
 * AddBulletToList comes back through its onDestroyEvent, which deactivates it and marks it
 * available. GetBullet hands one out and removes it from the available list.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    [Header("Prefabs:")]
    public vEnemyProjectileControl bulletPrefab;

    [Header("List's:")]
    public List<vEnemyProjectileControl> enemyBulletsList = new List<vEnemyProjectileControl>();
    public List<vEnemyProjectileControl> accessibleBulletsList = new List<vEnemyProjectileControl>();

    private YieldInstruction yi = new WaitForSeconds(0.05f);

    public static BulletController Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    private IEnumerator CreateBullets()
    {
        // Pre-creates 50 bullets, one every 0.05 seconds, so about 2.5 seconds in total. Each goes
        // straight into the available list.
        int bullets = 50;

        while (bullets > 0)
        {
            vEnemyProjectileControl projectile = Instantiate(bulletPrefab);

            if (projectile)
            {
                DestroyBullet(projectile);
            }

            bullets--;
            yield return yi;
        }
    }

    public void DeactivateAllBullets()
    {
        foreach (vEnemyProjectileControl item in enemyBulletsList)
        {
            if (item)
            {
                item.gameObject.SetActive(false);
            }
        }

        // Hiding bullets here does not add them back to the available list.
        foreach (vEnemyProjectileControl item in accessibleBulletsList)
        {
            if (item)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    public void AddBulletToList(vEnemyProjectileControl bullet)
    {
        if (!enemyBulletsList.Contains(bullet))
        {
            enemyBulletsList.Add(bullet);
            // The bullet's destroy event is routed back into the pool instead of ending its life.
            bullet.onDestroyEvent.AddListener(DestroyBullet);
        }
    }

    public void DestroyBullet(vEnemyProjectileControl bullet)
    {
        if (!enemyBulletsList.Contains(bullet))
        {
            enemyBulletsList.Add(bullet);
        }

        bullet.gameObject.SetActive(false);
        accessibleBulletsList.Add(bullet);
    }

    public bool GetBullet(ref vEnemyProjectileControl bullet)
    {
        int count = accessibleBulletsList.Count;

        if (count > 0)
        {
            // Null entries are skipped and left in the list. The first live entry is removed and
            // returned. On false the caller's variable is left unchanged.
            for (int i = 0; i < count; i++)
            {
                if (accessibleBulletsList[i] != null)
                {
                    bullet = accessibleBulletsList[i];
                    accessibleBulletsList.RemoveAt(i);
                    return true;
                }
            }
        }

        return false;
    }
}
