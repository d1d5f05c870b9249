// Replacement for Unity's Standard Assets CrossPlatformInput (touch input): named virtual axes
// and an on-screen Joystick whose pointer drag writes the Horizontal and Vertical axes, scaled by
// its sensitivity. Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public class VirtualAxis
        {
            public string name { get; }
            float value;
            public VirtualAxis(string name) { this.name = name; }
            public float GetValue => value;
            public void Update(float newValue) => value = newValue;
            public void Remove() => UnRegisterVirtualAxis(name);
        }

        public static bool AxisExists(string name) => axes.ContainsKey(name);

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name) => axes.Remove(name);

        public static void SetAxis(string name, float value)
        {
            if (axes.TryGetValue(name, out VirtualAxis axis)) axis.Update(value);
            else Debug.LogError("No axis named " + name + " exists.");
        }

        /// <summary>0 for an axis nobody registered.</summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out VirtualAxis axis) ? axis.GetValue : 0f;
    }

    /// <summary>Dragging from the press point moves the axes up to MovementRange pixels away.</summary>
    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public int MovementRange = 100;
        public float sensitivity = 1f;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";
        CrossPlatformInputManager.VirtualAxis horizontal, vertical;
        Vector2 pressPosition;

        void OnEnable()
        {
            horizontal = Register(horizontalAxisName);
            vertical = Register(verticalAxisName);
        }

        static CrossPlatformInputManager.VirtualAxis Register(string name)
        {
            var axis = new CrossPlatformInputManager.VirtualAxis(name);
            CrossPlatformInputManager.UnRegisterVirtualAxis(name);
            CrossPlatformInputManager.RegisterVirtualAxis(axis);
            return axis;
        }

        public void OnPointerDown(PointerEventData data) => pressPosition = data.position;

        public void OnDrag(PointerEventData data)
        {
            // The offset is measured from where this press began, and nothing moves on screen. The
            // Standard Assets joystick instead measures from the knob's resting position and moves
            // the knob along with the drag.
            Vector2 delta = data.position - pressPosition;
            horizontal.Update(Mathf.Clamp(delta.x, -MovementRange, MovementRange) / MovementRange * sensitivity);
            vertical.Update(Mathf.Clamp(delta.y, -MovementRange, MovementRange) / MovementRange * sensitivity);
        }

        public void OnPointerUp(PointerEventData data)
        {
            horizontal.Update(0f);
            vertical.Update(0f);
        }

        void OnDisable()
        {
            horizontal.Remove();
            vertical.Remove();
        }
    }
}
