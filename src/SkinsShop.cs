/*
 * Sells player skins listed in a cloud sheet and lets the player switch between owned ones.
 * Ownership lives in the save cell's Skins array, indexed by sheet row: 0 is unowned, 1 is owned
 * and 2 is the selected skin. Init creates one panel per row with that index in itemID and finds
 * the selected skin. BuyItem charges for unowned skins, moves the selected mark and saves, and
 * OpenShop redraws the labels from the array. The preview image reads skinItems by the same index,
 * so the inspector sprite list must follow the sheet's row order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkinsShop : Shop
{
    [SerializeField] public ShopItemSprites[] skinItems;

    [Header("Prefabs:")]
    [SerializeField] public ShopItemPanel shopItemPrefab;

    [Header("Root for content:")]
    [SerializeField] public Transform rootWindowTransform;

    [SerializeField] public Image shopImage;

    /// <summary>
    /// Index of the entry marked 2 in the save array; it is kept in step so BuyItem can demote that
    /// skin to owned.
    /// </summary>
    private int currentSkinID = 0;

    public Dictionary<ShopItemPanel, SkinShopItem> shopItemsDictionary = new Dictionary<ShopItemPanel, SkinShopItem>();
    private Dictionary<string, ShopItemSprites> modelsDictionary = new Dictionary<string, ShopItemSprites>();

    public override void Init()
    {        
        // Without save data nothing is built, and the shop stays empty.
        if (SaveManager.Instance == null || SaveManager.Instance.saveCell == null)
        {
            return;
        }
                
        if (skinItems.Length > 0)
        {
            foreach (var item in skinItems)
            {
                modelsDictionary.Add(item.Name.Replace(" ", "_").Replace("-", "_").Trim(), item);
            }
        }

        SkinShopItem[] sdata = LANRIDORCloud.ReadSheet<SkinShopItem>(GBNHZinit.CloudBalanceId, sheetName);
        if (sdata != null && sdata.Length > 0)
        {
            // First run: every skin starts unowned except the first, which is marked selected and
            // saved. The array is sized to the sheet's row count.
            if (SaveManager.Instance.saveCell.Skins == null || SaveManager.Instance.saveCell.Skins.Length == 0)
            {
                SaveManager.Instance.saveCell.Skins = new int[sdata.Length];
                SaveManager.Instance.saveCell.Skins[0] = 2;
                SaveManager.Instance.SaveData();
            }
            // A save from before rows were added gets their places, unowned.
            else if (SaveManager.Instance.saveCell.Skins.Length < sdata.Length)
                Array.Resize(ref SaveManager.Instance.saveCell.Skins, sdata.Length);

            int j = 0;
            foreach (SkinShopItem data in sdata)
            {
                string itemName = data.name.Replace(" ", "_").Replace("-", "_").Trim();
                if (shopItemPrefab && rootWindowTransform)
                {
                    ShopItemPanel item = Instantiate(shopItemPrefab, rootWindowTransform);
                    if (item != null)
                    {
                        shopItemsDictionary.Add(item, data);
                        item.gameObject.SetActive(true);

                        // j advances only when a panel is created, so itemID equals the sheet row
                        // index only while every row gets a panel.
                        item.itemID = j;                        
                        Sprite sprite = null;
                        if (modelsDictionary.ContainsKey(itemName))
                        {
                            sprite = modelsDictionary[itemName].sprite;
                        }

                        // Skins have no count bar: both values are 0, which hides it.
                        item.SetShopItem(data.price, data.name, sprite, 0f, 0f);
                        item.tapToButton += BuyItem;
                        // If several entries are 2, the last one becomes currentSkinID.
                        if (SaveManager.Instance.saveCell.Skins[j] == 2)
                        {
                            currentSkinID = j;
                            item.SetBoughted(true, "SELECTED");
                        } else
                        {
                            item.SetBoughted(false);
                        }
                        j++;
                    }
                }
            }

            if (rootWindowTransform)
            {
                GridLayoutGroup itemGLG = rootWindowTransform.GetComponent<GridLayoutGroup>();
                RectTransform rt = rootWindowTransform.GetComponent<RectTransform>();
                if (rt)
                {
                    rt.sizeDelta = new Vector2((!itemGLG ? 400 : (itemGLG.cellSize.x + itemGLG.spacing.x)) * shopItemsDictionary.Count, rt.sizeDelta.y);
                }
            }
        }

        if (shopImage)
        {
            // skinItems is indexed by the selected sheet row, so it needs at least currentSkinID +
            // 1 entries.
            shopImage.sprite = skinItems[currentSkinID].sprite;
        }
    }

    public override void OpenShop()
    {
        if (SaveManager.Instance == null || SaveManager.Instance.saveCell == null)
        {
            return;
        }

        base.OpenShop();
        foreach (var key in shopItemsDictionary.Keys)
        {
            // Any nonzero entry shows as owned: 1 gives "SELECT" and 2 gives "SELECTED".
            int val = SaveManager.Instance.saveCell.Skins[key.itemID];            
            if(val == 0)
            {
                key.SetBoughted(false);
            } else
            {
                key.SetBoughted(true, (val != 2 ? "SELECT" : "SELECTED"));
            }            
        }

        if (shopImage)
        {
            shopImage.sprite = skinItems[currentSkinID].sprite;
        }
    }

    private void BuyItem(ShopItemPanel panel)
    {
        if (SaveManager.Instance == null || SaveManager.Instance.saveCell == null)
        {
            return;
        }

        if (!shopItemsDictionary.ContainsKey(panel))
            return;

        // Tapping the already selected skin returns at once, without a redraw.
        if (panel.itemID == currentSkinID)
            return;

        // Entries of 1 and 2 both count as owned, so switching back to an owned skin costs
        // nothing.
        bool isBought = SaveManager.Instance.saveCell.Skins[panel.itemID] >= 1;

        // An unowned skin goes further only when MoneyController exists and reports enough money;
        // otherwise the method falls through to the redraw.
        if (isBought || (MoneyController.Instance != null && MoneyController.Instance.CanBuy(shopItemsDictionary[panel].price)))
        {
            if (!isBought)
            {
                if (MoneyController.Instance.BuyItem(shopItemsDictionary[panel].price))
                {
                    isBought = true;
                    if (LANRIDORFlurry.Instance != null)
                    {
                        LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", shopItemsDictionary[panel].name);
                    }

                    if (GBNHZshow.Instance)
                    {
                        GBNHZshow.Instance.Show("buyitem");
                    }
                }
            }
            if (isBought)
            {               
                // The old skin is demoted to 1 before the new one is marked 2, which keeps a
                // single selected entry. For example, moving from skin 0 to skin 3 turns [2,0,0,1]
                // into [1,0,0,2].
                SaveManager.Instance.saveCell.Skins[currentSkinID] = 1;

                currentSkinID = panel.itemID;
                SaveManager.Instance.saveCell.Skins[panel.itemID] = 2;

                SaveManager.Instance.SaveData();

                if (PlayerController.Instance)
                {
                    // The player's skin is refreshed only after the array has been saved.
                    PlayerController.Instance.SetSkin();
                }
            }
        }

        // Always redraws every label, including after a failed purchase.
        OpenShop();
    }    
}
