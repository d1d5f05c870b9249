/*
 * Turns touch drags into a look vector. The pointer handlers add up the drag in pixels, and each
 * Update scales that total by multiplier, divides it by screen height into currentVector, then
 * clears it. Instance finds the panel lazily.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlsPanel : MonoBehaviour
{
    static ControlsPanel instance;
    public static ControlsPanel Instance
    {
        get
        {
            if (instance == null)
            {
                // The scene is searched on first access; if no panel exists, the search is
                // repeated on later accesses.
                instance = FindObjectOfType<ControlsPanel>();
            }
            return instance;
        }
    }

    public Vector3 currentVector;
    public bool active { get; private set; }

    Vector2 deltaVector2;
    Vector2 lastPoint;
    public float multiplier = 5;

    public void PointerDown(BaseEventData eventData)
    {
        PointerEventData pointerEventData = eventData as PointerEventData;
        lastPoint = pointerEventData.position;
        active = true;
    }

    public void Drag(BaseEventData eventData)
    {
        PointerEventData pointerEventData = eventData as PointerEventData;
        // The delta is the last point minus the new one, so dragging right adds a negative x.
        deltaVector2 += lastPoint - pointerEventData.position;
        lastPoint = pointerEventData.position;
        active = true;
    }

    public void PointerExit(BaseEventData eventData)
    {
        active = false;
        currentVector = Vector3.zero;
    }

    public void Update()
    {
        // A 108-pixel drag on a 1080-pixel-high screen with a multiplier of 5 gives 0.5.
        currentVector = multiplier * deltaVector2 / Screen.height;
        deltaVector2 = Vector2.zero;
    }
}
