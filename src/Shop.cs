/*
 * Base class for the game's shops. It toggles the shop panel and records a chosen item name in
 * PlayerPrefs under a key prefixed by shopType. Init is left for subclasses to fill from their
 * cloud sheet.
 */
using UnityEngine;
using System;

public class Shop : MonoBehaviour
{

    [SerializeField] public GameObject shopPanel;
    [SerializeField] public ShopType shopType;

    [SerializeField] public string sheetName = string.Empty;

    public Action<string> BoughtAction;
    public Action<string> ChangeItemAction;
    public Action ShopInitAction;
    public ShopPanelMode panelMode;


    private string changedItem = string.Empty;

    void Awake()
    {
    }

    public virtual void OpenShop()
    {        
        if (shopPanel)
            shopPanel.SetActive(true);
    }

    public virtual void CloseShop()
    {      
        if (shopPanel)
            shopPanel.SetActive(false);


    }

    public virtual void SetItem(string itemName)
    {
        
        changedItem = itemName;
        // The key is the shopType name followed by "_changedItem", so each shop type keeps its own
        // stored selection.
        PlayerPrefs.SetString(shopType.ToString() + "_changedItem", changedItem);        
    }

    public virtual void Init() { }
}


[Serializable]
public class CloudData
{
    public string name;
    public int price;
}
