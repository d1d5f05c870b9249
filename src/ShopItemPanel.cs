/*
 * Displays one shop entry: image, price, name, an optional count bar and a bought label. Clicks on
 * its active buttons are forwarded to tapToButton, which the owning shop subscribes to. Shops call
 * SetShopItem once after instantiating the panel, then call SetBar and SetBoughted whenever the
 * stored state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ShopItemPanel : MonoBehaviour
{
    [SerializeField] public RawImage itemRawImage;
    [SerializeField] public Image itemImage;

    [SerializeField] public Text PriceText;
    [SerializeField] public Text BougthedText;
    public Text ItemNameText;

    public Button PriceButton;
    public GameObject MoneyIcon;

    [Header("Bar:")]
    public GameObject ValueBar;
    public Image ValueImage;
    public Text ValueText;

    private Image buttonBackImage;
    private Button[] buttons;

    [HideInInspector] public HelpfulType helpfulType;
    /// <summary>
    /// Set by the owning shop; SkinsShop uses it as the index into the saved skin array.
    /// </summary>
    [HideInInspector] public int itemID;


    public Action<ShopItemPanel> tapToButton;




    void Awake()
    {
        // GetComponentsInChildren without arguments skips inactive objects, and the loop below
        // also skips buttons whose own object is inactive. Buttons enabled later therefore get no
        // listener.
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

    public void SetShopItem(int price, string headerText, Sprite sprite, float value = 0f, float maxValue = 0f)
    {
        if (itemImage && sprite)
            itemImage.sprite = sprite;

        if (PriceText)
            PriceText.text = price.ToString();

        if (ItemNameText)
            ItemNameText.text = headerText.ToString();

        SetBar(value, maxValue);
    }

    public void SetShopItem(int price, string headerText, HelpfulType type, Sprite sprite, float value = 0f, float maxValue = 0f)
    {
        helpfulType = type;
        SetShopItem(price, headerText, sprite, value, maxValue);
    }

    public void SetBarActive(bool isActive)
    {
        if (ValueBar)
        {
            ValueBar.SetActive(isActive);
        }
    }

    public void SetBar(float value, float maxValue)
    {
        if (ValueBar)
        {
            // The bar is hidden for a value of 0 or less. For example, value 2 and maxValue 5 give
            // a fill of 0.4 and the text "2/5".
            bool isActive = value > 0;
            ValueBar.SetActive(isActive);
            if (isActive)
            {
                // The maxValue check avoids dividing by zero; when it fails, the previous fill
                // stays in place.
                if (ValueImage && maxValue > 0)
                    ValueImage.fillAmount = value / maxValue;

                if (ValueText)
                    ValueText.text = value.ToString("#0") + "/" + maxValue.ToString("#0");
            }
        }
    }

    public void SetBoughted(bool isMax)
    {
        if (MoneyIcon)
            MoneyIcon.SetActive(!isMax);

        if (PriceText)
            PriceText.gameObject.SetActive(!isMax);

        if (BougthedText)
            BougthedText.gameObject.SetActive(isMax);
    }

    public void SetBoughted(bool isMax, string text)
    {
        SetBoughted(isMax);

        if (BougthedText)
        {
            // An empty text keeps the label's current wording.
            if(text.Length>0)
                BougthedText.text = text;
        }
    }
}
