using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sound settings panel in the menu: the sliders set the music and sound volume, the buttons mute
/// them and bring back the volume they had. SoundManager saves the volumes it is told.
/// </summary>
public class SoundPanel : MonoBehaviour
{
    public Slider musicSlider;
    public Slider soundSlider;
    public Button musicButton;
    public Button soundButton;
    public Sprite buttonOn;
    public Sprite buttonOff;

    public Action<float> setMusicVolumeEvent;
    public Action<float> setSoundVolumeEvent;

    private float lastMusicVolume = 1f;
    private float lastSoundVolume = 1f;

    private void Awake()
    {
        if (musicSlider)
            musicSlider.onValueChanged.AddListener(SetMusicVolume);
        if (soundSlider)
            soundSlider.onValueChanged.AddListener(SetSoundVolume);
        if (musicButton)
            musicButton.onClick.AddListener(SwitchMusic);
        if (soundButton)
            soundButton.onClick.AddListener(SwitchSound);
    }

    private void SetMusicVolume(float volume)
    {
        SetMusicButton(volume > 0f);
        if (setMusicVolumeEvent != null)
            setMusicVolumeEvent(volume);
    }

    private void SetSoundVolume(float volume)
    {
        SetSoundButton(volume > 0f);
        if (setSoundVolumeEvent != null)
            setSoundVolumeEvent(volume);
    }

    /// <summary>
    /// Mutes, or gives back the volume the slider had before it was muted.
    /// </summary>
    private void SwitchMusic()
    {
        if (!musicSlider)
            return;
        if (musicSlider.value > 0f)
        {
            lastMusicVolume = musicSlider.value;
            musicSlider.value = 0f;
        }
        else
            musicSlider.value = lastMusicVolume;
    }

    private void SwitchSound()
    {
        if (!soundSlider)
            return;
        if (soundSlider.value > 0f)
        {
            lastSoundVolume = soundSlider.value;
            soundSlider.value = 0f;
        }
        else
            soundSlider.value = lastSoundVolume;
    }

    public void SetMusicButton(bool isOn)
    {
        if (musicButton && musicButton.image)
            musicButton.image.sprite = isOn ? buttonOn : buttonOff;
    }

    public void SetSoundButton(bool isOn)
    {
        if (soundButton && soundButton.image)
            soundButton.image.sprite = isOn ? buttonOn : buttonOff;
    }

    public void SetMusicSlider(float volume)
    {
        if (musicSlider)
            musicSlider.value = volume;
    }

    public void SetSoundSlider(float volume)
    {
        if (soundSlider)
            soundSlider.value = volume;
    }
}
