/*
 * Keeps the player's balance and the amount earned in the current mission as a scene singleton.
 * Every balance change is written into SaveManager's save cell and saved at once. Spending goes
 * through CanBuy or BuyItem, which raise noMoneyEvent instead of changing the balance when it is
 * too low. addMoneyEvent reports the new balance after each change.
 */
using UnityEngine;
using System;

public class MoneyController : MonoBehaviour 
{

    public static MoneyController Instance
    {
        get;
        private set;
    }

    private int money;
    private int missionMoney;
    [HideInInspector]
    public int PaidVersionStartMoney;

    public Action<int> addMoneyEvent;
    public Action noMoneyEvent;

    public int Money
    {
        get { return money; }
    }

    public int MissionMoney
    {
        get { return missionMoney; }
    }

    void Awake()
    {
        Instance = this;
        // Without a SaveManager at this point the balance starts at 0.
        if (SaveManager.Instance)
            money = SaveManager.Instance.saveCell.MONEY;

        LANRIDORCheatGUI.OnAddMoney += AddMoney;
    }

    void OnDestroy()
    {
        // The cheat event is static and outlives a scene reload.
        LANRIDORCheatGUI.OnAddMoney -= AddMoney;
    }

    public void AddMoney(int add)
    {
        money += add;
        // Negative results are clamped, e.g. 30 plus -50 leaves 0 rather than -20.
        if (money < 0)
            money = 0;

        if(SaveManager.Instance)
        { 
            SaveManager.Instance.saveCell.MONEY = money;
            SaveManager.Instance.SaveData();
        }
        if (addMoneyEvent != null)
            addMoneyEvent(money);
    }

    /// <summary>
    /// Зарабатываем деньги
    /// </summary>
    /// <param name="add"></param>
    public void AddMissionMoney(int add)
    {
        missionMoney += add;
        AddMoney(add);
    }

    public void ResetMissionMoney()
    {
        missionMoney = 0;
    }

    /// <summary>
    /// Открываем окно, если денег не хватает
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool CanBuy(int price)
    {
        // A price equal to the balance passes, e.g. price 100 with 100 in hand.
        bool canBuy = money >= price;
        if (!canBuy && noMoneyEvent != null)
            noMoneyEvent();
        return canBuy;
    }

    public bool BuyItem(int price)
    {
        if(price > money)
        {
            if (noMoneyEvent != null)
                noMoneyEvent();
            return false;
        }
        AddMoney(-price);
        return true;
    }

    public void ClearMoney()
    {
        // Going through AddMoney(-money) sets the balance to 0 and still saves and raises
        // addMoneyEvent.
        AddMoney(-money);
    }
}
