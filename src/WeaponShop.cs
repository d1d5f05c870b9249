/*
 * Builds the weapon shop from a cloud sheet of weapon rows and keeps purchase state in the save
 * data. Each row index becomes the item ID shared by the card, the weapon dictionary and the save
 * array, whose per-row state is 0 for not bought, 1 for bought and 2 for equipped. coldSteelID and
 * fireArmID hold the equipped row of each kind. BuyWeapon charges for new items, moves the
 * equipped mark from the old row to the tapped one and saves. Init must run before OpenShop,
 * SetImage or BuyWeapon, since they index the dictionaries it fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Оружейный магазин
/// </summary>
public class WeaponShop : Shop
{
    public ShopItemSprites[] weapons;
    /// <summary>
    /// Keyed by weapon name; every sheet row's Name needs a matching entry, or Init throws while
    /// building that card.
    /// </summary>
    Dictionary<string, ShopItemSprites> spritesDictionary = new Dictionary<string, ShopItemSprites>();

    [Tooltip("Словарь оружия в магазине")]
    public Dictionary<int, WeaponsCloudData> weaponsDictionary = new Dictionary<int, WeaponsCloudData>();
    /// <summary>
    /// Словарь WeaponItemPanel в магазине
    /// </summary>
    public Dictionary<int, WeaponItemPanel> shopItemsDictionary = new Dictionary<int, WeaponItemPanel>();
    [SerializeField]
    int coldSteelID = 0;
    /// <summary>
    /// Defaults used until Init finds a row saved as equipped.
    /// </summary>
    int fireArmID = 3;
    public Action initedAction;
    public Action<Sprite> ChangeWeaponSpriteAction;

    [Header("Prefabs:")]
    public WeaponItemPanel shopItemPrefab;

    [Header("Root for content:")]
    public Transform rootWindowTransform;

    [Header("Weapon type buttons:")]
    public ChangeWeaponTypeButton[] typeButtons;

    //Наполнение элементами
    public override void Init()
    {
        if (weapons.Length > 0)
        {
            foreach (var item in weapons)
            {
                // A repeated sprite Name throws from Dictionary.Add.
                spritesDictionary.Add(item.Name, item);
            }
        }

        WeaponsCloudData[] data = LANRIDORCloud.ReadSheet<WeaponsCloudData>(GBNHZinit.CloudBalanceId, sheetName);

        if (data != null && data.Length > 0)
        {
            int itemID = 0;
            bool meleeWeaponisTake = true;
            bool gunIsTake = true;

            // An empty save starts every row at state 0 and clears both flags, so the first melee
            // row and the first firearm row get granted below.
            if (SaveManager.Instance.saveCell.Weapons == null || SaveManager.Instance.saveCell.Weapons.Length == 0)
            {
                SaveManager.Instance.saveCell.Weapons = new WeaponItem[data.Length];
                meleeWeaponisTake = gunIsTake = false;
                for (int i = 0; i < data.Length; i++)
                {
                    SaveManager.Instance.saveCell.Weapons[i].cages = 
                        SaveManager.Instance.saveCell.Weapons[i].state = 0;
                }
            }
            // A save from before rows were added gets their slots, not bought.
            else if (SaveManager.Instance.saveCell.Weapons.Length < data.Length)
                Array.Resize(ref SaveManager.Instance.saveCell.Weapons, data.Length);

            foreach (WeaponsCloudData weapon in data)
            {
                // A null row still uses up an ID, keeping IDs aligned with sheet rows and save
                // slots.
                if (weapon == null)
                {
                    itemID++;
                    continue;
                }

                WeaponItemPanel shopItem = Instantiate(shopItemPrefab, rootWindowTransform);
                if (shopItem != null)
                {
                    weaponsDictionary.Add(itemID, weapon);

                    bool isBought = false;

                    // Only the first row of each kind in sheet order is granted, and only on a
                    // fresh save; it is written as equipped, state 2.
                    if (!meleeWeaponisTake && weapon.Type == WeaponType.COLDSTEEL)
                    {
                        isBought = true;
                        meleeWeaponisTake = true;
                    }
                    else if (!gunIsTake && weapon.Type == WeaponType.FIREARMS)
                    {
                        isBought = true;
                        gunIsTake = true;
                    }

                    if (isBought)
                    {
                        weaponsDictionary[itemID].isBought = true;
                        SaveManager.Instance.saveCell.Weapons[itemID].state = 2;
                    }

                    int savedState = SaveManager.Instance.saveCell.Weapons[itemID].state;

                    // The saved state overrides whatever isBought the sheet delivered.
                    weapon.isBought = savedState >= 1;
               

                    if (savedState == 2)
                    {
                        // Any type other than COLDSTEEL counts as a firearm here; if several rows
                        // are saved as 2, the last one wins.
                        if (weapon.Type == WeaponType.COLDSTEEL) coldSteelID = itemID; else fireArmID = itemID;
                    }

                    shopItem.SetShopItem(
                    itemID,
                    weapon.Price,
                    weapon.Name,
                    weapon.Type,
                    spritesDictionary[weapon.Name].sprite,
                    0, 0
                    );

                    shopItem.gameObject.SetActive(true);

                    shopItem.SetChanged(weapon.isBought, savedState == 2);
                    // Tapping a card routes to BuyWeapon with that card.
                    shopItem.tapToButton += BuyWeapon;
                    shopItemsDictionary.Add(itemID, shopItem);
                    
                }

                itemID++;
            }

            foreach (var typeButton in typeButtons)
                typeButton.changeTypeAction += ShowWeaponType;

            // Fires only when the sheet returned rows.
            if (initedAction != null)
                initedAction();
        }

        if (rootWindowTransform)
        {
            var gridLayout = rootWindowTransform.GetComponent<GridLayoutGroup>();
            var rectTransform = rootWindowTransform.GetComponent<RectTransform>();
            if (rectTransform)
                rectTransform.sizeDelta = new Vector2((!gridLayout ? 400 : gridLayout.cellSize.x + gridLayout.spacing.x) * shopItemsDictionary.Count, rectTransform.sizeDelta.y);
        }
    }

    /// <summary>
    /// Shows the cards of one weapon type only, and switches the other type buttons off.
    /// </summary>
    void ShowWeaponType(WeaponType type)
    {
        foreach (var item in shopItemsDictionary.Values)
            item.gameObject.SetActive(item.weaponType == type);
        foreach (var typeButton in typeButtons)
            if (typeButton.Type != type)
                typeButton.SwitchOff();
    }

    //Задаёт заранее сохранённое в магазине оружие
    public void SetImage()
    {
        if (ChangeWeaponSpriteAction != null)
            ChangeWeaponSpriteAction(shopItemsDictionary[fireArmID].itemImage.sprite);
    }

    void SetWeaponDescription(int id)
    {
        // Redraws one card's bought and equipped look from the save state, not from the dictionary
        // flag.
        if (weaponsDictionary.ContainsKey(id))
        {
            bool isBought = false;
            bool isSelected = false;
            if (SaveManager.Instance && SaveManager.Instance.saveCell != null)
            {
                int savedState = SaveManager.Instance.saveCell.Weapons[id].state;
                isBought = savedState >= 1;
                isSelected = savedState == 2;
                shopItemsDictionary[id].SetChanged(isBought, isSelected);
            }
        }
    }

    public override void OpenShop()
    {
        base.OpenShop();
        // Both equipped cards are redrawn so they match the save state when the shop opens.
        SetWeaponDescription(coldSteelID);
        SetWeaponDescription(fireArmID);


        if (ChangeWeaponSpriteAction != null)
            ChangeWeaponSpriteAction(shopItemsDictionary[fireArmID].itemImage.sprite);

    }

    public void BuyWeapon(WeaponItemPanel panel)
    {
        if (weaponsDictionary.ContainsKey(panel.ItemID))
        {
            bool isBought = weaponsDictionary[panel.ItemID].isBought;

            // An item already bought skips payment, so tapping it just equips it; otherwise
            // BuyItem must return true.
            if (isBought || MoneyController.Instance != null && MoneyController.Instance.BuyItem(weaponsDictionary[panel.ItemID].Price))
            {
                if (!isBought)
                {
                    weaponsDictionary[panel.ItemID].isBought = true;

                    if (LANRIDORFlurry.Instance != null) LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", weaponsDictionary[panel.ItemID].Name);

                    if (GBNHZshow.Instance)
                        GBNHZshow.Instance.Show("buyitem");
                }

                if (SaveManager.Instance != null)
                {
                    // The old row is demoted to 1 and its card redrawn before the ID moves, then
                    // the new row becomes 2. Tapping the card that is already equipped demotes and
                    // re-promotes the same row, so it stays equipped.
                    if (panel.weaponType == WeaponType.COLDSTEEL)
                    {
                        SaveManager.Instance.saveCell.Weapons[coldSteelID].state = 1;

                        SetWeaponDescription(coldSteelID);

                        coldSteelID = panel.ItemID;

                        SaveManager.Instance.saveCell.Weapons[coldSteelID].state = 2;


                    }
                    else if (panel.weaponType == WeaponType.FIREARMS)
                    {
                        SaveManager.Instance.saveCell.Weapons[fireArmID].state = 1;

                        SetWeaponDescription(fireArmID);

                        fireArmID = panel.ItemID;
                        // Only a firearm change announces the new sprite.
                        if (ChangeWeaponSpriteAction != null)
                            ChangeWeaponSpriteAction(shopItemsDictionary[fireArmID].itemImage.sprite);

                        SaveManager.Instance.saveCell.Weapons[fireArmID].state = 2;
                    }

                    // Writes the save after either kind changes.
                    SaveManager.Instance.SaveData();
                }
            }

            // Both equipped cards are redrawn even when the purchase was refused.
            SetWeaponDescription(coldSteelID);
            SetWeaponDescription(fireArmID);
        }
    }

    private void SetNewWeapon(int __coldSteelID, int __fireArmID)
    {
        if (SaveManager.Instance != null)
        {
            // Saves first, then only replaces the two remembered IDs; the per-row states in the
            // save are left as they were.
            SaveManager.Instance.SaveData();
        }

        coldSteelID = __coldSteelID;
        fireArmID = __fireArmID;
    }
}

/// <summary>
/// One row of the weapon sheet; isBought is set by Init from the save state.
/// </summary>
[System.Serializable]
public class WeaponsCloudData
{
    public string Name;
    public WeaponType Type;
    public int Price;
    public float Damage;
    public float FireRate;
    public float Reload;
    public float FireDistance;
    public int CageVolume;
    public int MaxCages;
    public float Scatter;
    public int BulletsInShot;
    public float BulletSpeed;
    public bool isBought = false;
}
