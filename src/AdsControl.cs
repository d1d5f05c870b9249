/*
 * Keeps a single AdsControl alive and, while a game runs, asks GBNHZshow to show "missiontrigger1"
 * once every gameInterval seconds of play. Start subscribes StartGame and StopGame to
 * MenuManager's start and stop actions. StartGame resets the countdown and launches the
 * GameTimeChecker coroutine, and StopGame cancels it. The countdown is the shared interval field,
 * which loses one per tick and is reset to gameInterval each time it reaches zero.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsControl : MonoBehaviour
{
    #region Настройки
    [Header("Использовать рекламу с условием по последнему урону")]
    [SerializeField] bool useLastDamageAds = true;
    [Header("Использовать рекламу 'Каждый K проигрыш (но, если уровень длится дольше N секунд - показ по окончанию, независимо от этой схемы)'")]
    [SerializeField] bool everyNLose = true;
    [SerializeField] int requiredKLoseCount = 2;
    [SerializeField] float secondsN = 180f;
    [SerializeField] float gameInterval = 150f;
    #endregion
    int countPauses;
    int countUpgrades;

    /// <summary>
    /// Stored in PlayerPrefs under "countWinLose"; GetInt returns 0 when the key has never been
    /// written.
    /// </summary>
    int CountWinLose 
    {
        get
        {
            return PlayerPrefs.GetInt("countWinLose");
        }
        set
        {
            PlayerPrefs.SetInt("countWinLose", value);
        }
    }

    #region Непосредственно для рекламы
    static AdsControl _instance;
    /// <summary>
    /// Returns the cached instance, otherwise looks for one in the scene, and as a last resort
    /// creates a new GameObject carrying the component.
    /// </summary>
    public static AdsControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdsControl>();
                if (_instance == null)
                {
                    _instance = new GameObject("AdsControl", typeof(AdsControl)).GetComponent<AdsControl>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// A duplicate is deactivated rather than destroyed. The static lastFreeModeAds is reset by
    /// every instance's Awake, duplicates included, because that line sits outside the branch.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            gameObject.SetActive(false);
        }
        lastFreeModeAds = Time.realtimeSinceStartup;
    }
    #endregion
    
    float interval;
    float startUnscaledTime;
    Coroutine gameCoroutine;
    public static float lastFreeModeAds;

    void Start()
    {
        startUnscaledTime = Time.unscaledTime;
        // Without a MenuManager at Start nothing is subscribed, so the countdown coroutine never
        // runs.
        if (MenuManager.Instance)
        {
            MenuManager.Instance.startGameAction += StartGame;
            MenuManager.Instance.stopGameAction += StopGame;
        }
    }

    void StartGame()
    {
        // Stopping first keeps a repeated start from running two checkers at once, each
        // decrementing interval.
        StopGame();
        interval = gameInterval;
        gameCoroutine = StartCoroutine(GameTimeChecker());
    }

    void StopGame()
    {
        if (gameCoroutine != null)
        {
            StopCoroutine(gameCoroutine);
            gameCoroutine = null;
        }
    }

    void OnPlayerDeath()
    {
        if (LANRIDORFlurry.Instance)
        {
            LANRIDORFlurry.Instance.pSetEventStr("Death");
        }
        if (GBNHZshow.Instance)
        {
            GBNHZshow.Instance.Show("lose");
        }
    }

    /// <summary>
    /// One cached WaitForSeconds is reused for every tick. It counts scaled time, so a time scale
    /// of zero pauses the countdown.
    /// </summary>
    YieldInstruction yi = new WaitForSeconds(1);

    IEnumerator GameTimeChecker()
    {
        while (true)
        {
            yield return yi;
            // Example: with gameInterval 150, the ad request comes after 150 ticks. With 150.5,
            // interval passes 0.5 and then -0.5, so it takes 151 ticks.
            interval--;
            if (interval <= 0)
            {
                interval = gameInterval;
                // The interval has already been reset, so with no network this request is skipped
                // and the next try comes a full interval later.
                if (GBNHZshow.Instance && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GBNHZshow.Instance.Show("missiontrigger1");   
                }
            }
        }
    }
}
