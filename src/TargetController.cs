/*
 * Moves a particle marker onto whatever target vLockOn reports and hides it on unlock. Start hides
 * the marker and polls once a second until a game controller with a current controller exists,
 * then subscribes. FindLockOn runs again on OnReloadGame so the listeners attach to the reloaded
 * controller. Without TargetParticle nothing is started.
 */
using UnityEngine;
using System.Collections;
using Invector;
using Invector.EventSystems;

public class TargetController : MonoBehaviour {

    public ParticleSystem TargetParticle;
    private Transform particleTransform;
    public vLockOn LockOn;

    private YieldInstruction yi = new WaitForSeconds(1.0f);

    /// <summary>
    /// The offset is applied in the target's local space, 0.1 units above its origin.
    /// </summary>
    private Vector3 particleOffset = Vector3.zero + Vector3.up * 0.1f;


    private void Awake()
    {

    }

	// Use this for initialization
	void Start () {
	
        if (TargetParticle)
        {
            particleTransform = TargetParticle.transform;
            particleTransform.gameObject.SetActive(false);
            StartCoroutine(SignToGameController());
        }
	}
    
    private void FindLockOn()
    {
        if (vGameController.instance && vGameController.instance.currentController != null)
        {

            LockOn = vGameController.instance.currentController.GetComponent<vLockOn>();
            if (LockOn)
            {
                LockOn.onLockOnTarget.AddListener(SetTarget);
                LockOn.onUnLockOnTarget.AddListener(DeleteTarget);
            }

        }
    }

    private void SetTarget(Transform tform)
    {
        // Parenting makes the marker follow the target without per-frame updates.
        particleTransform.SetParent(tform);
        particleTransform.localPosition = particleOffset;
        particleTransform.gameObject.SetActive(true);
    }

    private void DeleteTarget(Transform tform)
    {
        // Detaching returns the marker to the scene root, so it is not tied to the released
        // target's lifetime.
        particleTransform.SetParent(null);
        particleTransform.gameObject.SetActive(false);
    }

    private IEnumerator SignToGameController()
    {

        while (vGameController.instance == null || vGameController.instance.currentController == null)
            yield return yi;

        FindLockOn();
        vGameController.instance.OnReloadGame.AddListener(FindLockOn);
    }
}
