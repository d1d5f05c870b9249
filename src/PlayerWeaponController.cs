/*
 * Runs the player's weapons for a mission. Init waits until the weapon shop signals it is ready.
 * It then builds a table keyed by item ID from the Weapons array, copies shop stats onto each
 * ranged weapon and hides every prefab. ChangeWeaponForMission reads the save to find the weapons
 * marked state 2, fills the ranged and melee slots, shows a starting weapon and fills the shooter
 * manager's ammo reserve from the saved packs. NextWeapon and ChangeWeapon swap the active weapon
 * after banking any partly used clip, and StartShooting/StopShooting run coroutines that fire or
 * swing repeatedly. Ammo packs and cages live in SaveManager's save cell, and each change to them
 * is followed by SaveData().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Invector;
using Invector.CharacterController;
using UnityEngine;

public class PlayerWeaponController : MonoBehaviour
{

    /// <summary>
    /// Elsewhere this array is indexed by item ID (Weapons[weaponID], Weapons[selectedID]), so each
    /// entry's position is expected to equal its itemID.
    /// </summary>
    public PlayerWeaponData[] Weapons;

    /// <summary>
    /// Keyed by itemID and filled only in Init, for entries that have a WeaponPrefab;
    /// Dictionary.Add throws if two entries share an itemID.
    /// </summary>
    private Dictionary<int, WeaponAndAmmo> weaponsDictionary = new Dictionary<int, WeaponAndAmmo>();
    /// <summary>
    /// Item IDs of the weapons whose saved state is 2, in ascending order, rebuilt by
    /// ChangeWeaponForMission. currentWeapon is an index into this list, while weaponID holds the
    /// item ID itself.
    /// </summary>
    private List<int> weaponsForMissionList = new List<int>();

    private vThirdPersonController tpc;
    public WeaponShop weaponShop;

    private int currentWeapon = 0;
    private int weaponID = 0;
    public static PlayerWeaponController Instance { get; private set; }
    private vShooterManager shooterManager;
    private vMeleeManager meleeManager;
    /// <summary>
    /// Set for one second by WeaponChanged; NextWeapon does nothing while it is true.
    /// </summary>
    private bool isWeaponChanged = false;
    private YieldInstruction yi = new WaitForSeconds(1f);
    private Vector3 weaponScale = new Vector3(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Each of these callbacks is null-checked before it is invoked, so listeners are optional.
    /// </summary>
    public Action<float> ReloadAmmoAction;
    public Action<bool> ShootingAction;
    public Action<bool> ChangeAmmoAction;
    public Action<bool> SetWeaponTypeAction;
    public Action<int> GetWeaponsAction;
    public Action NoAmmoAction;
    public Action AddAmmoAction;
    public Action StartChangeAmmoAction;

    /// <summary>
    /// Item IDs of the active ranged and melee weapons; they keep these defaults until
    /// ChangeWeaponForMission finds selected weapons of each kind.
    /// </summary>
    private int shootWeaponID = 3;
    private int meleeWeaponID = 0;

    private vShooterWeapon shootWeapon;
    private vMeleeWeapon meleeWeapon;

    public GameObject PlayerAim;

    /// <summary>
    /// Init is deferred until weaponShop raises initedAction because it reads the shop's stats.
    /// With no weaponShop assigned, Init never runs and weaponsDictionary stays empty.
    /// </summary>
    void Awake()
    {
        Instance = this;
        tpc = GetComponent<vThirdPersonController>();
        if (tpc)
        {
            meleeManager = tpc.GetComponent<vMeleeManager>();
            shooterManager = tpc.GetComponent<vShooterManager>();
        }
        if (weaponShop)
        {
            weaponShop.initedAction += Init;
        }
    }

    private void Init()
    {
        if (Weapons.Length > 0)
        {
            bool hasSave = SaveManager.Instance && SaveManager.Instance.saveCell;

            weaponsDictionary.Clear();
            for (int i = 0; i < Weapons.Length; i++)
            {
                if (Weapons[i].WeaponPrefab)
                {
                    int ID = Weapons[i].itemID;
                    // Each entry starts with the global AMMO_PACK count as its cages, which
                    // ChangeWeaponForMission later replaces with the per-weapon saved cages. An
                    // entry is selected when its saved state is 2, so saveCell.Weapons needs an
                    // element at every itemID used.
                    weaponsDictionary.Add(ID, new WeaponAndAmmo(Weapons[i].itemID, hasSave ? SaveManager.Instance.saveCell.AMMO_PACK : 0, Weapons[i].WeaponPrefab, hasSave && SaveManager.Instance.saveCell.Weapons[ID].state == 2));
                    Weapons[i].WeaponPrefab.SetActive(false);

                    if (weaponShop && weaponShop.weaponsDictionary.ContainsKey(ID))
                    {
                        var w = weaponsDictionary[ID].weapon.GetComponent<vShooterWeapon>();
                        if (w)
                        {
                            // Shop stats replace the weapon's own; damage becomes one fixed value,
                            // truncated to int.
                            w.minDamage = w.maxDamage = (int)weaponShop.weaponsDictionary[ID].Damage;
                            w.clipSize = weaponShop.weaponsDictionary[ID].CageVolume;
                            w.dispersion = weaponShop.weaponsDictionary[ID].Scatter;
                            // FireRate becomes seconds between shots, e.g. FireRate 4 gives 0.25,
                            // which StartShooting uses as the coroutine delay. A FireRate of 0
                            // yields float infinity rather than an exception.
                            w.shootFrequency = 1f / weaponShop.weaponsDictionary[ID].FireRate;
                            w.projectilesPerShot = weaponShop.weaponsDictionary[ID].BulletsInShot;
                            if (w.projectile)
                            {
                                var projectile = w.projectile.GetComponent<vProjectileControl>();
                                if (projectile)
                                {
                                    // BulletSpeed is scaled by 100, e.g. 2.5 gives a
                                    // forceMultiplier of 250; the same value is set again whenever
                                    // a ranged weapon is switched in.
                                    projectile.forceMultiplier = 100f * weaponShop.weaponsDictionary[ID].BulletSpeed;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void AddOneAmmoCage()
    {
        // Needs a save, a shooter manager with an ammo manager and a non-negative ranged weapon
        // ID; otherwise nothing changes.
        if (shootWeaponID >= 0 && SaveManager.Instance && SaveManager.Instance.saveCell && shooterManager && shooterManager.ammoManager)
        {
            // Example: AMMO_PACK 4 of max 5 with CageVolume 30 becomes 5 packs and 30 more reserve
            // rounds for the ranged weapon's ammoID. At the cap the call does nothing.
            if (SaveManager.Instance.saveCell.AMMO_PACK < SaveManager.Instance.saveCell.AMMO_PACK_MAX)
            {
                SaveManager.Instance.saveCell.AMMO_PACK++;
                int ammoID = weaponsDictionary[shootWeaponID].weapon.GetComponent<vShooterWeapon>().ammoID;

                shooterManager.ammoManager.AddAmmoForWeapon(ammoID, weaponShop.weaponsDictionary[shootWeaponID].CageVolume);

                SaveManager.Instance.SaveData();
            }
        }

    }

    /// <summary>
    /// Reward grant worth three clips. With CageVolume 30 that is 90 rounds and 3 more cages on the
    /// ranged weapon. Ammo is added only while a ranged weapon is held.
    /// </summary>
    public void AddAmmo()
    {
        if (currentWeapon >= 0 && SaveManager.Instance && SaveManager.Instance.saveCell && shooterManager)
        {
            // The grant targets the ranged weapon's ID even while the melee weapon is out.
            int weaponForMission = shootWeaponID;

            if (shooterManager.rWeapon)
            {
                SaveManager.Instance.saveCell.Weapons[weaponForMission].cages += 3;
                int ID = weaponsDictionary[weaponForMission].weapon.GetComponent<vShooterWeapon>().ammoID;

                shooterManager.ammoManager.AddAmmoForWeapon(ID, weaponShop.weaponsDictionary[weaponForMission].CageVolume * 3);

                SaveManager.Instance.SaveData();
                // The fast reload draws from the reserve just raised and also spends one saved
                // AMMO_PACK if any remain.
                ReloadAmmo(true);
            }

            // Listeners are told even when no ammo was added because no ranged weapon is held.
            if (AddAmmoAction != null)
                AddAmmoAction();

            // Reports true for the melee weapon, otherwise whether the active weapon's clip still
            // has rounds.
            if (ChangeAmmoAction != null)
                ChangeAmmoAction(weaponID == meleeWeaponID || weaponsDictionary[weaponID].weapon.GetComponent<vShooterWeapon>().HasAmmo());

            if (LANRIDORFlurry.Instance)
            {
                LANRIDORFlurry.Instance.pSetEventStr("Earned Reward AddAmmo");
            }
        }
    }

    void Start()
    {
        // Falls back to the game controller's current character when this object carries no
        // vThirdPersonController.
        if (tpc == null && vGameController.instance)
            tpc = vGameController.instance.currentController;

        if (tpc)
        {
            // Weapons are hidden on death and once at start, so none shows until
            // ChangeWeaponForMission picks the mission loadout.
            tpc.onDead.AddListener(DeactivateWeapon);
            DeactivateWeapon(tpc.gameObject);
        }
    }

    /// <summary>
    /// Each tick spends one stamina, fires once and waits shootFrequency seconds. With no stamina
    /// it keeps waiting without firing until stopped, and the loop ends once the clip is empty.
    /// </summary>
    private IEnumerator Shooting()
    {
        while (isShooting)
        {
            if (tpc.currentStamina > 0)
            {
                tpc.currentStamina--;
                ShootFromWeapon();

                if (shooterManager.rWeapon.ammoCount == 0)
                    break;
            }
            yield return yiShooting;
        }
    }
    /// <summary>
    /// Each cycle turns on the right melee weapon's damage, plays the swing, waits 0.2 seconds and
    /// turns damage off. A stop during the wait skips that last step, which is why StopShooting
    /// also turns damage off.
    /// </summary>
    private IEnumerator MeleeAttack()
    {
        while (isMeleeAttack)
        {
            if (meleeManager && meleeManager.rightWeapon)
            {
                meleeManager.rightWeapon.SetActiveDamage(true);
            }
            MeleeAttackWeapon();

            yield return yiMeleeAttack;

            if (meleeManager && meleeManager.rightWeapon)
            {
                meleeManager.rightWeapon.SetActiveDamage(false);
            }
        }
    }

    private Coroutine shootingCoroutine = null;
    private Coroutine meleeAttackCoroutine = null;
    public void StartShooting()
    {
        // Stops any running attack first so at most one attack coroutine runs. If the active
        // weapon is neither the ranged nor the melee ID, nothing starts.
        if (weaponID == shootWeaponID && shooterManager && shooterManager.rWeapon)
        {
            StopShooting();
            if (meleeWeapon)
            {
                meleeWeapon.SetActiveDamage(false);
            }

            isShooting = true;
            // The delay is rebuilt on every start because a WaitForSeconds holds a fixed duration
            // and each ranged weapon has its own shootFrequency.
            yiShooting = new WaitForSeconds(shooterManager.rWeapon.shootFrequency);
            shootingCoroutine = StartCoroutine(Shooting());
        }
        else if (weaponID == meleeWeaponID)
        {
            StopShooting();

            isMeleeAttack = true;
            meleeAttackCoroutine = StartCoroutine(MeleeAttack());
        }
    }

    public void StopShooting()
    {
        if (shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;
        }

        if (meleeAttackCoroutine != null)
        {
            StopCoroutine(meleeAttackCoroutine);
            meleeAttackCoroutine = null;
            if (meleeWeapon)
            {
                meleeWeapon.SetActiveDamage(false);
            }
        }

        isShooting = false;
        isMeleeAttack = false;
    }

    private bool isShooting = false;
    private bool isMeleeAttack = false;
    private YieldInstruction yiShooting;
    private YieldInstruction yiMeleeAttack = new WaitForSeconds(0.2f);
    /// <summary>
    /// Plays the swing only; the hit itself depends on the damage window that MeleeAttack opens on
    /// the melee weapon.
    /// </summary>
    public void MeleeAttackWeapon()
    {
        if (ShootingAction != null)
            ShootingAction(true);

        if (tpc.animator)
            tpc.animator.SetTrigger("Shoot");

        if (SoundManager.Instance)
            SoundManager.Instance.PlayOneShotSound(SoundType.KNIFE_HIT);
    }

    public void ShootFromWeapon()
    {
        if (shooterManager && shooterManager.rWeapon)
        {
            // Aims at a point 50 units ahead of the weapon along its forward axis.
            shooterManager.Shoot(shooterManager.rWeapon.transform.position + shooterManager.rWeapon.transform.forward * 50f);

            bool shoot = shooterManager.rWeapon.HasAmmo();

            if (ShootingAction != null)
                ShootingAction(shoot);

            // An empty clip ends the attack but does not reload. NoAmmoAction fires only when
            // every mission weapon's reserve is empty too.
            if (!shoot)
            {
                StopShooting();

                bool isNoAmmo = true;
                foreach (var item in weaponsForMissionList)
                {
                    // ammos is indexed by weapon item ID here, so the ammo list must have an entry
                    // at each mission weapon's ID.
                    if (shooterManager.ammoManager.ammos[item].count > 0)
                    {
                        isNoAmmo = false;
                        break;
                    }
                }

                if (isNoAmmo)
                {
                    if (NoAmmoAction != null)
                        NoAmmoAction();
                }
            }
        }
    }

    public void SetWeaponState(int weaponID, bool selected)
    {
        if (weaponsDictionary.ContainsKey(weaponID))
        {
            weaponsDictionary[weaponID].isSelected = selected;
        }
    }

    public void ChangeWeaponForMission()
    {
        weaponsForMissionList.Clear();
        int selectedID = -1;

        if (SaveManager.Instance && SaveManager.Instance.saveCell)
        {
            var weaponsArray = SaveManager.Instance.saveCell.Weapons;
            // The index into the save's Weapons array doubles as the item ID, so only save slots
            // with a matching dictionary entry count.
            for (int i = 0; i < weaponsArray.Length; i++)
            {
                if ((weaponsDictionary.ContainsKey(i)))
                {
                    // Every weapon is hidden first; only the chosen starting weapon is shown again
                    // below.
                    weaponsDictionary[i].weapon.gameObject.SetActive(false);
                    weaponsDictionary[i].isSelected = weaponsArray[i].state == 2;
                    weaponsDictionary[i].cages = weaponsArray[i].cages;

                    if (weaponsDictionary[i].isSelected)
                    {
                        // A selected weapon with vShooterWeapon fills the ranged slot and any
                        // other selected one the melee slot. With several of a kind, the highest
                        // ID wins because later ones overwrite earlier ones.
                        if (weaponsDictionary[i].weapon.GetComponent<vShooterWeapon>())
                        {
                            shootWeaponID = i;
                            shootWeapon = weaponsDictionary[i].weapon.GetComponent<vShooterWeapon>();
                        }
                        else
                        {
                            meleeWeaponID = i;
                            meleeWeapon = weaponsDictionary[i].weapon.GetComponent<vMeleeWeapon>();

                            if (meleeManager && meleeWeapon)
                            {
                                meleeWeapon.meleeManager = meleeManager;
                                meleeManager.SetRightWeapon(meleeWeapon);
                            }
                        }
                    }

                    // The starting weapon is the lowest-ID selected weapon with saved cages above
                    // 0, otherwise the first in the list. Example: ID 0 with 0 cages and ID 3 with
                    // 2 cages start on ID 3.
                    if (weaponsArray[i].state == 2)
                    {
                        weaponsForMissionList.Add(weaponsDictionary[i].ID);
                        if (selectedID == -1)
                        {
                            if (weaponsDictionary[i].cages > 0)
                            {
                                selectedID = weaponsDictionary[i].ID;
                            }
                        }
                    }
                }
            }
        }

        if (selectedID == -1 && weaponsForMissionList.Count > 0)
        {
            selectedID = weaponsForMissionList[0];
        }

        WeaponsCount();

        // With no selected weapon nothing is activated and weaponID keeps its previous value, but
        // the callback and aim below still run.
        if (weaponsForMissionList.Count > 0 && weaponsDictionary.ContainsKey(selectedID))
        {
            weaponID = selectedID;
            currentWeapon = weaponsForMissionList.IndexOf(selectedID);
            weaponsDictionary[selectedID].weapon.gameObject.SetActive(true);
            var shooter = weaponsDictionary[selectedID].weapon.GetComponent<vShooterWeapon>();

            if (shooter && shooter.projectile)
            {
                var projectile = shooter.projectile.GetComponent<vProjectileControl>();
                if (projectile)
                {
                    projectile.forceMultiplier = 100f * weaponShop.weaponsDictionary[selectedID].BulletSpeed;
                    // Damage comes from maxDamage, which Init set from the shop's Damage.
                    projectile.damage.damageValue = weaponsDictionary[selectedID].weapon.GetComponent<vShooterWeapon>().maxDamage;
                    projectile.distance = weaponShop.weaponsDictionary[selectedID].FireDistance;
                }
            }

            if (tpc)
            {
                tpc.animator.SetInteger("WeaponID", Weapons[selectedID].WeaponID);
                // UpperBody_ID comes from the ranged weapon when there is one, else from the
                // Weapons entry's UppedBodyID.
                tpc.animator.SetFloat("UpperBody_ID", shooter == null ? Weapons[selectedID].UppedBodyID : shooter.upperBodyID);
            }

            if (shooterManager)
            {
                // The shooter manager is given the ranged weapon even when the starting weapon is
                // melee.
                shooterManager.SetRightWeapon(weaponsDictionary[shootWeaponID].weapon);

                if (shooterManager.ammoManager)
                {
                    // Each ammo entry's reserve ends up as the ranged weapon's CageVolume ×
                    // AMMO_PACK, e.g. 30 × 4 = 120 rounds.
                    foreach (var ammo in shooterManager.ammoManager.ammos)
                    {
                        var shooterWeapon = weaponsDictionary[shootWeaponID].weapon.GetComponent<vShooterWeapon>();
                        if (shooterWeapon)
                        {
                            if (shooterWeapon.ammoID == ammo.ammoID)
                            {
                                ammo.count = weaponShop.weaponsDictionary[shootWeaponID].CageVolume * SaveManager.Instance.saveCell.AMMO_PACK;
                            }
                            else if (weaponShop.weaponsDictionary.ContainsKey(shootWeaponID))
                            {
                                ammo.count = weaponShop.weaponsDictionary[shootWeaponID].CageVolume * SaveManager.Instance.saveCell.AMMO_PACK;
                            }
                        }
                    }
                }

                // An empty clip with reserve left is filled at once, which also spends one saved
                // pack.
                if (shooterManager && shooterManager.rWeapon && !shooterManager.rWeapon.HasAmmo() && shooterManager.WeaponAmmo().count > 0)
                {
                    ReloadAmmo(true);
                }
            }
        }

        if (SetWeaponTypeAction != null)
            SetWeaponTypeAction(weaponID == meleeWeaponID);

        if (PlayerAim)
            PlayerAim.SetActive(true);
    }

    public void WeaponsCount()
    {
        if (GetWeaponsAction != null)
            GetWeaponsAction(weaponsForMissionList.Count);
    }

    /// <summary>
    /// A partly used clip that is being put away is credited back as one whole saved pack, and its
    /// rounds go back to the reserve, so taking the gun up again reloads it from there. This must
    /// run before the switch so it reads the outgoing weapon.
    /// </summary>
    private void CheckCurrentWeapon()
    {
        if (SaveManager.Instance && SaveManager.Instance.saveCell && shooterManager)
        {
            var ammo = shooterManager.WeaponAmmo();
            int remainAmmo = 0;
            if (shooterManager.rWeapon)
                remainAmmo = shooterManager.rWeapon.ammoCount;

            // Example: 12 rounds left give AMMO_PACK +1, reserve +12 and an empty clip. With an
            // empty clip or no ranged weapon, nothing changes.
            if (remainAmmo > 0)
            {
                SaveManager.Instance.saveCell.AMMO_PACK++;
                SaveManager.Instance.SaveData();
                if (ammo != null) ammo.count += remainAmmo;
                shooterManager.rWeapon.ammoCount = 0;
            }
        }
    }

    /// <summary>
    /// Does nothing without a ranged weapon or with an empty reserve for its ammo.
    /// </summary>
    public void ReloadAmmo(bool isFastReload = false)
    {
        if (shooterManager && shooterManager.rWeapon != null)
        {
            var ammo = shooterManager.WeaponAmmo();
            if (ammo == null || ammo.count == 0) return;

            if (isFastReload)
            {
                shooterManager.FastReloadWeapon();
            }
            else
            {
                shooterManager.ReloadWeapon();
            }

            // This local shadows the field; it is the active weapon's item ID and is used as the
            // key below.
            int weaponID = weaponsDictionary[this.weaponID].ID;

            var hasSave = SaveManager.Instance && SaveManager.Instance.saveCell;
            // A saved pack is spent per reload while any remain; the reload above happens even at
            // 0 packs.
            if (hasSave && SaveManager.Instance.saveCell.AMMO_PACK > 0)
            {
                weaponsDictionary[weaponID].ammo = weaponsDictionary[weaponID].ammoInCage;
                SaveManager.Instance.saveCell.AMMO_PACK--;
                SaveManager.Instance.SaveData();
            }

            // Only a normal reload reports a duration: the shop's Reload time, raised to at least
            // 1 second when a save exists, e.g. 0.6 becomes 1.
            if (!isFastReload && ReloadAmmoAction != null && weaponShop)
            {
                float reloadTime = weaponShop.weaponsDictionary[weaponID].Reload;
                if (hasSave && reloadTime < 1f)
                    reloadTime = 1f;

                ReloadAmmoAction(reloadTime);
            }
        }
    }

    public void NextWeapon()
    {
        // Ignored during the one-second cooldown from WeaponChanged and when the mission has fewer
        // than two weapons.
        if (!isWeaponChanged)
        {
            if (weaponsForMissionList.Count > 1)
            {
                weaponsDictionary[weaponID].weapon.gameObject.SetActive(false);

                // Runs while shooterManager.rWeapon still points at the outgoing weapon, before
                // SetRightWeapon below replaces it.
                CheckCurrentWeapon();

                currentWeapon++;
                // Wraps around: with list [0, 3, 5] and index 2, the next index is 0, which is
                // item ID 0.
                if (currentWeapon >= weaponsForMissionList.Count)
                {
                    currentWeapon = 0;
                }

                weaponID = weaponsForMissionList[currentWeapon];
                weaponsDictionary[weaponID].weapon.gameObject.SetActive(true);

                if (shooterManager)
                {
                    shooterManager.SetRightWeapon(weaponsDictionary[weaponID].weapon.gameObject);
                }

                var shooter = weaponsDictionary[weaponID].weapon.GetComponent<vShooterWeapon>();

                if (shooter)
                {
                    shooter.projectile.GetComponent<vProjectileControl>().forceMultiplier = 100f * weaponShop.weaponsDictionary[weaponID].BulletSpeed;

                }

                if (tpc)
                {
                    tpc.animator.SetInteger("WeaponID", Weapons[weaponID].WeaponID);
                    tpc.animator.SetFloat("UpperBody_ID", shooter == null ? Weapons[weaponID].UppedBodyID : shooter.upperBodyID);
                }
                // A ranged weapon arriving with an empty clip is fast-reloaded, spending a saved
                // pack.
                if (shooterManager && shooterManager.rWeapon && shooterManager.rWeapon.ammoCount == 0)
                    ReloadAmmo(true);

                StartCoroutine(WeaponChanged());
            }
        }
    }

    public void ChangeWeapon()
    {
        if (weaponsForMissionList.Count > 1)
        {
            weaponsDictionary[weaponID].weapon.gameObject.SetActive(false);
            CheckCurrentWeapon();

            // Any weapon other than the melee one switches to melee, so from a third mission
            // weapon this goes to melee, not ranged.
            weaponID = weaponID == meleeWeaponID ? shootWeaponID : meleeWeaponID;
            // Keeps currentWeapon in step for NextWeapon. IndexOf gives -1 for an ID not in the
            // list, and NextWeapon then advances to index 0.
            currentWeapon = weaponsForMissionList.IndexOf(weaponID);
            weaponsDictionary[weaponID].weapon.gameObject.SetActive(true);

            if (shooterManager)
            {
                if (weaponID == shootWeaponID)
                {
                    shooterManager.SetRightWeapon(weaponsDictionary[weaponID].weapon.gameObject);
                    var shooter = weaponsDictionary[weaponID].weapon.GetComponent<vShooterWeapon>();
                    if (shooter && shooter.projectile)
                    {
                        shooter.projectile.GetComponent<vProjectileControl>().forceMultiplier = 100f * weaponShop.weaponsDictionary[weaponID].BulletSpeed;
                    }
                }
                else
                {
                    // With no right weapon on the shooter manager, ReloadAmmo and ShootFromWeapon
                    // do nothing while the melee weapon is out.
                    shooterManager.SetRightWeapon(null);
                }
            }

            if (tpc)
            {
                var rangedWeapon = weaponsDictionary[weaponID].weapon.GetComponent<vShooterWeapon>();
                tpc.animator.SetInteger("WeaponID", Weapons[weaponID].WeaponID);
                tpc.animator.SetFloat("UpperBody_ID", rangedWeapon == null ? Weapons[weaponID].UppedBodyID : rangedWeapon.upperBodyID);
            }

            if (weaponID == shootWeaponID)
            {
                if (shooterManager && shooterManager.rWeapon.ammoCount == 0)
                    ReloadAmmo(true);
            }

            if (SetWeaponTypeAction != null)
                SetWeaponTypeAction(weaponID == meleeWeaponID);

            StartCoroutine(WeaponChanged());
        }
    }

    private IEnumerator WeaponChanged()
    {
        // The weapon is read before the wait, and StartChangeAmmoAction fires only for ranged
        // weapons. After one second, ChangeAmmoAction reports the ranged clip state, true for
        // melee, or is not called for any other weapon.
        var shooterWeapon = weaponsDictionary[weaponID].weapon.GetComponent<vShooterWeapon>();
        if (shooterWeapon && StartChangeAmmoAction != null)
        {
            StartChangeAmmoAction();
        }

        isWeaponChanged = true;
        yield return yi;
        isWeaponChanged = false;
        if (ChangeAmmoAction != null)
        {
            if (shooterWeapon)
            {

                ChangeAmmoAction(shooterWeapon.HasAmmo());
            }
            else if (weaponID == meleeWeaponID)
            {
                ChangeAmmoAction(true);
            }
        }
    }

    public void Deactivate()
    {
        // Must come before DeactivateWeapon, which clears shooterManager.rWeapon, after which the
        // clip could no longer be banked.
        CheckCurrentWeapon();
        DeactivateWeapon(gameObject);
    }

    /// <summary>
    /// The GameObject parameter lets this be registered with onDead in Start. It hides every
    /// weapon, detaches the ranged weapon and resets the animator to no weapon.
    /// </summary>
    public void DeactivateWeapon(GameObject obj)
    {
        foreach (var weaponAndAmmo in weaponsDictionary.Values)
        {
            weaponAndAmmo.weapon.gameObject.SetActive(false);
        }
        if (shooterManager && shooterManager.rWeapon != null)
        {
            shooterManager.rWeapon = null;
        }
        if (tpc && tpc.animator)
        {
            tpc.animator.SetInteger("WeaponID", 0);
            tpc.animator.SetFloat("UpperBody_ID", 0f);
        }

        if (PlayerAim)
            PlayerAim.SetActive(false);
    }
}
/// <summary>
/// Per-weapon record held in weaponsDictionary. ammoInCage and ammo both take the optional __ammo,
/// which Init leaves at 0, and weapon stays null when no GameObject is given.
/// </summary>
public class WeaponAndAmmo
{
    public int ID = 0;
    public int cages;
    public int ammoInCage;
    public int ammo = 0;
    public GameObject weapon;
    public bool isSelected;

    public WeaponAndAmmo(int __id, int __cages, GameObject __data, bool __isSelected, int __ammo = 0)
    {
        ID = __id;
        cages = __cages;
        isSelected = __isSelected;
        if (__data)
        {
            weapon = (__data);
        }
        ammoInCage = __ammo;
        ammo = ammoInCage;
    }
}
