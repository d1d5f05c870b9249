/*
 * Makes every BoxCollider on the object an enabled trigger. On the first player entry it reports
 * to BotsController.PlayerDetected and then disables the colliders, so detection fires once.
 */
using UnityEngine;

public class Guardian : MonoBehaviour {

	private BoxCollider[] colliders;

    public System.Action PlayerDetectedAction;

    private void Awake()
    {
        colliders = GetComponents<BoxCollider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].isTrigger = true;
            colliders[i].enabled = true;
        }

        // The hook is added only if the controller instance exists when Awake runs.
        if (BotsController.Instance)
            PlayerDetectedAction += BotsController.Instance.PlayerDetected;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && PlayerDetectedAction != null)
        {
            PlayerDetectedAction();

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
        }
    }
}
