using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class AdditionalControls : MonoBehaviour
{
    public enum ControlsOption
    {
        Both,
        OnlyForward,
        OnlyBackward
    }

    public string axisName = "Forward";
    #region Интерфейсные кнопки
    private ControlsButton forwardButton;
    private ControlsButton backwardButton;
    public ControlsButton sprintButton;
    #endregion
    public ControlsOption controlsToUse;
    public float axisValue;

    private bool m_UseForward; // Should the forward button be used
    private bool m_UseBackward; // Should the backward button be used

    CrossPlatformInputManager.VirtualAxis m_ForwardVirtualAxis; // Reference to the joystick in the cross platform input

    void OnEnable()
    {
        // First throws if no child matches. There must be at least one forward and one non-forward
        // ControlsButton among the children; inactive ones count, as an earlier enable may have hidden one.
        ControlsButton[] items = GetComponentsInChildren<ControlsButton>(true);
        forwardButton = items.First(o => o.forward);
        backwardButton = items.First(o => !o.forward);
        CreateVirtualAxis();
    }

    void UpdateVirtualAxis(float value)
    {
        if (m_ForwardVirtualAxis != null)
        {
            CrossPlatformInputManager.SetAxis(m_ForwardVirtualAxis.name, value);
        }
    }

    void CreateVirtualAxis()
    {
        // set which controls we want to use, if they are different from default
        m_UseForward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyForward;
        m_UseBackward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyBackward;


        // Any axis already registered under this name is removed first, because registering a
        // duplicate name is rejected.
        if (CrossPlatformInputManager.AxisExists(axisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
        }
        if (m_ForwardVirtualAxis != null)
            m_ForwardVirtualAxis.Remove();

        // create new axes based on which buttons should be included
        m_ForwardVirtualAxis = new CrossPlatformInputManager.VirtualAxis(axisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_ForwardVirtualAxis);

        // set button active depending on settings above
        forwardButton.gameObject.SetActive(m_UseForward);
        backwardButton.gameObject.SetActive(m_UseBackward);
        
        // Pressing or sliding onto a button drives the axis, and lifting or sliding off releases
        // it.
        if (m_UseForward)
        {
            forwardButton.PointerDown += CheckButton;
            forwardButton.PointerEnter += CheckButton;
            forwardButton.PointerExit += UncheckButton;
            forwardButton.PointerUp += UncheckButton;

            // The sprint button uses the same handlers, so its own forward flag sets the direction
            // it drives.
            if (sprintButton)
            {
                sprintButton.PointerDown += CheckButton;
                sprintButton.PointerUp += UncheckButton;
            }
        }
        if (m_UseBackward)
        {
            backwardButton.PointerDown += CheckButton;
            backwardButton.PointerEnter += CheckButton;
            backwardButton.PointerExit += UncheckButton;
            backwardButton.PointerUp += UncheckButton;
        }     
    }


    /// <summary>
    /// Unregistering frees the axis name, so re-enabling or another instance can register it again.
    /// </summary>
    void OnDisable()
    {
        // remove the joysticks from the cross platform input
        m_ForwardVirtualAxis.Remove();
        CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
        m_ForwardVirtualAxis = null;
    }


    void UncheckButton(PointerEventData data, ControlsButton button)
    {
        bool backward = button.forward && backwardButton.active;
        bool forward = !button.forward && forwardButton.active;

        if (backward || forward)
        {
            UpdateVirtualAxis(!button.forward ? 0f : -1f);
        }
        else
        {
            UpdateVirtualAxis(0);
        }
    }

    void CheckButton(PointerEventData data, ControlsButton button)
    {
        // A forward button sets +1, and any other button sets -1.
        UpdateVirtualAxis(!button.forward ? -1f : 1f);
    }

    void Update()
    {
        // Mirrors the axis every frame so it can be read from the Inspector or other scripts.
        axisValue = CrossPlatformInputManager.GetAxis(axisName);
    }
}
