/*
 * Displays one upgradable ability: index is the current level and levelsPrices holds the cost of
 * each level. SetBarAbility refreshes the bar, buy button, price and coin. TapToUpgrade raises
 * UpgradeEvent, and UpgradeAbility advances the level.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;

public class UpgradableAbility : MonoBehaviour
{
    public string abilityTypeName;
    public GameObject buyButton;
    public int[] levelsPrices;

    public Bar bar;
    public Text priceText;
    public Text nameText;
    public GameObject coinImage;

    [HideInInspector]
    public int index;

    public System.Action<UpgradableAbility> UpgradeEvent;

    void OnValidate()
    {
    }

    public void OnEnable()
    {
        SetBarAbility();
    }

    public void SetAbility(int[] prices, int level)
    {
        index = level;
        levelsPrices = prices;
        bar.total = levelsPrices.Length;
        bar.Initialize();
        // The fill is capped at the number of prices: with three prices and level 5, the fill is
        // 3.
        bar.Fill = level <= bar.total ? level : bar.total;

        SetBarAbility();
    }

    public void TapToUpgrade()
    {
        if (UpgradeEvent != null)
        {
            UpgradeEvent(this);
        }
    }

    public void UpgradeAbility()
    {
        index++;
        SetBarAbility();
    }

    void SetBarAbility()
    {
        // With prices {100, 200, 300}, index 1 shows 200. Index 3 or more hides the button and
        // coin and blanks the price.
        bool isIndexMaximum = index >= bar.total;
        bar.Fill = !isIndexMaximum ? index : bar.total;
        buyButton.SetActive(!isIndexMaximum);
        priceText.text = !isIndexMaximum ? levelsPrices[index].ToString() : string.Empty;
        if (coinImage)
        {
            coinImage.SetActive(!isIndexMaximum);
        }
    }
}
