/*
 * Drives the in-game HUD as a scene-wide singleton. Other game code calls its public methods to
 * push money, health and armor, consumable counts, weapon state, mission text and win/lose results
 * into Unity UI elements. Most methods check their inspector reference first, so an unassigned
 * element is skipped. Timed effects run as coroutines: event text, damage flash, reload bar,
 * barricade countdown and loading panel. All but the loading panel keep a handle, so a new call
 * stops the running one first. A running reload is cancelled by ChangeWeapon and StartRound, which
 * then invoke StopReloadCoroutine so the reload's owner can stop its own side.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;

// Game user interface:
// Financial information
// Game info: Health, weapon ammo, mission info...
// Win/lose panel
// Pause panel

public class GameInterface : MonoBehaviour
{
    /// <summary>
    /// Set by every Awake with no duplicate check, so the last GameInterface to wake is the one
    /// callers reach.
    /// </summary>
    public static GameInterface Instance { get; private set; }

    /// <summary>
    /// Every entry shows the same balance, and SetMoneyText writes to each without a null check, so
    /// all slots must be assigned.
    /// </summary>
    public Text[] moneyText;
    public GameObject noMoneyPanel;

    //Health and armor bars:
    public Image HealthSlider;
    public Image ArmorSlider;
    // Mission info:
    public Text MissionText;
    public Text EventText;
    // Game elements:
    [Header("Game elements:")]
    public Button FirstAidButton;
    public Image FirstAidIcon;
    public Text FirstAidText;
    public Button EnergyDrinkButton;
    public Text EnergyDrinkText;
    public Button ShootingButton;
    public Button ReloadButton;
    public Button ChangeWeaponButton;
    public Image WeaponChangedImage;
    public Image ReloadAmmoBar;
    public Image DamageImage;
    /// <summary>
    /// Written only by SetChangeWeaponButton(int). StartReload reads it to decide whether to lock
    /// and later unlock the change-weapon button.
    /// </summary>
    private bool isMoreOneWeapon;

    [Header("Weapon elements:")]
    public Image ShootingButtonImage;
    public Sprite ShootWeaponSprite;
    public Sprite MeleeWeaponSprite;
    public Image ChangeButtonImage;
    public Sprite ShootWeaponChangeSprite;
    public Sprite MeleeWeaponChangeSprite;
    public GameObject AmmoPanel;

    // Sensivity for controllers:
    [Header("Sensivity:")]
    public Slider SensitivitySlider;
    public Button SensitivityButton;

    // For game result:
    [Header("Win/lose panel:")]
    public Image WinLoseHeaderImage;
    public Sprite WinSprite;
    public Sprite LoseSprite;
    public Text WinLoseHeaderText;
    public Text ScoreLevelText;
    public Button ShopButton;
    public Button MenuButton;
    public Button NextLevelButton;
    public Image NextLevelIcon;
    public Sprite NextLevelSprite;
    public Sprite RestartLevelSprite;

    // Pause panel:
    [Header("Pause panel:")]
    public Text PauseMissionText;

    // Loading panel:
    [Header("Loading panel:")]
    public GameObject LoadingPanel;

    // Add ammo panel:
    [Header("Add / no ammo panel:")]
    public GameObject AddAmmoPanel;

    public GameObject NoAmmoPanel;

    // Rate as:
    [Header("Rate as panel:")]
    public GameObject RateAsPanel;

    //Timer of barricade building:
    [Header("Barricade UI:")]
    public Button UseButton; //Action button "Use"

    public GameObject BarricadeTimer;
    public Image BarricadeImageSlider;
    /// <summary>
    /// Handle for the running barricade countdown, so a restart or StopBarricadeTimer can stop it.
    /// </summary>
    private Coroutine barricadeCoroutine;

    // Mission/trigger panel:
    [Header("Mission panel UI:")]
    public MessagePanel messagePanel;

    public MissionHeaderPanel missionHeaderPanel;
    public MissionPanel missionPanel;
    [HideInInspector]
    public ChangeButtonSprite rubButtonChange;

    private Coroutine eventTextCoroutine;
    private Coroutine reloadCoroutine;
    /// <summary>
    /// Invoked only when a running reload is cancelled by StartRound or ChangeWeapon, never when
    /// the reload bar finishes normally.
    /// </summary>
    public Action StopReloadCoroutine;
    private Coroutine damageCoroutine;
    /// <summary>
    /// One 1 s wait object, reused by every damage flash.
    /// </summary>
    private YieldInstruction yiDamage = new WaitForSeconds(1.0f);
    /// <summary>
    /// One 0.02 s step for the reload bar, matching the constant 0.02f used in StartReload.
    /// </summary>
    private YieldInstruction yi = new WaitForSeconds(0.02f);

    /// <summary>
    /// Resets the HUD before any Start runs: full bars, consumable counts from the save (or zero
    /// without one), and hidden reload bar, rating panel, barricade timer and Use button.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        SetHealthAndArmor(1f, 1f);
        if (SaveManager.Instance && SaveManager.Instance.saveCell)
        {
            SetFirstAidKits(SaveManager.Instance.saveCell.FIRST_AID_KIT);
            SetEnergyDrinks(SaveManager.Instance.saveCell.ENERGY_DRINK);
        }
        else
        {
            SetFirstAidKits(0);
            SetEnergyDrinks(0);
        }
        if (ReloadAmmoBar)
        {
            ReloadAmmoBar.gameObject.SetActive(false);
        }
        if (RateAsPanel)
        {
            RateAsPanel.SetActive(false);
        }
        StopBarricadeTimer();
        DeactivateUseButton();
    }

    /// <summary>
    /// The same mission text goes to the HUD and to the pause panel, so both stay in step.
    /// </summary>
    public void SetMissionText(string missionText)
    {
        if (MissionText)
        {
            MissionText.text = missionText;
        }
        if (PauseMissionText)
        {
            PauseMissionText.text = missionText;
        }
    }

    public void SetWeaponImage(Sprite weaponSprite)
    {
        if (WeaponChangedImage)
        {
            WeaponChangedImage.sprite = weaponSprite;
        }
    }

    // Following methods for main menu interface (store panel etc.):
    public void CloseNoMoneyPanel()
    {
        if (noMoneyPanel)
        {
            noMoneyPanel.SetActive(false);
        }
    }

    public void OpenNoMoneyPanel()
    {
        if (noMoneyPanel)
        {
            noMoneyPanel.SetActive(true);
        }
    }

    // Start UI:
    private void Start()
    {
        // Adds nothing to the balance. It runs in Start, after every Awake, so MoneyController and
        // this UI both exist.
        if (MoneyController.Instance)
        {
            MoneyController.Instance.AddMoney(0);
        }
    }

    public void SetMoneyText(int money)
    {
        for(int i = 0; i < moneyText.Length; i++)
        {
            moneyText[i].text = money.ToString();
        }
    }

    // Initialize Interface:
    public void SetParamsForUI()
    {
        if (EventText)
        {
            EventText.text = string.Empty;
        }
    }

    //TriggerHintTextSetup:
    public void SetEventMessage(string text, float time)
    {
        // The time argument is not passed on; the message panel hides itself after its own 3 s.
        ViewMessagePanel(text, null);
    }

    public void SetEventText(string text, float time)
    {
        if (EventText)
        {
            EventText.text = text;
            // Stops the old timer so it cannot clear newer text early. For example, text A for 5 s
            // and then text B for 10 s at 1 s would otherwise vanish at 5 s instead of 11 s.
            if(eventTextCoroutine != null)
            {
                StopCoroutine(eventTextCoroutine);
                eventTextCoroutine = null;
            }
            eventTextCoroutine = StartCoroutine(ViewEventText(time));
        }
    }

    private IEnumerator ViewEventText(float time)
    {
        // Scaled time, so the text stays up while MissionPanel holds the time scale near zero.
        yield return new WaitForSeconds(time);
        EventText.text = string.Empty;
    }

    // Ammo:
    // Special interface event:
    public void ViewAddAmmoPanel()
    {
        if (AddAmmoPanel)
        {
            AddAmmoPanel.SetActive(true);
        }
    }

    public void ViewNoAmmoPanel()
    {
        if (NoAmmoPanel)
        {
            NoAmmoPanel.SetActive(true);
        }
    }

    //Health and armor:
    public void SetHealthAndArmor(float rateHealth, float rateArmor)
    {
        if (HealthSlider)
        {
            // Rates are fractions from 0 to 1; Unity clamps fillAmount into that range.
            HealthSlider.fillAmount = rateHealth;
        }
        if (ArmorSlider)
        {
            ArmorSlider.fillAmount = rateArmor;
        }
    }

    // Equipment (First aid kit, energy drink set for button interactable:
    public void SetFirstAidKits(int number)
    {
        if (FirstAidText)
        {
            FirstAidText.text = number.ToString();
        }
        if (FirstAidButton)
        {
            // Enabled only for one or more kits; zero or a negative count disables the button.
            FirstAidButton.interactable = number > 0;
        }
    }

    public void SetEnergyDrinks(int number)
    {
        if (EnergyDrinkText)
        {
            EnergyDrinkText.text = number.ToString();
        }
        if (EnergyDrinkButton)
        {
            EnergyDrinkButton.interactable = number > 0;
        }
    }

    // Win/lose panel:
    public void SetWinLosePanel(bool isWon, string scores)
    {
        if (DamageImage)
        {
            // Hides a damage flash in progress. A running flash coroutine can only switch it off
            // again, so it stays hidden.
            DamageImage.gameObject.SetActive(false);
        }
        if (WinLoseHeaderImage && WinSprite && LoseSprite)
        {
            WinLoseHeaderImage.sprite = isWon ? WinSprite : LoseSprite;
        }
        if (WinLoseHeaderText)
        {
            WinLoseHeaderText.text = isWon ? "WIN" : "LOSE";
        }
        // If loose mission -> restart level, in other case switch to next level:
        if (NextLevelButton)
        {
            // The button is always shown; only its icon changes. Shop appears only on a win and
            // Menu only on a loss.
            NextLevelButton.gameObject.SetActive(true);
            if (NextLevelIcon && NextLevelSprite && RestartLevelSprite)
            {
                NextLevelIcon.sprite = isWon ? NextLevelSprite : RestartLevelSprite;
            }
        }
        if (ShopButton)
        {
            ShopButton.gameObject.SetActive(isWon);
        }
        if (MenuButton)
        {
            MenuButton.gameObject.SetActive(!isWon);
        }
        if (ScoreLevelText)
        {
            // For example, a scores value of "150" is shown as "+150".
            ScoreLevelText.text = "+" + scores;
        }
    }

    // Start round -> round start events:
    public void StartRound()
    {
        // Repeats Awake's consumable reset and also restores the weapon buttons: shoot shown,
        // reload hidden.
        if (DamageImage)
        {
            DamageImage.gameObject.SetActive(false);
        }
        if (SaveManager.Instance && SaveManager.Instance.saveCell)
        {
            SetFirstAidKits(SaveManager.Instance.saveCell.FIRST_AID_KIT);
            SetEnergyDrinks(SaveManager.Instance.saveCell.ENERGY_DRINK);
        }
        else
        {
            SetFirstAidKits(0);
            SetEnergyDrinks(0);
        }
        if (ReloadAmmoBar)
        {
            ReloadAmmoBar.gameObject.SetActive(false);
        }
        if (ShootingButton)
        {
            ShootingButton.gameObject.SetActive(true);
        }
        if (ReloadButton)
        {
            ReloadButton.gameObject.SetActive(false);
        }
        if (RateAsPanel)
        {
            RateAsPanel.SetActive(false);
        }
        // A reload still running from the last round is cancelled before the reload bar can
        // reappear.
        if(reloadCoroutine != null)
        {
            StopCoroutine(reloadCoroutine);
            reloadCoroutine = null;
            if(StopReloadCoroutine != null)
            {
                StopReloadCoroutine();
            }
        }
    }

    public void ViewDamageOnScreen()
    {
        if (DamageImage)
        {
            // Restarting keeps the flash on for 1 s after the latest hit: hits at 0 s and 0.6 s
            // keep it visible until 1.6 s.
            if (damageCoroutine != null)
            {
                StopCoroutine(damageCoroutine);
            }
            damageCoroutine = StartCoroutine(DamageSprite());
        }
    }

    private IEnumerator DamageSprite()
    {
        DamageImage.gameObject.SetActive(true);
        yield return yiDamage;
        DamageImage.gameObject.SetActive(false);
    }

    // Weapon change:

    public void CheckWeapon(bool hasAmmo)
    {
        // Exactly one of the two buttons is visible: shoot while there is ammo, reload when there
        // is none.
        if (ReloadButton)
        {
            ReloadButton.gameObject.SetActive(!hasAmmo);
        }
        if (ShootingButton)
        {
            ShootingButton.gameObject.SetActive(hasAmmo);
        }
    }

    public void DeactivateWeaponButtons()
    {
        if (ReloadButton)
        {
            ReloadButton.gameObject.SetActive(false);
        }
        if (ShootingButton)
        {
            ShootingButton.gameObject.SetActive(false);
        }
    }

    public void ChangeWeapon(bool hasAmmo)
    {
        CheckWeapon(hasAmmo);
        // Any reload in progress belongs to the previous weapon, so it is cancelled and its owner
        // is told.
        if (reloadCoroutine != null)
        {
            StopCoroutine(reloadCoroutine);
            reloadCoroutine = null;
            if (StopReloadCoroutine != null)
            {
                StopReloadCoroutine();
            }
        }
        if (ReloadAmmoBar)
        {
            ReloadAmmoBar.gameObject.SetActive(false);
        }
    }

    // Reload:
    public void ReloadBar(float timer)
    {
        // All four elements are required because StartReload uses them without checks.
        if (ReloadAmmoBar && ChangeWeaponButton && ShootingButton && ReloadButton)
        {
            if (reloadCoroutine != null)
            {
                // A repeated call restarts the bar from empty.
                StopCoroutine(reloadCoroutine);
            }
            reloadCoroutine = StartCoroutine(StartReload(timer));
        }
    }

    private IEnumerator StartReload(float timer)
    {
        float t = timer;
        // Fill added per 0.02 s step. A 1.5 s reload gives a dt of about 0.0133 over about 75
        // steps, so the fill reaches about 1. Each step also lasts at least one frame, so at low
        // frame rates the bar takes longer than the timer.
        float dt = 0.02f / timer;
        ReloadAmmoBar.gameObject.SetActive(true);
        ReloadAmmoBar.fillAmount = 0f;
        if (isMoreOneWeapon)
        {
            ChangeWeaponButton.interactable = false;
        }
        // Both buttons are hidden during the reload. At the end only the shoot button returns and
        // reload stays hidden.
        ShootingButton.gameObject.SetActive(false);
        ReloadButton.gameObject.SetActive(false);
        while (t > 0.0f)
        {
            t -= 0.02f;
            yield return yi;
            ReloadAmmoBar.fillAmount += dt;
        }
        ReloadAmmoBar.gameObject.SetActive(false);
        if (isMoreOneWeapon)
        {
            ChangeWeaponButton.interactable = true;
        }
        ShootingButton.gameObject.SetActive(true);
    }

    // Can we change weapon
    public void SetChangeWeaponButton(bool isActive)
    {
        if (ChangeWeaponButton)
        {
            ChangeWeaponButton.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// One weapon or none leaves the change button hidden and non-interactable. The flag is updated
    /// only when the button is assigned.
    /// </summary>
    public void SetChangeWeaponButton(int weaponsCount)
    {
        if (ChangeWeaponButton)
        {
            isMoreOneWeapon = weaponsCount > 1;
            ChangeWeaponButton.interactable = isMoreOneWeapon;
            SetChangeWeaponButton(isMoreOneWeapon);
        }
    }

    // Following methods for 2D stage loading interface:
    public void ViewLoading()
    {
        if (LoadingPanel)
        {
            // No handle is kept, so each call runs its own independent 3 s show and hide.
            StartCoroutine(ViewLoadingPanel());
        }
    }

    private IEnumerator ViewLoadingPanel()
    {
        LoadingPanel.SetActive(true);
        yield return new WaitForSeconds(3f);
        LoadingPanel.SetActive(false);
    }

    // For barricade methods: 
    public void SetBarricadeTimer(float timer)
    {
        // A zero or negative timer is ignored, which also keeps maxTimer above zero for the
        // division in ViewBarricadeTimer.
        if (timer > 0.0f && BarricadeImageSlider && BarricadeTimer)
        {
            BarricadeTimer.SetActive(true);
            if (barricadeCoroutine != null)
            {
                StopCoroutine(barricadeCoroutine);
            }
            barricadeCoroutine = StartCoroutine(ViewBarricadeTimer(timer));
        }
    }

    /// <summary>
    /// Also hides the Use button. Called at the end of ViewBarricadeTimer, it stops that same
    /// coroutine, which has nothing left to do.
    /// </summary>
    public void StopBarricadeTimer()
    {
        if (BarricadeTimer)
        {
            BarricadeTimer.SetActive(false);
        }
        DeactivateUseButton();
        if (barricadeCoroutine != null)
        {
            StopCoroutine(barricadeCoroutine);
            barricadeCoroutine = null;
        }
    }

    public void DeactivateUseButton()
    {
        if (UseButton)
        {
            UseButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Public, but a coroutine started here directly is not stored in barricadeCoroutine, so
    /// SetBarricadeTimer and StopBarricadeTimer cannot stop it.
    /// </summary>
    public IEnumerator ViewBarricadeTimer(float timer)
    {
        float maxTimer = timer;
        while (timer > 0.0f)
        {
            yield return null;
            // Each rendered frame subtracts its scaled time, so a 3 s timer lasts 3 s of play and
            // stands still in a pause.
            timer -= Time.deltaTime;
            // The bar drains from full to empty: with maxTimer 3, after 1.2 s the fill is 0.6.
            BarricadeImageSlider.fillAmount = timer / maxTimer;
        }
        StopBarricadeTimer();
    }

    // For reloading & barricade
    public void ActivateUseButton()
    {
        if (UseButton)
        {
            UseButton.gameObject.SetActive(true);
        }
    }

    public void ViewMessagePanel(string msg, Sprite icon = null)
    {
        if (messagePanel)
        {
            // MessagePanel.SetPanel ignores an empty message and leaves the panel as it was.
            messagePanel.SetPanel(msg, icon);
        }
    }

    public void HideMessagePanel()
    {
        if (messagePanel)
        {
            // Deactivating the object also stops its pending hide coroutine, as Unity does for
            // inactive objects.
            messagePanel.gameObject.SetActive(false);
        }
    }

    //Access weapon changed buttons - lite version:
    public void SetGamePanelButtons(bool isMeleeWeapon)
    {
        if (ChangeButtonImage && MeleeWeaponChangeSprite && ShootWeaponChangeSprite)
        {
            // The change button shows the other kind of weapon: a melee weapon gets the shoot
            // sprite.
            ChangeButtonImage.sprite = isMeleeWeapon ? ShootWeaponChangeSprite : MeleeWeaponChangeSprite;
        }
        if (ShootingButtonImage && MeleeWeaponSprite && ShootWeaponSprite)
        {
            ShootingButtonImage.sprite = isMeleeWeapon ? MeleeWeaponSprite : ShootWeaponSprite;
        }
        if (AmmoPanel)
        {
            AmmoPanel.SetActive(!isMeleeWeapon);
        }
        // For a melee weapon the shoot button is forced visible and reload hidden. For a ranged
        // weapon button visibility is left to CheckWeapon.
        if (isMeleeWeapon)
        {
            if (ReloadButton)
            {
                ReloadButton.gameObject.SetActive(false);
            }
            if (ShootingButton)
            {
                ShootingButton.gameObject.SetActive(true);
            }
        }
    }
}
