/*
 * Central wiring point for a round: Awake stores the singleton and calls Init, which subscribes
 * the scene controllers' methods to each other's Action delegates. This makes menu start and stop,
 * mission win, player death and interface events fan out to the other components. Each
 * subscription sits behind a null check on the components it uses, so a reference left empty in
 * the Inspector simply drops those handlers. A win and a death both end in the ViewWinLosePanel
 * coroutine, which saves, hides the game panel, waits two seconds, then shows the result panel and
 * resets the player. Starting a round goes through CreateLevelAndStart, which resets mission money
 * before the mission manager builds the level.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Основной класс, в котором стартует игра и создаются события
/// </summary>
public class GameManager : MonoBehaviour {
    /// <summary>
    /// Cached singleton; the Instance getter only searches the scene while this is still null, for
    /// example when something asks for it before this Awake has run.
    /// </summary>
    private static GameManager instance;

    public MenuManager menuManager;
    public MissionManager missionManager;

    public PlayerController playerController;
    public ShooterTopDownCursor shooterTopDownCursor;

    public GameInterface gameInterface;

    public WeaponShop weaponShop;
    public HelpfulShop helpfulShop;

    public TutorialController tutorialController;
    public BonusesController bonusesController;

    public BotsController botsController;

    public PlayerWeaponController playerWeaponController;
    public BulletController bulletController;

    public ToolsController toolsController;
    public MinimapController minimapController;

    /// <summary>
    /// Raised with true on a win and false on a loss, only after the two-second wait in
    /// ViewWinLosePanel; MenuManager.SetEndRound stores the value for its later event strings.
    /// </summary>
    public System.Action<bool> SetEndRoundAction;

    public static GameManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<GameManager>();
            return instance;
        }
    }

    void Awake()
    {
        // Overwrites any instance the getter found earlier, so the last GameManager to wake
        // becomes the singleton.
        instance = this;
        Init();      
    }

    /// <summary>
    /// Создаем события между классами
    /// </summary>
    public void Init()
    {
        // Everything in this block hangs off MenuManager's delegates. The order of += matters
        // because a multicast delegate invokes handlers in the order they were added:
        // CreateLevelAndStart resets mission money and builds the level info before the weapon,
        // cursor, interface, bot and tool start handlers added below run.
        if (menuManager)
        {
            SetEndRoundAction += menuManager.SetEndRound;

            menuManager.startGameAction += CreateLevelAndStart;
            menuManager.stopGameAction += StopGameAndGoMenu;
            // A Play click goes straight back into MenuManager.StartGame, which switches to the
            // Game state and then raises startGameAction.
            menuManager.clickPlayAction += menuManager.StartGame;

            if (weaponShop)
                menuManager.startGameAction += weaponShop.SetImage;

            if (shooterTopDownCursor)
            {
                menuManager.startGameAction += shooterTopDownCursor.StartCursor;
                menuManager.stopGameAction += shooterTopDownCursor.StopCursor;
            }

            if (bulletController)
                menuManager.stopGameAction += bulletController.DeactivateAllBullets;

            if (playerWeaponController)
            {
                menuManager.startGameAction += playerWeaponController.ChangeWeaponForMission;
                // On stop, shooting is halted before the weapon controller is deactivated, in that
                // order.
                menuManager.stopGameAction += playerWeaponController.StopShooting;
                menuManager.stopGameAction += playerWeaponController.Deactivate;

                // Adding ammo returns the menu to the Game state and running out switches to the
                // AddAmmo state, so ammo changes move between panels through SetMenuState.
                playerWeaponController.AddAmmoAction += menuManager.ReturnToGame;
                playerWeaponController.NoAmmoAction += menuManager.ViewAmmoPanel;
            }

            if (gameInterface)
            {
                menuManager.startGameAction += gameInterface.StartRound;
                menuManager.startGameAction += gameInterface.HideMessagePanel;
                menuManager.startGameAction += gameInterface.SetParamsForUI;

                if (gameInterface.missionHeaderPanel)
                { 
                    // Header icons are cleared both when a round starts and when it stops, so no
                    // icon from the previous mission survives into the next one.
                    menuManager.startGameAction += gameInterface.missionHeaderPanel.DeactivateIcons;
                    menuManager.stopGameAction  += gameInterface.missionHeaderPanel.DeactivateIcons;
                }
            }

            if (playerController)
            {
                // Armor data is saved on both pause and resume, since PauseButton raises
                // pauseAction in either case.
                menuManager.pauseAction += playerController.SaveArmorData;
                menuManager.startGameAction += playerController.InitShop;
            }

            if (botsController)
            {
                menuManager.startGameAction += botsController.StartRound;
                menuManager.stopGameAction += botsController.StopBotCoroutine;
            }

            if (toolsController)
            {
                menuManager.startGameAction += toolsController.StartRound;
                menuManager.stopGameAction += toolsController.CompleteMission;
            }

            if (bonusesController)
            {
                menuManager.stopGameAction  += bonusesController.DespawnBonuses;
                menuManager.startGameAction += bonusesController.SpawnBonuses;
            }

            if (minimapController)
            {
                // Minimap cursors get the same treatment as the header icons: they are cleared on
                // both start and stop.
                menuManager.startGameAction += minimapController.DeactivateCursors;
                menuManager.stopGameAction  += minimapController.DeactivateCursors;
            }
        }

        if(missionManager)
        {
            if(gameInterface)
            {
                missionManager.setMissionTextAction += gameInterface.SetMissionText;
            }

            // A mission win funnels into the delayed result panel. The coroutine runs up to its
            // first yield inside this call, and only then do the handlers added below stop the
            // cursor, bonuses, bullets, shooting and bots.
            missionManager.WinLevelAction += WinGameAndCleanLevel;

            if (shooterTopDownCursor)
                missionManager.WinLevelAction += shooterTopDownCursor.StopCursor;
            if(bonusesController)
            {
                missionManager.WinLevelAction += bonusesController.DeactivateBonuses;
                missionManager.WinLevelAction += bonusesController.DespawnBonuses;
            }
            if(bulletController)
                missionManager.WinLevelAction += bulletController.DeactivateAllBullets;

            if (playerController)
            {
                missionManager.WinLevelAction += playerController.SaveArmorData;
                missionManager.SetStartPosition += playerController.SetPosition;
            }

            if (playerWeaponController)
                missionManager.WinLevelAction += playerWeaponController.StopShooting;
            if (shooterTopDownCursor)
                missionManager.WinLevelAction += shooterTopDownCursor.StopCursor;

            if (botsController)
                missionManager.WinLevelAction += botsController.StopBotCoroutine;

            if(toolsController)
            {
                // The mission type reported by the mission manager decides which tools the tools
                // controller sets up.
                missionManager.CheckMissionTypeAction += toolsController.SetTools;             
            }
        }

        if (gameInterface)
        {
            if(toolsController)
            {         
                toolsController.ActivateToolAction      += gameInterface.ActivateUseButton;
                toolsController.SetTimeForBarricade     += gameInterface.SetBarricadeTimer;
                toolsController.StopBarricadeDestroying += gameInterface.StopBarricadeTimer;

                if(gameInterface.missionHeaderPanel)
                   toolsController.SetToolActiveAction   += gameInterface.missionHeaderPanel.SetIconActive;
            }

            if (playerController)
            {
                playerController.useFirstAidKitAction += gameInterface.SetFirstAidKits;
                playerController.useEnergyDrinkAction += gameInterface.SetEnergyDrinks;
                playerController.setPlayerStatsAction += gameInterface.SetHealthAndArmor;
                playerController.playerDamageAction   += gameInterface.ViewDamageOnScreen;
            }
            if (helpfulShop)
            {
                helpfulShop.buyEnergyDrinkAction  += gameInterface.SetEnergyDrinks;
                helpfulShop.buyFirstAidKitAction  += gameInterface.SetFirstAidKits;
            }
            if (playerWeaponController)
            {
                if(gameInterface.ChangeWeaponButton)
                    gameInterface.ChangeWeaponButton.onClick.AddListener(playerWeaponController.ChangeWeapon);

                playerWeaponController.SetWeaponTypeAction  += gameInterface.SetGamePanelButtons;
                playerWeaponController.GetWeaponsAction     += gameInterface.SetChangeWeaponButton;
                playerWeaponController.ReloadAmmoAction     += gameInterface.ReloadBar;
                playerWeaponController.ShootingAction       += gameInterface.CheckWeapon;

                // This link runs the other way: the interface calls WeaponsCount on the weapon
                // controller when its reload coroutine stops.
                gameInterface.StopReloadCoroutine           += playerWeaponController.WeaponsCount;

                playerWeaponController.ChangeAmmoAction      += gameInterface.CheckWeapon;      
                // Both the finished ammo change and the shooting event lead to CheckWeapon, while
                // the start of an ammo change disables the weapon buttons until then.
                playerWeaponController.StartChangeAmmoAction += gameInterface.DeactivateWeaponButtons;
            }
            
            if (gameInterface.FirstAidButton && playerController)
                gameInterface.FirstAidButton.onClick.AddListener(playerController.AddHealth);
            if (gameInterface.EnergyDrinkButton && playerController)
                gameInterface.EnergyDrinkButton.onClick.AddListener(playerController.AddStamina);

            if (bonusesController)
            {
                bonusesController.SetEventAction += gameInterface.SetEventMessage;
            }
            if (gameInterface.missionHeaderPanel && missionManager)
            {
                gameInterface.missionHeaderPanel.openMissionInfoAction += missionManager.SetMissionPanel;
            }
            if(gameInterface.missionPanel && missionManager)
            {
                missionManager.setMissionPanelAction += gameInterface.missionPanel.SetPanel;
            }

            if(weaponShop)
            {
                weaponShop.ChangeWeaponSpriteAction += gameInterface.SetWeaponImage;
            }
        }

        if(playerController)
        {
            // Death shares the cleanup chain used for a mission win, except that the result
            // coroutine receives false and armor data is not saved by this chain.
            playerController.playerDeadAction += StopGameAndCleanLevel;
            if (shooterTopDownCursor)
                playerController.playerDeadAction += shooterTopDownCursor.StopCursor;
            if(bonusesController)
            {
                playerController.playerDeadAction += bonusesController.DeactivateBonuses;
                playerController.playerDeadAction += bonusesController.DespawnBonuses;

                bonusesController.UpdateInterfaceAction += playerController.ViewFirstAidKits;
            }
            if (bulletController)
                playerController.playerDeadAction += bulletController.DeactivateAllBullets;

            if (botsController)
                playerController.playerDeadAction += botsController.StopBotCoroutine;
            if (playerWeaponController)
                playerController.playerDeadAction += playerWeaponController.StopShooting;
        }
    }

    /// <summary>
    /// Скрываем интерфейс
    /// </summary>
    public void StopGameAndGoMenu()
    {
        // Only shows the loading view; the actual stopping is done by the other stopGameAction
        // handlers wired in Init.
        if (gameInterface)
            gameInterface.ViewLoading();
    }

    /// <summary>
    /// Возвращаемся в меню с проигрышем
    /// </summary>
    public void StopGameAndCleanLevel()
    {
        StartCoroutine(ViewWinLosePanel(false));
    }

    /// <summary>
    /// Выигрываем и возвращаемся в меню
    /// </summary>
    public void WinGameAndCleanLevel()
    {
        StartCoroutine(ViewWinLosePanel(true));
    }
    /// <summary>
    /// Завершение раунда
    /// </summary>
    /// <param name="isWin"></param>
    /// <returns></returns>
    IEnumerator ViewWinLosePanel(bool isWin)
    {
        // These three steps run synchronously inside whichever handler ended the round: the save,
        // hiding the game panel and the win or lose sound.
        if (SaveManager.Instance)
            SaveManager.Instance.SaveData();           
        if (menuManager)
            menuManager.DeactivatePanel(MenuState.Game);
        if (SoundManager.Instance)
            SoundManager.Instance.PlayOneShotSound(isWin ? SoundType.WIN : SoundType.LOSE);

        // The event string, end-round flag, result panel and player reset all follow only after
        // this two-second pause.
        yield return new WaitForSeconds(2f);

        // Appends saveCell.LEVEL to the prefix, e.g. a win on level 3 sends "Win Level 3".
        if (LANRIDORFlurry.Instance && SaveManager.Instance)
            LANRIDORFlurry.Instance.pSetEventStr((isWin ? "Win Level " : "Lose Level ") + SaveManager.Instance.saveCell.LEVEL);
        // Raised before SetMenuState, so MenuManager already holds the result when the WinLose
        // panel becomes active.
        if (SetEndRoundAction != null)
            SetEndRoundAction(isWin);
        if(menuManager)
        {
            menuManager.SetMenuState(MenuState.WinLose);
            if (gameInterface)
                gameInterface.SetWinLosePanel(isWin, MoneyController.Instance == null ? "0" : MoneyController.Instance.MissionMoney.ToString());
        }
        if(playerController)
        {
            // Whatever the result, the player gets AddHealth(100f) and is returned to the start
            // point, ready for the next round.
            playerController.AddHealth(100f);
            playerController.SetStartPoint();

            if (playerWeaponController)
                playerWeaponController.DeactivateWeapon   (playerWeaponController.gameObject);
        }
        // Show receives "win" or "lose" as its key.
        if (GBNHZshow.Instance)
            GBNHZshow.Instance.Show(isWin ? "win" : "lose");
    }

    /// <summary>
    /// Инициализируем миссию
    /// </summary>
    private void CreateLevelAndStart()
    {
        // Mission money is zeroed first so the result panel of this round only counts what was
        // earned in it; the level info is then created before the tutorial check.
        if (MoneyController.Instance)
            MoneyController.Instance.ResetMissionMoney();
        if (missionManager)
            missionManager.CreateLevelInfo();
        if(tutorialController)
            tutorialController.CheckTutorial();
    }
}
