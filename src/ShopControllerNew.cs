/*
 * Switches between several Shop panels. Awake initialises each assigned shop and indexes it by
 * shopType. The header buttons select a shop through SetCurrentShop, which opens it and closes all
 * the others. OpenShop runs when MenuManager raises openShopAction: it shows only the header
 * buttons whose shop panelMode fits whether the player came from the game, then selects the first
 * button's shop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopControllerNew : MonoBehaviour
{
    public ShopHeaderButtons shopButtons;

    public Shop[] shops;
    private Shop currentShop;

    public Action<ShopItemNew> setItemAction;
    public Dictionary<ShopType, Shop> shopsDictionary = new Dictionary<ShopType, Shop>();

    public GameObject[] DownPanelButtons;
    public GameObject[] GamePanelButtons;

    private void Awake()
    {
        if (shops.Length > 0)
        {
            for (int i = 0; i < shops.Length; i++)
            {
                if(shops[i])
                { 
                    shops[i].Init();
                    // Dictionary.Add throws on a repeated key, so each shop needs its own
                    // shopType.
                    shopsDictionary.Add(shops[i].shopType, shops[i]);
                }
            }
        }

        if (shopButtons)
            shopButtons.setShopAction += SetCurrentShop;
    }

    /// <summary>
    /// Открываем магазин
    /// </summary>
    public void OpenShop()
    {
        bool isGamePanel = false;

        int buttonsLength = shopButtons.buttons.Length;

        if (MenuManager.Instance)
        {
            // prevState is Game when the shop is opened from inside a round, because
            // SetMenuState(Shop) runs just before openShopAction is raised.
            isGamePanel = MenuManager.Instance.prevState == MenuState.Game;
            for (int i = 0; i < buttonsLength; i++)
            {
                ShopPanelMode panelMode = shopsDictionary[shopButtons.buttons[i].shopType].panelMode;
                // E.g. an OnlyGame shop's button is hidden when the shop is opened from the menu,
                // an OnlyMenu one when it is opened from a game, and any other mode always stays
                // visible.
                bool deactivePanel = (panelMode == ShopPanelMode.OnlyGame && !isGamePanel) || (panelMode == ShopPanelMode.OnlyMenu && isGamePanel);
                shopButtons.buttons[i].gameObject.SetActive(!deactivePanel);
            }
        }
        for (int i = 0; i < GamePanelButtons.Length; i++)
            GamePanelButtons[i].SetActive(isGamePanel);
        for (int i = 0; i < DownPanelButtons.Length; i++)
            DownPanelButtons[i].SetActive(!isGamePanel);

        if (shopButtons && buttonsLength > 0)
        {
            shopButtons.buttons[0].SetSpriteOn();
            SetCurrentShop(shopButtons.buttons[0].shopType);
        }
    }

    /// <summary>
    /// Передача контроллера определенному магазину
    /// </summary>
    /// <param name="type"></param>
    private void SetCurrentShop(ShopType type)
    {
        if (shopsDictionary.Count > 0)
        {
            // The dictionary indexer throws if this type has no registered shop.
            currentShop = shopsDictionary[type];
            currentShop.OpenShop();

            foreach (Shop shop in shopsDictionary.Values)
            {
                if (shop.shopType != type)
                    shop.CloseShop();
            }
        }
    }

    private void Start()
    {
        if(MenuManager.Instance)
        {
            // Subscribed in Start, after every Awake in the scene has run, so MenuManager's
            // instance is already set.
            MenuManager.Instance.openShopAction += OpenShop;
        }
    }
}
