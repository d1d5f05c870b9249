/*
 * Makes child ShopButtons act as exclusive tabs: on first enable it subscribes to every button's
 * click, then each click forwards that button's shop type through setShopAction and switches all
 * the other buttons off.
 */
using System;
using UnityEngine;

public class ShopHeaderButtons : MonoBehaviour {

    public Action<ShopType> setShopAction; 
    public ShopButton[] buttons;

    private bool isInited;

    private void OnEnable() {
        if (!isInited) {
            // An empty inspector array falls back to the ShopButtons found on this object and its
            // children.
            if (buttons.Length == 0) {
                buttons = GetComponentsInChildren<ShopButton>();
            }
            // If no buttons are found, isInited stays false, so the next enable searches again.
            if (buttons.Length > 0) {
                isInited = true;
                foreach (var btn in buttons) {
                    if (btn) {
                        btn.clickToButton += SetButtons;
                    }
                }
            }
        }        
    }

    public void SetButtons(ShopButton btn) {
        if (btn != null) {
            if(setShopAction != null) {
                setShopAction(btn.shopType);
            }
            foreach (var shopButton in buttons) {
                if (shopButton && !shopButton.Equals(btn)) {
                    shopButton.SwitchOff();
                }
            }
        }
    }

}
