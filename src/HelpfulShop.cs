/*
 * Builds a shop of consumables (first aid kits, ammo packs, energy drinks) from a cloud sheet and
 * sells them one at a time up to a stored cap. Init pairs each sheet row with an instantiated
 * panel in shopItemsDictionary. It takes the sprite from the inspector list by normalised name,
 * and the current count and cap from the save cell. A tap on a panel reaches BuyItem, which checks
 * funds and the cap, charges the price, increments the count in the save cell and saves it.
 * OpenShop and the end of every BuyItem redraw the panels from the saved counts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class HelpfulShop : Shop
{
    /// <summary>
    /// Inspector sprites are matched to sheet rows by normalised Name; a row with no match gets a
    /// null sprite, so the prefab keeps its own image.
    /// </summary>
    [SerializeField] public ShopItemSprites[] helpfulItems;

    [Header("Prefabs:")]
    [SerializeField] public ShopItemPanel shopItemPrefab;

    [Header("Root for content:")]
    [SerializeField] public Transform rootWindowTransform;

    /// <summary>
    /// Raised after a successful energy drink purchase, with the new stored count.
    /// </summary>
    public Action<int> buyEnergyDrinkAction;
    /// <summary>
    /// Raised after a successful first aid kit purchase, with the new stored count.
    /// </summary>
    public Action<int> buyFirstAidKitAction;

    /// <summary>
    /// Maps each instantiated panel to its sheet row. BuyItem reads price and type from it and
    /// ignores panels that are not in it.
    /// </summary>
    public Dictionary<ShopItemPanel, HelpfulItem> shopItemsDictionary = new Dictionary<ShopItemPanel, HelpfulItem>();
    private Dictionary<string, ShopItemSprites> modelsDictionary = new Dictionary<string, ShopItemSprites>();

    public override void Init()
    {        
        if (helpfulItems.Length > 0)
        {
            foreach (var item in helpfulItems)
            {
                // Add throws if two inspector entries normalise to the same name.
                modelsDictionary.Add(item.Name.Replace(" ", "_").Replace("-", "_").Trim(), item);
            }
        }

        HelpfulItem[] cdata = LANRIDORCloud.ReadSheet<HelpfulItem>(GBNHZinit.CloudBalanceId, sheetName);
        if (cdata != null && cdata.Length > 0)
        {
            foreach (HelpfulItem data in cdata)
            {
                string itemName = data.Name.Replace(" ", "_").Replace("-", "_").Trim();
                if (shopItemPrefab && rootWindowTransform)
                {
                    // Panels are created only when both the prefab and the root are assigned.
                    // Otherwise the row is skipped, and the width calculation below does not count
                    // it.
                    ShopItemPanel item = Instantiate(shopItemPrefab, rootWindowTransform);
                    if (item != null)
                    {
                        shopItemsDictionary.Add(item, data);
                        item.gameObject.SetActive(true);
                        
                        float value = 0;
                        float maxValue = 0;
                        // Init needs SaveManager.Instance and its saveCell to exist, because this
                        // switch reads them directly.
                        switch (data.Type)
                        {
                            case HelpfulType.FIRST_AID:
                                value = SaveManager.Instance.saveCell.FIRST_AID_KIT;
                                maxValue = SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX;
                                break;
                            case HelpfulType.AMMO:
                                value = SaveManager.Instance.saveCell.AMMO_PACK;
                                maxValue = SaveManager.Instance.saveCell.AMMO_PACK_MAX;
                                break;
                            case HelpfulType.ENERGY_DRINK:
                                value = SaveManager.Instance.saveCell.ENERGY_DRINK;
                                maxValue = SaveManager.Instance.saveCell.ENERGY_DRINK_MAX;
                                break;
                        }

                        Sprite sprite = null;
                        if (modelsDictionary.ContainsKey(itemName))
                        {
                            sprite = modelsDictionary[itemName].sprite;
                        }

                        // The typed overload records data.Type on the panel, and OpenShop later
                        // switches on that value.
                        item.SetShopItem(data.Price, data.Name, data.Type, sprite, value, maxValue);
                        item.tapToButton += BuyItem;
                        // Marked maxed once the stored count reaches the cap, e.g. 3 kits with a
                        // cap of 3. A type outside the three cases leaves both values at 0, and
                        // since 0 >= 0 it also shows as maxed.
                        item.SetBoughted((value >= maxValue));
                    }
                }
            }

            if (rootWindowTransform)
            {
                GridLayoutGroup itemGLG = rootWindowTransform.GetComponent<GridLayoutGroup>();                   
                RectTransform rt = rootWindowTransform.GetComponent<RectTransform>();
                if (rt)
                {
                    // Widens the content root to fit every panel in one row. With a
                    // GridLayoutGroup of cell width 300 and spacing 20, four panels give 4 * 320 =
                    // 1280; without a GridLayoutGroup each panel counts as 400.
                    rt.sizeDelta = new Vector2((!itemGLG ? 400 : (itemGLG.cellSize.x + itemGLG.spacing.x)) * shopItemsDictionary.Count, rt.sizeDelta.y);
                }
            }        
        }
    }

    public override void OpenShop()
    {
        // Shows the panel first; the refresh below runs only when save data exists.
        base.OpenShop();
        if (SaveManager.Instance && SaveManager.Instance.saveCell)
        {
            foreach (var key in shopItemsDictionary.Keys)
            {
                switch (key.helpfulType)
                {
                    case HelpfulType.FIRST_AID:
                        int firstAidKits = SaveManager.Instance.saveCell.FIRST_AID_KIT;
                        // A cap of 0 is passed when the count is 0. SetBar hides the bar for that
                        // value anyway, so only positive counts show a fill.
                        key.SetBar(firstAidKits, (firstAidKits <= 0 ? 0 : SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX));
                        key.SetBoughted(firstAidKits >= SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX);
                        break;
                    case HelpfulType.AMMO:
                        int ammoPacks = SaveManager.Instance.saveCell.AMMO_PACK;
                        key.SetBar(ammoPacks, (ammoPacks <= 0 ? 0 : SaveManager.Instance.saveCell.AMMO_PACK_MAX));
                        key.SetBoughted(ammoPacks >= SaveManager.Instance.saveCell.AMMO_PACK_MAX);
                        break;
                    case HelpfulType.ENERGY_DRINK:
                        int energyDrinks = SaveManager.Instance.saveCell.ENERGY_DRINK;
                        key.SetBar(energyDrinks, (energyDrinks <= 0 ? 0 : SaveManager.Instance.saveCell.ENERGY_DRINK_MAX));
                        key.SetBoughted(energyDrinks >= SaveManager.Instance.saveCell.ENERGY_DRINK_MAX);
                        break;
                }                
            }
        }
    }

    private void BuyItem(ShopItemPanel panel)
    {
        // Ignores taps from panels that Init did not register.
        if (!shopItemsDictionary.ContainsKey(panel))
            return;

        if (MoneyController.Instance != null)
        {
            // CanBuy is checked before the per-type cap checks. The result of BuyItem then decides
            // whether the count actually changes.
            if (MoneyController.Instance.CanBuy(shopItemsDictionary[panel].Price))
            {
                bool isBought = false;
                switch (shopItemsDictionary[panel].Type)
                {
                    case HelpfulType.AMMO:
                        // Stock is added only while it is below the cap, so a full item is neither
                        // charged nor changed.
                        if (SaveManager.Instance.saveCell.AMMO_PACK < SaveManager.Instance.saveCell.AMMO_PACK_MAX)
                        {
                            if (MoneyController.Instance.BuyItem(shopItemsDictionary[panel].Price))
                            {
                                SaveManager.Instance.saveCell.AMMO_PACK++;
                                panel.SetBar(SaveManager.Instance.saveCell.AMMO_PACK, SaveManager.Instance.saveCell.AMMO_PACK_MAX);
                                panel.SetBoughted(SaveManager.Instance.saveCell.AMMO_PACK >= SaveManager.Instance.saveCell.AMMO_PACK_MAX);
                                isBought = true;

                                // Saved only after a successful charge and increment, so a failed
                                // purchase leaves the save cell as it was.
                                SaveManager.Instance.SaveData();
                            }
                        }
                        break;
                    case HelpfulType.ENERGY_DRINK:
                        if (SaveManager.Instance.saveCell.ENERGY_DRINK < SaveManager.Instance.saveCell.ENERGY_DRINK_MAX)
                        {
                            if (MoneyController.Instance.BuyItem(shopItemsDictionary[panel].Price))
                            {
                                SaveManager.Instance.saveCell.ENERGY_DRINK++;
                                panel.SetBar(SaveManager.Instance.saveCell.ENERGY_DRINK, SaveManager.Instance.saveCell.ENERGY_DRINK_MAX);
                                panel.SetBoughted(SaveManager.Instance.saveCell.ENERGY_DRINK >= SaveManager.Instance.saveCell.ENERGY_DRINK_MAX);
                                isBought = true;

                                // Listeners receive the new count, e.g. 3 after the third drink is
                                // bought.
                                if (buyEnergyDrinkAction != null)
                                    buyEnergyDrinkAction.Invoke(SaveManager.Instance.saveCell.ENERGY_DRINK);
                                SaveManager.Instance.SaveData();
                            }
                        }
                        break;
                    case HelpfulType.FIRST_AID:
                        if (SaveManager.Instance.saveCell.FIRST_AID_KIT < SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX)
                        {
                            if (MoneyController.Instance.BuyItem(shopItemsDictionary[panel].Price))
                            {
                                SaveManager.Instance.saveCell.FIRST_AID_KIT++;
                                panel.SetBar(SaveManager.Instance.saveCell.FIRST_AID_KIT, SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX);
                                panel.SetBoughted(SaveManager.Instance.saveCell.FIRST_AID_KIT >= SaveManager.Instance.saveCell.FIRST_AID_KIT_MAX);
                                isBought = true;

                                if (buyFirstAidKitAction != null)
                                    buyFirstAidKitAction.Invoke(SaveManager.Instance.saveCell.FIRST_AID_KIT);
                                SaveManager.Instance.SaveData();
                            }
                        }
                        break;
                }
                // Analytics and the show call run once per successful purchase. They use the row's
                // display Name, not the normalised one.
                if (isBought)
                {
                    if (LANRIDORFlurry.Instance != null)
                    {
                        LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", shopItemsDictionary[panel].Name);
                    }

                    if (GBNHZshow.Instance)
                    {
                        GBNHZshow.Instance.Show("missiontrigger2");
                    }
                }
            }
        }

        // Runs even when nothing was bought: it redraws every panel and reactivates the shop panel
        // through base.OpenShop.
        OpenShop();
    }
}
