/*
 * Displays one weapon entry with its image, price, name and ownership state, and forwards clicks
 * on its active buttons to tapToButton. It has no count bar. Instead, SetChanged swaps the price
 * button's background sprite and label between unowned, owned and selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WeaponItemPanel : MonoBehaviour
{
    [SerializeField] public RawImage itemRawImage;
    [SerializeField] public Image itemImage;

    [SerializeField] public Text PriceText;
    [SerializeField] public Text BougthedText;
    public Text ItemNameText;

    public Button PriceButton;

    public GameObject MoneyIcon;

    /// <summary>
    /// Background sprites for the price button: changedSprite for the selected weapon,
    /// boughtedSprite for owned ones and standartSprite for unowned ones.
    /// </summary>
    [Header("Sprites for buttons:")]    
    public Sprite changedSprite;
    public Sprite standartSprite;
    public Sprite boughtedSprite;

    /// <summary>
    /// Cached from PriceButton in Awake. It stays null when PriceButton is unassigned, and then no
    /// background sprite is ever swapped.
    /// </summary>
    private Image buttonBackImage;
    private Button[] buttons;

    private int itemID;
    public int ItemID { get { return itemID; } }

    private bool isChanged;

    [HideInInspector] public WeaponType weaponType;
    

    public Action<WeaponItemPanel> tapToButton;

    void Awake()
    {
        // Only active buttons are found and hooked, so a button enabled after Awake does not raise
        // tapToButton.
        buttons = GetComponentsInChildren<Button>();

        if (PriceButton)
        {
            buttonBackImage = PriceButton.image;
        }
        if (buttons.Length > 0)
        {
            foreach (Button item in buttons)
            {
                if (item.gameObject.activeSelf)
                {
                    item.onClick.AddListener(delegate
                    {
                        ClickToButton();
                    });
                }

            }
        }
    }

    void OnEnable()
    {

    }

    void ClickToButton()
    {
        if (tapToButton != null)
            tapToButton(this);
    }

    public void SetShopItem(int id, int price, string headerText, WeaponType type, Sprite sprite, float value = 0f, float maxValue = 0f)
    {
        // Exposed read-only through ItemID.
        itemID = id;

        weaponType = type;

        if (itemImage && sprite)
            itemImage.sprite = sprite;

        if (PriceText)
            PriceText.text = price.ToString();

        if (ItemNameText)
            ItemNameText.text = headerText.ToString();
    }    

    public void SetBoughted(bool isBoughted)
    {
        if (MoneyIcon)
            MoneyIcon.SetActive(!isBoughted);

        if (PriceText)
            PriceText.gameObject.SetActive(!isBoughted);

        if (BougthedText)
            BougthedText.gameObject.SetActive(isBoughted);
    }

    public void SetChanged(bool isBoughted, bool __isChanged)
    {
        if (MoneyIcon)
            MoneyIcon.SetActive(!isBoughted);

        isChanged = __isChanged;

        // The background swap sits inside this check, so it runs only when PriceText is assigned.
        if (PriceText)
        {
            PriceText.gameObject.SetActive(!isBoughted);

            if (buttonBackImage)
            {
                // The selected sprite wins over the owned one, so an owned, selected weapon gets
                // changedSprite. If the chosen sprite is unassigned, the next matching case is
                // tried; if none applies, the background keeps its current sprite.
                if (__isChanged && changedSprite)
                {
                    buttonBackImage.sprite = changedSprite;
                }
                else if (isBoughted && boughtedSprite)
                {
                    buttonBackImage.sprite = boughtedSprite;
                }
                else if (!isBoughted && standartSprite)
                {
                    buttonBackImage.sprite = standartSprite;
                }
            }
        }

        if (BougthedText)
        {
            BougthedText.gameObject.SetActive(isBoughted);
            // The label reads "SELECTED" for the selected weapon and "SELECT" otherwise, and it is
            // visible only when the weapon is owned.
            BougthedText.text = (__isChanged == false ? "SELECT" : "SELECTED");
        }
    }
}
