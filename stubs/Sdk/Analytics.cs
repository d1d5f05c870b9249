// Stand-ins for the maker's SDK: analytics (LANRIDORFlurry) and ads (GBNHZshow). Plain scene
// singletons that log each event or placement and keep a list of them; nothing reaches a network.
using System.Collections.Generic;
using UnityEngine;

public class LANRIDORFlurry : MonoBehaviour
{
    public static LANRIDORFlurry Instance { get; private set; }
    public readonly List<string> Events = new List<string>();

    void Awake() { Instance = this; }

    public void pSetEventStr(string eventName) => Add(eventName);
    public void pSetEventKeyVal(string eventName, string value) => Add(eventName + ": " + value);
    public void pSetEventNameKeyVal(string eventName, string key, string value) => Add(eventName + ": " + key + "=" + value);

    void Add(string e)
    {
        Events.Add(e);
        Debug.Log("analytics: " + e);
    }
}

public class GBNHZshow : MonoBehaviour
{
    public static GBNHZshow Instance { get; private set; }
    public readonly List<string> Shown = new List<string>();

    void Awake() { Instance = this; }

    /// <summary>Shows an ad at the placement: the stand-in logs it. No reward is given here.</summary>
    public void Show(string placement)
    {
        Shown.Add(placement);
        Debug.Log("ad: " + placement);
    }
}

/// <summary>The cheat panel: its two buttons raise the static events the game listens to.</summary>
public class LANRIDORCheatGUI : MonoBehaviour
{
    public static event System.Action OnClearPrefs;
    public static event System.Action<int> OnAddMoney;
    public int moneyToAdd = 1000;

    public void ClearPrefs() => OnClearPrefs?.Invoke();
    public void AddMoney() => OnAddMoney?.Invoke(moneyToAdd);
}
