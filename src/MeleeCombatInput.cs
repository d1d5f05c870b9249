/*
 * Loads joystick sensitivity from PlayerPrefs, writing 0.5 on first run, and applies it to the
 * joystick and the settings slider. Slider changes are clamped to 0..1 and saved. The button
 * toggles between 0 and 1, and Start puts Invector input into mobile mode.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class MeleeCombatInput : MonoBehaviour
{
	public GameInterface gameInterface;

	public Joystick joystick;

	private float sensitivity;
	void Awake()
	{
		if (!PlayerPrefs.HasKey("sensitivity"))
		{
			PlayerPrefs.SetFloat("sensitivity", 0.5f);
			sensitivity = 0.5f;
		}
		else
		{
			sensitivity = PlayerPrefs.GetFloat("sensitivity", 0.5f);
		}

		if (gameInterface && joystick)
		{
			// The slider fires no event when the saved value equals its own, so the joystick is set here too.
			joystick.sensitivity = sensitivity;
			if (gameInterface.SensitivitySlider)
			{
				gameInterface.SensitivitySlider.onValueChanged.AddListener(SetSensivityBySlider);
				// The listener is added before the value is set, so a value that differs triggers
				// SetSensivityBySlider, which saves.
				gameInterface.SensitivitySlider.value = sensitivity;
			}
			if (gameInterface.SensitivityButton)
			{
				gameInterface.SensitivityButton.onClick.AddListener(SetSensivity);
			}
		}
	}

	void SetSensivityBySlider(float value)
	{
		sensitivity = Mathf.Clamp01(value);
		PlayerPrefs.SetFloat("sensitivity", sensitivity);
		if (joystick)
		{
			joystick.sensitivity = sensitivity;
		}
	}

	void SetSensivity()
	{
		// Any positive value becomes 0 and zero becomes 1, so 0.5 turns into 0. Saving happens
		// only through the slider's change event.
		sensitivity = sensitivity > 0f ? 0f : 1f;
		if (gameInterface.SensitivitySlider)
		{
			gameInterface.SensitivitySlider.value = sensitivity;
		}
		if (joystick)
		{
			joystick.sensitivity = sensitivity;
		}
	}

	void Start()
	{
		Invector.vInput.instance.inputDevice = Invector.InputDevice.Mobile;
	}
}
