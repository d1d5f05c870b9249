/*
 * Loads upgradable characteristics from two cloud balance sheets and sells their level upgrades.
 * Init first builds charaDict from the characteristics sheet. It then attaches each price row and
 * the saved level to the matching entry. Finally it hands prices and level to each inspector
 * ability whose normalised type name is found, and subscribes CheckUpgrade to that ability's
 * upgrade event. CheckUpgrade charges the price for the current level, raises the level on the
 * ability and in charaDict, and persists it under the same normalised key, so Init must run before
 * any upgrade is requested.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharacteristicsShop : Shop
{

    [SerializeField] public UpgradableAbility[] AbilityShopItems;
    /// <summary>
    /// Sheet read for the price rows; the inherited sheetName supplies the characteristic values
    /// instead.
    /// </summary>
    [SerializeField] public string sheetCharacteristicsPricesName = string.Empty;

    /// <summary>
    /// Keyed by the normalised name, with spaces and hyphens turned into underscores; the same
    /// string is the save key and the ability lookup key.
    /// </summary>
    public Dictionary<string, Characteristics> charaDict = new Dictionary<string, Characteristics>();

    public override void Init()
    {
        CharacteristicsCloudData[] cdata = LANRIDORCloud.ReadSheet<CharacteristicsCloudData>(GBNHZinit.CloudBalanceId, sheetName);
        if (cdata != null && cdata.Length > 0)
        {
            for (int i = 0; i < cdata.Length; i++)
            {
                Characteristics chara = new Characteristics();
                chara.name = cdata[i].name;
                // Spaces are replaced before Trim runs, so "Max Health " becomes "Max_Health_";
                // Trim then only strips other whitespace such as tabs or line breaks.
                string characteristicName = chara.name.Replace(" ", "_").Replace("-", "_").Trim();
                chara.baseValue = cdata[i].baseValue;
                // Five tiers per characteristic, taken from value1 to value5 in that order.
                chara.values = new float[] { cdata[i].value1, cdata[i].value2, cdata[i].value3, cdata[i].value4, cdata[i].value5 };

                // Add throws if two rows normalise to the same name.
                charaDict.Add(characteristicName, chara);
                SetCharacteristic(characteristicName);
            }
        }

        CharacteristicsPricesCloudData[] pdata = LANRIDORCloud.ReadSheet<CharacteristicsPricesCloudData>(GBNHZinit.CloudBalanceId, sheetCharacteristicsPricesName);
        if (pdata != null && pdata.Length > 0)
        {
            for (int i = 0; i < pdata.Length; i++)
            {
                string characteristicName = pdata[i].name.Replace(" ", "_").Replace("-", "_").Trim();
                // Each price row must name a characteristic from the first sheet, because the
                // indexer throws for an unknown key.
                charaDict[characteristicName].prices = new int[] { pdata[i].price1, pdata[i].price2, pdata[i].price3, pdata[i].price4, pdata[i].price5 };

                if (SaveManager.Instance != null)
                {
                    // Without a SaveManager the level keeps its default of 0.
                    charaDict[characteristicName].level = SaveManager.Instance.GetValueByName(characteristicName);
                }
            }


        }
        //set abilities
        for (int i = 0; i < AbilityShopItems.Length; i++)
        {
            if (AbilityShopItems[i] != null)
            {
                string strType = AbilityShopItems[i].abilityTypeName.Replace(" ", "_").Replace("-", "_").Trim();
                // Abilities with no matching sheet row get neither prices nor a level, and they
                // are never wired to CheckUpgrade.
                if (charaDict.ContainsKey(strType))
                {
                    AbilityShopItems[i].SetAbility(charaDict[strType].prices, charaDict[strType].level);
                    AbilityShopItems[i].UpgradeEvent += CheckUpgrade;
                }
            }
        }
    }

    public void CheckUpgrade(UpgradableAbility ability)
    {
        // The sheet's names are keyed in their normalised form, as Init keys them.
        string typeName = ability.abilityTypeName.Replace(" ", "_").Replace("-", "_").Trim();
        if (MoneyController.Instance != null)
        {
            if (charaDict.ContainsKey(typeName))
            {
                // The current level indexes the price array: at level 0 the cost is price1, and at
                // level 2 it is price3. The level must therefore stay below the five prices.
                int nextPrice = charaDict[typeName].prices[charaDict[typeName].level];

                if (MoneyController.Instance.BuyItem(nextPrice))
                {
                    ability.UpgradeAbility();
                    // The level is raised only after the purchase succeeds, so the analytics value
                    // and the saved value below are both the new level.
                    charaDict[typeName].level++;

                    if (LANRIDORFlurry.Instance != null)
                    {
                        LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", ability.abilityTypeName, charaDict[typeName].level.ToString());
                    }

                    if (GBNHZshow.Instance)
                    {
                        GBNHZshow.Instance.Show("upgrade");
                    }

                    if (SaveManager.Instance != null)
                    {
                        // Saved under the normalised name, which is the same key Init reads back
                        // through GetValueByName.
                        SaveManager.Instance.SetIntValueByName(typeName, charaDict[typeName].level);
                        SaveManager.Instance.SaveData();
                    }

                    if (ChangeItemAction != null)
                        ChangeItemAction.Invoke(typeName);
                    SetCharacteristic(typeName);
                }
            }
        }
    }

    private void SetCharacteristic(string characteristicName)
    {
        if (SaveManager.Instance != null && SaveManager.Instance.saveCell != null)
        {
            if (charaDict.ContainsKey(characteristicName))
            {
            }
        }
    }
}

public class Characteristics
{
    public string name;
    public int[] prices;

    public float baseValue;
    public float[] values;

    public int level;
}

[Serializable]
public class CharacteristicsPricesCloudData
{
    public string name;
    public int price1;
    public int price2;
    public int price3;
    public int price4;
    public int price5;
}

[Serializable]
public class CharacteristicsCloudData
{
    public string name;

    public float baseValue;
    public float value1;
    public float value2;
    public float value3;
    public float value4;
    public float value5;
}
