using UnityEngine;

/// <summary>
/// Camera follow: keeps the camera height above and distance behind the target, looking at it.
/// useWallClip keeps it in front of walls between it and the target; useDamping eases it there.
/// A drag on the ControlsPanel turns it around the target.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10f;
    public float height = 20f;
    public float damping = 5f;
    public bool useWallClip = true;
    public bool useDamping = true;
    /// <summary>Degrees turned per unit of the camera panel's drag.</summary>
    public float turnAngle = 90f;
    float turn;

    void LateUpdate()
    {
        if (!target)
            return;

        // A drag on the camera panel turns the camera around the target.
        if (ControlsPanel.Instance)
            turn += ControlsPanel.Instance.currentVector.x * turnAngle;
        Vector3 wantedPosition = target.position + Vector3.up * height - Quaternion.Euler(0f, turn, 0f) * Vector3.forward * distance;

        RaycastHit hit;
        if (useWallClip && Physics.Linecast(target.position, wantedPosition, out hit, -1, QueryTriggerInteraction.Ignore))
            wantedPosition = hit.point;

        transform.position = useDamping ? Vector3.Lerp(transform.position, wantedPosition, damping * Time.deltaTime) : wantedPosition;
        transform.LookAt(target);
    }
}
