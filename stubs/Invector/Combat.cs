// Replacement for the Invector character-controller asset (combat): damage, melee weapons that
// hit the nearest living target in front, shooter weapons with clip, reserve, fire rate and
// dispersion, projectiles that fly and hit by linecast, and the bullet-life settings by surface.
// Written from the game's calls, not from the asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Invector.CharacterController;
using Invector.EventSystems;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class vDamage
{
    public int damageValue = 15;
    [HideInInspector] public Transform sender;
    [HideInInspector] public Transform receiver;
    [HideInInspector] public Vector3 hitPosition;

    public vDamage() { }
    public vDamage(vDamage other)
    {
        damageValue = other.damageValue;
        sender = other.sender;
        receiver = other.receiver;
        hitPosition = other.hitPosition;
    }
}

/// <summary>What a melee hit struck, handed to onDamageHit listeners.</summary>
public class vHitInfo { }

public enum vMeleeType { OnlyDefense, OnlyAttack, AttackAndDefense }

public class vMeleeManager : MonoBehaviour
{
    [Serializable] public class OnHitEnemy : UnityEvent<vHitInfo> { }

    public vMeleeWeapon rightWeapon;
    public vMeleeWeapon leftWeapon;
    /// <summary>A gun held as a melee weapon: its use fires bullets and its swing hits nothing.</summary>
    public bool isGun;
    public OnHitEnemy onDamageHit = new OnHitEnemy();
    public Action onEnableAttackAction;

    public void SetRightWeapon(vMeleeWeapon weapon)
    {
        rightWeapon = weapon;
        if (weapon) weapon.meleeManager = this;
    }

    /// <summary>One attack: the weapon's damage is live for the swing and its use event fires.</summary>
    public void Attack()
    {
        onEnableAttackAction?.Invoke();
        if (!rightWeapon) return;
        rightWeapon.SetActiveDamage(true);
        rightWeapon.onUseWeapon.Invoke();
        rightWeapon.SetActiveDamage(false);
    }
}

public class vMeleeWeapon : MonoBehaviour
{
    public vMeleeType meleeType = vMeleeType.OnlyAttack;
    public vDamage damage = new vDamage();
    public float distanceToAttack = 1.5f;
    /// <summary>Seconds between attacks.</summary>
    public float distanceAttackFrequency = 1.5f;
    public float staminaCost;
    public UnityEvent onUseWeapon = new UnityEvent();
    [HideInInspector] public vMeleeManager meleeManager;
    public Action ApplyDamageAction;

    /// <summary>
    /// Switching damage on hits the nearest living target within distanceToAttack in front of the
    /// holder, unless the holder's manager holds a gun.
    /// </summary>
    public void SetActiveDamage(bool value)
    {
        if (!value || (meleeManager && meleeManager.isGun)) return;
        Transform holder = meleeManager ? meleeManager.transform : transform.root;
        Component target = Invector.Utils.vTargets.Nearest(holder, distanceToAttack, true);
        if (target == null) return;
        var hit = new vDamage(damage) { sender = holder, receiver = target.transform, hitPosition = target.transform.position };
        vIMeeleFighterHelper.ApplyDamage(target.gameObject, hit, holder.GetComponent<vIMeleeFighter>());
        ApplyDamageAction?.Invoke();
        if (meleeManager)
            meleeManager.onDamageHit.Invoke(new vHitInfo());
    }
}

namespace Invector.EventSystems
{
    public interface vIAttackReceiver
    {
        void OnReceiveAttack(vDamage damage, vIMeleeFighter attacker);
    }

    public interface vIMeleeFighter
    {
        bool isBlocking { get; }
        bool isAttacking { get; }
        bool isArmed { get; }
        vCharacter character { get; }
        Transform transform { get; }
        GameObject gameObject { get; }
        void OnEnableAttack();
        void OnDisableAttack();
        void ResetAttackTriggers();
        void BreakAttack(int breakAtkID);
        void OnRecoil(int recoilID);
    }

    public static class vIMeeleFighterHelper
    {
        /// <summary>Damage goes to the receiver's vIAttackReceiver, else to its vCharacter.</summary>
        public static void ApplyDamage(GameObject receiver, vDamage damage, vIMeleeFighter attacker)
        {
            if (receiver == null) return;
            vIAttackReceiver attackReceiver = receiver.GetComponentInParent<vIAttackReceiver>();
            if (attackReceiver != null) { attackReceiver.OnReceiveAttack(damage, attacker); return; }
            vCharacter character = receiver.GetComponentInParent<vCharacter>();
            if (character) character.TakeDamage(damage);
        }
    }
}

namespace Invector.Utils
{
    /// <summary>Finds what a weapon or the lock-on can reach: living characters and attack receivers.</summary>
    public static class vTargets
    {
        /// <summary>Alive: a character with health left, or a receiver whose hit box is still solid.</summary>
        public static bool IsAlive(GameObject g)
        {
            if (g == null || !g.activeInHierarchy) return false;
            vCharacter character = g.GetComponent<vCharacter>();
            if (character && character.isDead) return false;
            return g.GetComponentsInChildren<Collider>().Any(c => c.enabled && !c.isTrigger);
        }

        public static Component Nearest(Transform holder, float range, bool inFront)
        {
            Component best = null;
            float bestDistance = float.MaxValue;
            foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!(m is vCharacter || m is vIAttackReceiver) || m.transform.root == holder.root || m.CompareTag(holder.tag)) continue;
                Vector3 to = m.transform.position - holder.position;
                to.y = 0f;
                float distance = to.magnitude;
                if (distance > range || distance >= bestDistance || (inFront && Vector3.Dot(holder.forward, to) < 0f) || !IsAlive(m.gameObject)) continue;
                best = m;
                bestDistance = distance;
            }
            return best;
        }
    }
}

namespace Invector
{
    /// <summary>A player bullet: flies along its forward at forceMultiplier units a second and hits by linecast.</summary>
    public class vProjectileControl : MonoBehaviour
    {
        public float forceMultiplier = 1f;
        public vDamage damage = new vDamage();
        /// <summary>The range: the bullet goes after this many units.</summary>
        public float distance = 100f;
        Vector3 start, previous;

        void OnEnable()
        {
            start = previous = transform.position;
        }

        void Update()
        {
            transform.position += transform.forward * forceMultiplier * Time.deltaTime;
            if (Physics.Linecast(previous, transform.position, out RaycastHit hit, -1, QueryTriggerInteraction.Ignore)
                && (damage.sender == null || hit.collider.transform.root != damage.sender.root))
            {
                var hitDamage = new vDamage(damage) { receiver = hit.collider.transform, hitPosition = hit.point };
                vIMeeleFighterHelper.ApplyDamage(hit.collider.gameObject, hitDamage, damage.sender ? damage.sender.GetComponent<vIMeleeFighter>() : null);
                Destroy(gameObject);
                return;
            }
            previous = transform.position;
            if (Vector3.Distance(start, transform.position) >= distance) Destroy(gameObject);
        }
    }
}

namespace Invector.CharacterController
{
    [Serializable]
    public class vAmmo
    {
        public int ammoID;
        /// <summary>Rounds in reserve, outside the clip.</summary>
        public int count;
    }

    public class vAmmoManager : MonoBehaviour
    {
        public List<vAmmo> ammos = new List<vAmmo>();

        public vAmmo GetAmmo(int ammoID) => ammos.FirstOrDefault(a => a.ammoID == ammoID);

        public void AddAmmoForWeapon(int ammoID, int amount)
        {
            vAmmo ammo = GetAmmo(ammoID);
            if (ammo != null) ammo.count += amount;
        }
    }

    public class vShooterWeapon : MonoBehaviour
    {
        public int minDamage = 10;
        public int maxDamage = 10;
        public int clipSize = 10;
        /// <summary>Rounds in the clip.</summary>
        public int ammoCount;
        public int ammoID;
        /// <summary>Degrees each projectile may stray from the aim, up or down and sideways.</summary>
        public float dispersion;
        /// <summary>Seconds between shots.</summary>
        public float shootFrequency = 0.2f;
        public int projectilesPerShot = 1;
        public float reloadTime = 1f;
        public float upperBodyID;
        public GameObject projectile;
        public Transform muzzle;

        public bool HasAmmo() => ammoCount > 0;

        /// <summary>Spends a round and fires projectilesPerShot projectiles at the aim point.</summary>
        internal void Shoot(Vector3 aimPosition, Transform shooter)
        {
            ammoCount--;
            if (!projectile) return;
            Transform from = muzzle ? muzzle : transform;
            Vector3 aim = aimPosition - from.position;
            Quaternion look = aim.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(aim) : from.rotation;
            for (int i = 0; i < projectilesPerShot; i++)
            {
                Quaternion spread = Quaternion.Euler(UnityEngine.Random.Range(-dispersion, dispersion), UnityEngine.Random.Range(-dispersion, dispersion), 0f);
                var bullet = Instantiate(projectile, from.position, look * spread).GetComponent<vProjectileControl>();
                if (!bullet) continue;
                bullet.damage.damageValue = UnityEngine.Random.Range(minDamage, maxDamage + 1);
                bullet.damage.sender = shooter;
            }
        }
    }

    public class vShooterManager : MonoBehaviour
    {
        public vShooterWeapon rWeapon;
        public vAmmoManager ammoManager;
        float lastShot = float.NegativeInfinity;
        bool reloading;

        void Awake()
        {
            if (!ammoManager) ammoManager = GetComponent<vAmmoManager>();
        }

        public void SetRightWeapon(GameObject weapon)
        {
            rWeapon = weapon ? weapon.GetComponent<vShooterWeapon>() : null;
        }

        /// <summary>The reserve entry of the held weapon.</summary>
        public vAmmo WeaponAmmo() => rWeapon && ammoManager ? ammoManager.GetAmmo(rWeapon.ammoID) : null;

        /// <summary>Fires when there is a round in the clip, no reload runs and shootFrequency has passed.</summary>
        public void Shoot(Vector3 aimPosition)
        {
            if (!rWeapon || reloading || !rWeapon.HasAmmo() || Time.time + 1e-4f < lastShot + rWeapon.shootFrequency) return;
            lastShot = Time.time;
            rWeapon.Shoot(aimPosition, transform);
        }

        /// <summary>Fills the clip from the reserve after the weapon's reload time.</summary>
        public void ReloadWeapon()
        {
            if (!rWeapon || reloading) return;
            StartCoroutine(Reload(rWeapon));
        }

        public void FastReloadWeapon()
        {
            if (rWeapon) Fill(rWeapon);
        }

        IEnumerator Reload(vShooterWeapon weapon)
        {
            reloading = true;
            yield return new WaitForSeconds(weapon.reloadTime);
            reloading = false;
            Fill(weapon);
        }

        void Fill(vShooterWeapon weapon)
        {
            vAmmo ammo = ammoManager ? ammoManager.GetAmmo(weapon.ammoID) : null;
            if (ammo == null) return;
            int take = Math.Min(weapon.clipSize - weapon.ammoCount, ammo.count);
            if (take <= 0) return;
            weapon.ammoCount += take;
            ammo.count -= take;
        }
    }
}

namespace Invector.vCharacterController.vActions
{
    [Serializable]
    public class vBulletLifeInfo
    {
        public List<string> tags = new List<string>();
        public LayerMask layers;
        /// <summary>Life a bullet loses on this surface, of its 100.</summary>
        public int lostLife = 100;
        /// <summary>Percent of damage lost on this surface.</summary>
        public int lostDamage = 100;
        public float maxThicknessToCross;
        public float minChangeTrajectory;
        public float maxChangeTrajectory;
        public bool ricochet;
    }

    /// <summary>How bullets fare on each surface, found by the surface's tag or layer.</summary>
    public class vBulletLifeSettings : ScriptableObject
    {
        public vBulletLifeInfo defaultLife = new vBulletLifeInfo();
        public List<vBulletLifeInfo> bulletLifeList = new List<vBulletLifeInfo>();

        public vBulletLifeInfo GetReduceLife(string tag, int layer) =>
            bulletLifeList.FirstOrDefault(b => b.tags.Contains(tag) || (b.layers.value & (1 << layer)) != 0) ?? defaultLife;
    }
}
