/*
 * Drives the menu as a state machine over MenuState. SetMenuState records the previous state,
 * shows the GameObjects of the Panel matching the new state, hides all others and applies that
 * panel's timeScale. Button methods switch state and raise the Action delegates for start, stop,
 * pause, shop opening and play clicks that GameManager and the shop subscribe to. The money text
 * is hooked to MoneyController once that exists, polling every half second if it wakes later. Most
 * actions also save through SaveManager and send an event string through LANRIDORFlurry when those
 * singletons are present.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;


/// <summary>
/// Основной класс управления меню и общими действиями в игре
/// </summary>
public class MenuManager : MonoBehaviour {
    private static MenuManager instance;

    /// <summary>
    /// Other code reads prevState right after SetMenuState: OpenShop here and
    /// ShopControllerNew.OpenShop both use it to learn which state the player came from.
    /// </summary>
    [HideInInspector]
    public MenuState state, prevState;
    public List<Panel> panels;

    protected Panel currentPanel;

    public GameInterface gameInterface;

    public Action openShopAction;
    public Action startGameAction;
    public Action stopGameAction;
    public Action<bool> pauseAction;
    public Action<MenuState> setStateAction;
    public Action clickPlayAction;
    public Action noAmmoAction;

    /// <summary>
    /// Result of the last round, set by GameManager through SetEndRound; it picks the suffix of the
    /// event strings below.
    /// </summary>
    private bool isWin;

    public static MenuManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<MenuManager>();
            return instance;
        }
    }   

    /// <summary>
    /// Читы пока никак не используются
    /// </summary>
    /// <param name="left"></param>
    public void TapEnableCheats(bool left)
    {
    }

    /// <summary>
    /// Получаем результат миссии
    /// </summary>
    /// <param name="__isWin"></param>
    public void SetEndRound(bool __isWin)
    {
        isWin = __isWin;
    }

    public void SetMoreGamesEvent()
    {
        if (LANRIDORFlurry.Instance)
            LANRIDORFlurry.Instance.pSetEventStr("Tap More Games " + (isWin ? "WW" : "LW"));
    }

    public void SetRateAppEvent()
    {
        if (LANRIDORFlurry.Instance)
            LANRIDORFlurry.Instance.pSetEventStr("Tap Rate App " + (isWin ? "WW" : "LW"));
    }

    public void SerMainMenuEvent()
    {
        if (LANRIDORFlurry.Instance)
            LANRIDORFlurry.Instance.pSetEventStr("Tap Main Menu " + (isWin ? "WW" : "LW"));
    }

    public void _FlurryEvent(string eventName)
    {
        if (LANRIDORFlurry.Instance)
            LANRIDORFlurry.Instance.pSetEventStr(eventName);
    }

    private void Awake()
    {
        // Every scene load begins on the first screen because of this call.
        instance = this;
        SetMenuState(MenuState.FirstScreen);
        // Clearing prefs from the cheat GUI triggers RestartGame.
        LANRIDORCheatGUI.OnClearPrefs += RestartGame;
    }

    /// <summary>
    /// Сбрасываем данные и загружаем первую сцену
    /// </summary>
    private void RestartGame()
    {
        if (SaveManager.Instance)
            SaveManager.Instance.ClearData();
        if (MoneyController.Instance)
            MoneyController.Instance.ClearMoney();
        // Scene index 0 is loaded asynchronously only after the save data and money have been
        // cleared.
        SceneManager.LoadSceneAsync(0);
    }

    /// <summary>
    /// Основной старт + события покупки и добавления монет
    /// </summary>
    void Start()
    {
        // Start runs after Awake, so this overrides the timeScale that the FirstScreen panel
        // applied in Awake.
        Time.timeScale = 1;
        // Money wiring is skipped entirely when there is no interface or it has no moneyText
        // entries.
        if (gameInterface && gameInterface.moneyText.Length > 0)
        {
            if (MoneyController.Instance)
            {
                SetMoneyEvents();
            }
            else
            {
                StartCoroutine(SignCoroutine());
            }
        }
    }

    IEnumerator SignCoroutine()
    {
        // Polls through the shared yi instruction every half second until MoneyController has
        // woken, then wires the events once.
        while(MoneyController.Instance == null)
        {
            yield return yi;
        }
        SetMoneyEvents();
    }

    private void SetMoneyEvents()
    {
        MoneyController.Instance.addMoneyEvent += gameInterface.SetMoneyText;
        MoneyController.Instance.noMoneyEvent  += gameInterface.OpenNoMoneyPanel;
        // AddMoney(0) leaves the balance unchanged but raises addMoneyEvent, so the newly
        // subscribed text shows the current balance at once; it also triggers a save.
        MoneyController.Instance.AddMoney(0);
    }

    #region function
    public void ViewAmmoPanel()
    {
        SetMenuState(MenuState.AddAmmo);
    }

    public void ReturnToGame()
    {
        SetMenuState(MenuState.Game);
    }
    /// <summary>
    /// Открывает магазин
    /// </summary>
    public void OpenShop()
    {
        SetMenuState(MenuState.Shop);
        if (openShopAction != null)
            openShopAction();
        // Here prevState is the state held before Shop was set, so leaving a paused or finished
        // round for the shop stops the game first.
        if(prevState == MenuState.Pause || prevState == MenuState.WinLose)
        {
            if (stopGameAction != null)
                stopGameAction();
        }
        if (LANRIDORFlurry.Instance)
        { 
            // Opening the shop from the first screen sends one extra event before "Shop".
            if(prevState == MenuState.FirstScreen)
                LANRIDORFlurry.Instance.pSetEventStr("Tap Play Game MM");
            LANRIDORFlurry.Instance.pSetEventStr("Shop");
        }
    }

    public void CloseShop()
    {
        // Closing back to the menu saves and sends "Close Shop", whereas CloseShopFromGame only
        // saves.
        SetMenuState(MenuState.FirstScreen);
        SaveShopData(true);
    }

    public void CloseShopFromGame()
    {
        SetMenuState(MenuState.Game);
        SaveShopData();
    }

    /// <summary>
    /// Сохраняем данные по покупке, с аналитикой, если игрок в меню
    /// </summary>
    /// <param name="isMenu"></param>
    private void SaveShopData(bool isMenu = false)
    {
        if (SaveManager.Instance)
            SaveManager.Instance.SaveData();
        if(isMenu && LANRIDORFlurry.Instance)
            LANRIDORFlurry.Instance.pSetEventStr("Close Shop");
    }

    /// <summary>
    /// Возвращаем в меню с приветствием
    /// </summary>
    public void OpenFirstStartScreen()
    {
        SetMenuState(MenuState.FirstScreen);
    }

    public void CheckAndPlay()
    {
        if (clickPlayAction != null)
            clickPlayAction();
    }

    /// <summary>
    /// Запускаем уровень
    /// </summary>
    public void StartGame()
    {
        // Reads state before it becomes Game: starting from Shop sends "Close Shop", while
        // starting from WinLose only saves.
        SaveShopData(state != MenuState.WinLose);

        SetMenuState(MenuState.Game);
        // startGameAction fires only after the Game panel and its timeScale are in place.
        if (startGameAction != null)
            startGameAction();
    }

    public void PauseButton(bool isPause)
    {
        if (isPause)
        {
            SetMenuState(MenuState.Pause);
            if (SaveManager.Instance)
                SaveManager.Instance.SaveData();

            if (GBNHZshow.Instance)
                GBNHZshow.Instance.Show("pause");
        }
        else
        {
            SetMenuState(MenuState.Game);
            if (LANRIDORFlurry.Instance)
                LANRIDORFlurry.Instance.pSetEventStr("Tap Resume PW");
        }

        // Raised for both pausing and resuming, with the flag telling which.
        if (pauseAction != null)
            pauseAction(isPause);
    }

    /// <summary>
    /// Переходим на следующий уровень
    /// </summary>
    public void PlayNextLevel()
    {
        // Only switches to the Game state; unlike StartGame it raises no startGameAction.
        SetMenuState(MenuState.Game);
    }

    /// <summary>
    /// Открываем основное меню
    /// </summary>
    public void OpenMenu()
    {
        if (LANRIDORFlurry.Instance)
        {
            // Checked before SetMenuState changes state, so the event reflects the screen where
            // Main Menu was pressed.
            if (state == MenuState.WinLose)
                LANRIDORFlurry.Instance.pSetEventStr("Tap Main Menu " + (isWin ? "WW" : "LW"));
            else
                LANRIDORFlurry.Instance.pSetEventStr("Tap Main Menu PW");
        }
        SetMenuState(MenuState.FirstScreen);
        if (stopGameAction != null)
            stopGameAction();
        if (SaveManager.Instance)
            SaveManager.Instance.SaveData();
    }
    #endregion

    /// <summary>
    /// Отключаем указанную панель, чтобы не было пересечения панелей
    /// </summary>
    /// <param name="_state"></param>
    public void DeactivatePanel(MenuState _state)
    {
        int panelLength = panels.Count;
        for (int p = 0; p < panelLength; p++)
        {
            // Only the first panel entry with a matching state is hidden; state and timeScale stay
            // unchanged.
            if (panels[p].state == _state)
            {
                foreach (GameObject panel in panels[p].gameObjects)
                {
                    if (panel != null)
                        panel.SetActive(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Устанавливаем новую панель и деактивируем предыдущую
    /// </summary>
    /// <param name="_state"></param>
    public void SetMenuState(MenuState _state)
    {
        // Calling this with the current state makes prevState equal to state.
        prevState = state;
        state = _state;
        
        int panelLength = panels.Count;
        for (int p = 0; p < panelLength; p++)
        {
            // Matching panels are left as they are in this loop, and the last match becomes
            // currentPanel; every other panel's objects are hidden.
            bool isCurrentState = panels[p].state == state;
            if (isCurrentState)
            {
                currentPanel = panels[p];
            }
            else
            {
                foreach (GameObject panel in panels[p].gameObjects)
                {
                    if (panel != null)
                        panel.SetActive(false);
                }
            }
        }
        if (currentPanel != null)
        {
            foreach (GameObject panel in currentPanel.gameObjects)
            {
                if (panel != null)
                    panel.SetActive(true);
            }

            // The time scale always follows the active panel's own timeScale value.
            Time.timeScale = currentPanel.timeScale;
        }

        // Listeners get the new state only after panels and time scale have been applied.
        if (setStateAction != null)
            setStateAction(state);
    }

    public void GetRewardFreeMoney()
    {
        if (MoneyController.Instance)
        {
            // The reward amount is GBNHZinit.GetDelay("reward1") cast to int, so any fraction is
            // dropped.
            MoneyController.Instance.AddMoney((int) GBNHZinit.GetDelay("reward1"));
            if (LANRIDORFlurry.Instance)
                LANRIDORFlurry.Instance.pSetEventStr("Reward FreeMoney Shop Earned");
        }

    }

    public void GetRewardNoMoneyPanel()
    {
        if (MoneyController.Instance)
        {
            // Same as above but with the "reward2" key, after which the no-money panel is closed.
            MoneyController.Instance.AddMoney((int) GBNHZinit.GetDelay("reward2"));
            if (gameInterface)
                gameInterface.CloseNoMoneyPanel();
            if (LANRIDORFlurry.Instance)
                LANRIDORFlurry.Instance.pSetEventStr("Reward NoMoney Shop Earned");
        }
    }
    /// <summary>
    /// One WaitForSeconds instance, reused by every wait in SignCoroutine.
    /// </summary>
    YieldInstruction yi = new WaitForSeconds(0.5f);
}
