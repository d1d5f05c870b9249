/*
 * Chooses a character's look when it wakes. If the object has a vThirdPersonController, the
 * material set comes from the saved skins; otherwise it is random. A random model from modelsList
 * is shown, and its StalkerWeapon and StalkerBody values are passed to an EnemyBot on the same
 * object. A random weapon from weaponsList is enabled. Model and material choice share the
 * currentMeshNumber field.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomizeModel : MonoBehaviour
{
    public List<Meshes> materialsList;
    public List<GameObject> modelsList;
    public List<BotShootWeapon> weaponsList;

    /// <summary>
    /// Cached from materialsList in Awake. The mesh methods bound their checks by this value, not
    /// by the live list.
    /// </summary>
    private int count;

    /// <summary>
    /// Starts at -1 before any choice. SetRandomModel and the mesh methods both write it, so the
    /// last one called wins.
    /// </summary>
    private int currentMeshNumber = -1;
    private int currentWeaponNumber = -1;

    public bool isModelsDelete;

    void Awake()
    {
        count = materialsList.Count;
        if (count > 0)
        {
            if (GetComponent<Invector.CharacterController.vThirdPersonController>())
            {
                SetMeshFromSave();
            }
            else
            {
                SetRandomMesh();
            }
        }
        if (modelsList.Count > 0)
        {
            SetRandomModel();
        }
        if (weaponsList.Count > 0)
        {
            SetRandomWeapon();
        }
    }

    public void SetRandomModel()
    {
        // The integer Random.Range excludes its upper bound, so three models yield 0, 1 or 2.
        currentMeshNumber = UnityEngine.Random.Range(0, modelsList.Count);
        for (int i = 0; i < modelsList.Count; i++)
        {
            modelsList[i].SetActive(i == currentMeshNumber);
            if (i == currentMeshNumber)
            {
                // Only the chosen model is searched, and its children supply the weapon id, avatar
                // and body id.
                StalkerWeapon weapon = modelsList[i].GetComponentInChildren<StalkerWeapon>();
                StalkerBody body = modelsList[i].GetComponentInChildren<StalkerBody>();

                EnemyBot enemyAI = GetComponent<EnemyBot>();
                if (enemyAI)
                {
                    if (weapon)
                    {
                        enemyAI.SetWeaponUpperBody(weapon.UpperBody_ID);
                    }
                    if (body)
                    {
                        if (body.avatar)
                        {
                            enemyAI.SetAvatar(body.avatar);
                        }
                        enemyAI.SetBody(body.BodyID);
                    }
                }
            }
            else if (isModelsDelete)
            {
                // With isModelsDelete set, models that were not chosen are destroyed instead of
                // only hidden.
                Destroy(modelsList[i]);
            }
        }
    }

    public void SetRandomWeapon()
    {
        int count = weaponsList.Count;
        currentWeaponNumber = UnityEngine.Random.Range(0, count);
        for (int i = 0; i < count; i++)
        {
            weaponsList[i].gameObject.SetActive(i == currentWeaponNumber);
        }
    }

    public void SetMeshFromSave()
    {
        if (SaveManager.Instance && SaveManager.Instance.saveCell)
        {
            // Picks the first skin whose saved value is 2. For Skins {1, 0, 2} that gives 2. When
            // no entry is 2, item stays 0 and the first material set is used.
            int item = 0;
            for (int i = 0; i < SaveManager.Instance.saveCell.Skins.Length; i++)
            {
                if (SaveManager.Instance.saveCell.Skins[i] == 2)
                {
                    item = i;
                    break;
                }
            }
            if (item >= 0 && item < materialsList.Count)
            {
                SetMesh(item);
            }
        }
    }

    public void SetRandomMesh()
    {
        if (count == 0)
        {
            return;
        }
        currentMeshNumber = UnityEngine.Random.Range(0, count);
        SetModelMesh();
    }

    public void SetMesh(int num)
    {
        // An empty list or an out-of-range index leaves the current selection unchanged.
        if (count == 0 || num >= count || num < 0)
        {
            return;
        }
        currentMeshNumber = num;
        SetModelMesh();
    }

    void SetModelMesh()
    {
        // Renderers of unchosen sets are hidden first. A renderer that also belongs to the chosen
        // set is then switched back on by the second loop.
        for (int i = 0; i < count; i++)
        {
            bool isActiveMesh = i == currentMeshNumber;
            if (!isActiveMesh)
                for (int j = 0; j < materialsList[i].meshesArray.Length; j++)
                {
                    materialsList[i].meshesArray[j].renderer.gameObject.SetActive(false);
                }
        }

        for (int j = 0; j < materialsList[currentMeshNumber].meshesArray.Length; j++)
        {
            materialsList[currentMeshNumber].meshesArray[j].renderer.gameObject.SetActive(true);
            // Assigning sharedMaterial applies the set's material asset directly, without making a
            // per-renderer instance.
            materialsList[currentMeshNumber].meshesArray[j].renderer.sharedMaterial = materialsList[currentMeshNumber].meshesArray[j].material;
        }
    }
}
