/*
 * Plain record of one shop item's name, price, ownership and level.
 */
using UnityEngine;

public class ShopItemNew
{
    public string itemName;
    public int Price;
    public bool isBought;
    public ShopType type;
    public int level = 1;
}
