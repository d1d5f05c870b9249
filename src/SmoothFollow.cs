using UnityEngine;

/// <summary>
/// Camera follow: keeps the camera height above and distance behind the target, looking at it.
/// useWallClip keeps it in front of walls between it and the target; useDamping eases it there.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10f;
    public float height = 20f;
    public float damping = 5f;
    public bool useWallClip = true;
    public bool useDamping = true;

    void LateUpdate()
    {
        if (!target)
            return;

        Vector3 wantedPosition = target.position + Vector3.up * height - Vector3.forward * distance;

        RaycastHit hit;
        if (useWallClip && Physics.Linecast(target.position, wantedPosition, out hit, -1, QueryTriggerInteraction.Ignore))
            wantedPosition = hit.point;

        transform.position = useDamping ? Vector3.Lerp(transform.position, wantedPosition, damping * Time.deltaTime) : wantedPosition;
        transform.LookAt(target);
    }
}
