/*
 * Applies loaded stats to a melee bot. Max health is rescaled so current health keeps its
 * fraction, and weapon damage and stamina cost follow a per-hit sequence. Each hit the weapon
 * reports through ApplyDamageAction moves an index forward through the damage and stamina arrays.
 * After one second with no hit, the index returns to the first entry. staminaPunches is read with
 * the same index as botDamages, so it needs at least as many entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BotStatManager : MonoBehaviour
{
    public vMeleeManager botMeleeManager;
    public Invector.v_AIController aiController;

    private int[] botDamages;
    private float[] staminaPunches;

    private List<vMeleeWeapon> weapons = new List<vMeleeWeapon>();

    private int currentPunch = 0;
    private Coroutine pauseCoroutine;
    private YieldInstruction pauseChecking = new WaitForSeconds(1f);

    void Awake()
    {
        if (botMeleeManager == null)
        {
            botMeleeManager = GetComponentInChildren<vMeleeManager>();
        }

        if (aiController == null)
        {
            aiController = GetComponentInChildren<Invector.v_AIController>();
        }
    }

    public void SetStats(float maxHealth, float[] damages, float[] stamina)
    {
        if (damages.Length > 0)
        {
            botDamages = new int[damages.Length];

            for (int i = 0; i < damages.Length; i++)
            {
                // The cast truncates, so 12.7 becomes 12.
                botDamages[i] = (int)damages[i];
            }
        }

        if (stamina.Length > 0)
        {
            staminaPunches = stamina;
        }

        // Without any damages yet the weapons keep their own.
        if (botMeleeManager != null && botDamages != null)
        {
            if (botMeleeManager.rightWeapon != null && CheckMeleeType(botMeleeManager.rightWeapon.meleeType))
            {
                weapons.Add(botMeleeManager.rightWeapon);
                botMeleeManager.rightWeapon.ApplyDamageAction += SetWeaponDamage;
            }

            if (botMeleeManager.leftWeapon != null && CheckMeleeType(botMeleeManager.leftWeapon.meleeType))
            {
                weapons.Add(botMeleeManager.leftWeapon);
                botMeleeManager.leftWeapon.ApplyDamageAction += SetWeaponDamage;
            }

            if (weapons.Count > 0)
            {
                SetDamageAndStamina();
            }
        }

        if (aiController != null && maxHealth > 0)
        {
            float oldHealth = aiController.maxHealth;
            // Example: prefab maxHealth 100 and currentHealth 80, new maxHealth 200. The rate is
            // 2, so current health becomes 160, still 80% of the maximum.
            float healthRate = maxHealth / oldHealth;
            aiController.maxHealth = maxHealth;
            aiController.currentHealth *= healthRate;
        }
    }

    private bool CheckMeleeType(vMeleeType type)
    {
        // Only weapons that can attack take part in the damage sequence.
        return type == vMeleeType.AttackAndDefense || type == vMeleeType.OnlyAttack;
    }

    private void SetWeaponDamage()
    {
        // Stopping the pending reset restarts the one-second window on every hit.
        if (pauseCoroutine != null)
        {
            StopCoroutine(pauseCoroutine);
        }
                
        // With three damage entries, successive hits move the counter to 1, then 2, then 3, which
        // wraps to 0.
        currentPunch++;

        // Range(0, 100) returns 0–99, so %3 gives 0–2. The check runs before the wrap, so the war
        // cry is only possible when the counter is 1 or 2.
        if (SoundManager.Instance && UnityEngine.Random.Range(0, 100) % 3 == currentPunch)
        {
            SoundManager.Instance.PlayOneShotSound(SoundType.WARCRY);
        }

        if (currentPunch >= botDamages.Length)
        {
            currentPunch = 0;
        }

        SetDamageAndStamina();
        pauseCoroutine = StartCoroutine(CheckWeapon());
    }

    private IEnumerator CheckWeapon()
    {
        yield return pauseChecking;
        // One second with no hit restarts the sequence at the first damage and stamina values.
        currentPunch = 0;
        SetDamageAndStamina();
    }

    private void SetDamageAndStamina()
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            weapons[i].damage.damageValue = botDamages[currentPunch];
            weapons[i].staminaCost = staminaPunches[currentPunch];
        }
    }
}
