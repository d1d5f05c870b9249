/*
 * Plays menu music and one-shot effects and keeps the two volume settings. Awake restores the
 * volumes from PlayerPrefs and builds lookup tables from the inspector lists. Start then listens
 * to the menu state, so each panel's clip plays, and to the sound panel, so slider changes are
 * saved and applied. An effect plays on a free pooled source, on a dedicated source that gets
 * interrupted, or on a source passed in by the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Управляет звуками и музыкой
/// </summary>
public class SoundManager : MonoBehaviour
{
    private MenuState currentState;

    [Header("Music:")]
    public List<PanelMusic> musicForPanel;
    Dictionary<MenuState, AudioClip> musicDictionary = new Dictionary<MenuState, AudioClip>();
    [Header("Sounds:")]
    public List<Sounds> soundsForGame;
    Dictionary<SoundType, AudioClip> soundDictionary = new Dictionary<SoundType, AudioClip>();
    [Header("Audiosources:")]
    public AudioSource musicSource;
    public AudioSource[] soundSources;
    public AudioSource playerOneShotSoundSource;

    #region Singleton
    public static SoundManager Instance { get; private set; }
    private void Awake()
    {
        // A later copy destroys its own object, leaving the first one as Instance.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else Instance = this;

        // A missing key is written with the field default of 0.5; an existing key replaces that
        // default.
        if (!PlayerPrefs.HasKey("soundVolume")) PlayerPrefs.SetFloat("soundVolume", soundVolume);
        else soundVolume = PlayerPrefs.GetFloat("soundVolume", 0.5f);
        if (!PlayerPrefs.HasKey("musicVolume")) PlayerPrefs.SetFloat("musicVolume", musicVolume);
        else musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.5f);

        if (musicForPanel.Count > 0)
        {
            foreach (var item in musicForPanel)
            {
                // Dictionary.Add throws on a repeated state or sound type, so each list must hold
                // unique keys.
                musicDictionary.Add(item.state, item.clip);
            }
        }

        if (soundsForGame.Count > 0)
        {
            foreach (var item in soundsForGame)
            {
                soundDictionary.Add(item.type, item.clip);
            }
        }
    }
    #endregion

    [Header("Sound panel:")]
    /// <summary>
    /// Панель со звуком и музыкой в меню
    /// </summary>
    public SoundPanel soundPanel;

    /// <summary>
    /// Громкость для звуков
    /// </summary>
    private float soundVolume = 0.5f;

    /// <summary>
    /// Громкость для музыки
    /// </summary>
    private float musicVolume = 0.5f;

    private void Start()
    {
        if (MenuManager.Instance)
        {
            // Without a MenuManager the state stays at the enum's default value.
            currentState = MenuManager.Instance.state;
            MenuManager.Instance.setStateAction += SetMusicForPanel;
        }

        // Called once directly so music starts for the state current at startup, since the
        // subscription only reports later changes.
        SetMusicForPanel(currentState);

        if (soundPanel)
        {
            soundPanel.setMusicVolumeEvent += SaveMusic;
            soundPanel.setSoundVolumeEvent += SaveSound;

            // The on/off buttons show "off" only when the stored volume is exactly zero.
            soundPanel.SetMusicButton(musicVolume > 0f);
            soundPanel.SetMusicSlider(musicVolume);

            soundPanel.SetSoundButton(soundVolume > 0f);
            soundPanel.SetSoundSlider(soundVolume);

        }
    }

    private AudioClip musicClip;
    /// <summary>
    /// Устанавливает музыку, соответствующую текущей панели
    /// </summary>
    /// <param name="state"></param>
    void SetMusicForPanel(MenuState state)
    {
        // Checked before the lookup so the name comparison below is never reached with an empty
        // source clip.
        bool clipIsNull = musicSource != null && musicSource.clip == null;
        if (musicSource != null && musicDictionary.TryGetValue(state, out musicClip))
        {
            // Clips are matched by name, so moving between panels that share a clip keeps it
            // playing instead of restarting it.
            if (clipIsNull || musicSource.clip.name.CompareTo(musicClip.name) != 0)
            {
                musicSource.Stop();
                musicSource.clip = musicClip;
                musicSource.Play();
            }
        }
    }

    /// <summary>
    /// Сохраняет громкость звуков
    /// </summary>
    /// <param name="volume">Громкость</param>
    void SaveSound(float volume)
    {
        soundVolume = volume;
        PlayerPrefs.SetFloat("soundVolume", soundVolume);
        // Every pooled effect source takes the new volume; the dedicated player source is not
        // included.
        if (soundSources.Length > 0)
        {
            foreach (var item in soundSources)
            {
                item.volume = soundVolume;
            }
        }
    }
    /// <summary>
    /// Сохраняет громкость музыки
    /// </summary>
    /// <param name="volume">громкость</param>
    void SaveMusic(float volume)
    {
        musicVolume = volume;
        PlayerPrefs.SetFloat("musicVolume", musicVolume);
        if (musicSource)
        {
            musicSource.volume = musicVolume;
        }
    }

    /// <summary>
    /// Shared scratch value for all three play methods.
    /// </summary>
    AudioClip clip;
    /// <summary>
    /// Воспроизводит разовый звук определённого типа
    /// </summary>
    /// <param name="type"></param>
    public void PlaySound(SoundType type)
    {
        // Uses the first pooled source that is not playing; when all of them are busy the sound is
        // dropped.
        if (soundSources.Length > 0)
        {
            if (soundDictionary.ContainsKey(type))
            {
                clip = soundDictionary[type];
                if (clip != null)
                {
                    foreach (var item in soundSources)
                    {
                        if (!item.isPlaying)
                        {
                            item.PlayOneShot(clip);
                            break;
                        }
                    }
                }
            }
        }
    }

    public void PlayOneShotSound(SoundType type)
    {
        // Stops whatever the dedicated source is playing and replaces it, so a new sound always
        // cuts the previous one short.
        if (playerOneShotSoundSource)
        {

            if (soundDictionary.ContainsKey(type))
            {
                clip = soundDictionary[type];
                if (clip != null)
                {
                    playerOneShotSoundSource.Stop();
                    playerOneShotSoundSource.clip = clip;
                    playerOneShotSoundSource.loop = false;
                    playerOneShotSoundSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Воспроизводит разовый звук определённого типа в определённом источнике
    /// </summary>
    /// <param name="type"></param>
    public void PlaySound(SoundType type, ref AudioSource source)
    {
        // PlayOneShot lets overlapping calls mix on the caller's source rather than replacing each
        // other.
        if (source != null)
        {
            if (soundDictionary.ContainsKey(type))
            {
                clip = soundDictionary[type];
                if (clip != null)
                {
                    source.PlayOneShot(clip);
                }
            }
        }
    }
}
