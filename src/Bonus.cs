/*
 * A pickup that, when an object tagged Player enters its trigger, hands its type and Value to
 * BonusesController, plays its particle and hides itself half a second later. ActivateBonus places
 * and shows it, keeps its collider off for three seconds and can also hide it after a timer. Awake
 * registers it with the controller.
 */
using System.Collections;
using UnityEngine;

public class Bonus : MonoBehaviour
{
    public BonusType bonusType;
    public int Value = 1;
    public ParticleSystem Particle;

    Collider collider;
    Transform cameraTransform;
    Transform selfTransform;
    public Transform SpriteTransform;
    Coroutine checkCameraCoroutine;

    YieldInstruction yiCheck = new WaitForSeconds(1f);
    YieldInstruction yiDeactivate = new WaitForSeconds(0.5f);

    private void Awake()
    {
        // Position is applied to SpriteTransform when one is assigned, otherwise to this object's
        // own transform.
        selfTransform = SpriteTransform == null ? transform : SpriteTransform;
        collider = GetComponent<Collider>();
        if (collider && BonusesController.Instance)
            BonusesController.Instance.RegisterBonus(this);
    }

    public void ActivateBonus(Vector3 pos, int count, float timer = 0)
    {
        Value = count;
        selfTransform.position = pos;
        collider.enabled = false;
        // The object is activated before the coroutines start, because Unity cannot start a
        // coroutine on an inactive object.
        gameObject.SetActive(true);
        // A timer of zero or less means the bonus never expires on its own.
        if (timer > 0)
            StartCoroutine(DeactivateByTimer(timer));
        StartCoroutine(ActivateCollider());
    }

    IEnumerator ActivateCollider()
    {
        yield return new WaitForSeconds(3);
        collider.enabled = true;
    }

    private void OnEnable()
    {
        // The particle is stopped on enable so that it plays only when the bonus is collected.
        if (Particle)
            Particle.Stop(true);

        if (cameraTransform == null && Camera.main != null)
            cameraTransform = Camera.main.transform;
    }

    private void OnDisable()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (BonusesController.Instance)
                BonusesController.Instance.AddBonus(bonusType, Value);
            // Turning the collider off keeps a second trigger from counting the bonus again during
            // the half-second delay.
            collider.enabled = false;

            StartCoroutine(Deactivate());
        }
    }

    IEnumerator DeactivateByTimer(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }

    IEnumerator Deactivate()
    {
        if (checkCameraCoroutine != null)
        {
            StopCoroutine(checkCameraCoroutine);
            checkCameraCoroutine = null;
        }

        if (Particle)
            Particle.Play(true);

        yield return yiDeactivate;
        gameObject.SetActive(false);
    }
}
