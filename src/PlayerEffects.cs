/*
 * Controls the player's heal particles and speed trail, both hidden in Awake. StartHeal plays the
 * particles for three seconds, and StopEffects stops and hides everything.
 */
using System.Collections;
using UnityEngine;

public class PlayerEffects : MonoBehaviour
{
    public ParticleSystem HealParticle;
    public TrailRenderer FastTrail;

    private Coroutine healCoroutine;
    private YieldInstruction yiHeal = new WaitForSeconds(3);

    void Awake()
    {
        StopEffects();
    }

    public void StartHeal()
    {
        if (HealParticle)
        {
            HealParticle.gameObject.SetActive(true);
            // Restarting gives a fresh three seconds from the latest call. Calls at 0 s and 2 s
            // stop the particles at 5 s.
            if (healCoroutine != null)
            {
                StopCoroutine(healCoroutine);
            }
            healCoroutine = StartCoroutine(Heal());
        }
    }

    public void ActivateFastTrail()
    {
        if (FastTrail)
        {
            FastTrail.gameObject.SetActive(true);
        }
    }

    public void StopEffects()
    {
        if (healCoroutine != null)
        {
            StopCoroutine(healCoroutine);
        }
        if (HealParticle)
        {
            HealParticle.Stop(true);
            HealParticle.gameObject.SetActive(false);
        }
        if (FastTrail)
        {
            FastTrail.gameObject.SetActive(false);
        }
    }

    IEnumerator Heal()
    {
        HealParticle.Play(true);
        // WaitForSeconds uses scaled time. After Stop, the particle object stays active until
        // StopEffects hides it.
        yield return yiHeal;
        HealParticle.Stop(true);
    }
}
