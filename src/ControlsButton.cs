/*
 * Forwards EventSystem pointer and drag events on a UI object to optional callback delegates,
 * passing the event data and this component so one handler can serve several buttons. Down and
 * enter set active, while up and exit clear it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlsButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Reflects only the latest event, so leaving while still held reads false.
    /// </summary>
    public bool active = false;
    public bool forward = false;
    public Action<PointerEventData, ControlsButton> Drag;
    public Action<PointerEventData, ControlsButton> PointerUp;
    public Action<PointerEventData, ControlsButton> PointerDown;
    public Action<PointerEventData, ControlsButton> PointerEnter;
    public Action<PointerEventData, ControlsButton> PointerExit;
    public void OnDrag(PointerEventData data)
    {
        // Callbacks that were never assigned are null and are skipped.
        if (Drag != null)
            Drag(data, this);
    }
    public void OnPointerUp(PointerEventData data)
    {
        // Updated before the callback so handlers read the new state.
        active = false;
        if (PointerUp != null)
            PointerUp(data, this);
    }
    public void OnPointerDown(PointerEventData data)
    {
        active = true;
        if (PointerDown != null)
            PointerDown(data, this);
    }
    public void OnPointerEnter(PointerEventData data)
    {
        active = true;
        if (PointerEnter != null)
            PointerEnter(data, this);
    }
    public void OnPointerExit(PointerEventData data)
    {
        active = false;
        if (PointerExit != null)
            PointerExit(data, this);
    }
}
