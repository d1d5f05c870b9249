/*
 * Tab button that swaps sprites: a click shows the on sprite and reports itself through
 * clickToButton, and SwitchOff, called by the owner, restores the off sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour {

    public Sprite buttonOn;
    public Sprite buttonOff;
    private Image buttonSprite;
    private Button button;

    public Action<ShopButton> clickToButton;
    public ShopType shopType;

    private bool isInitialized;
    private void OnEnable(){
        // Setup runs only on the first enable, so re-enabling does not add a second click
        // listener; the button starts switched off.
        if (!isInitialized) {
            button = GetComponent<Button>();
            if(button) {
                buttonSprite = button.image;
                button.onClick.AddListener(SetSpriteOn);
            }
            SwitchOff();
            isInitialized = true;
        }
    }

    public void SetSpriteOn() {
        // A missing Image or sprite skips only the swap; the click is still reported.
        if (buttonSprite && buttonOn) {
            buttonSprite.sprite = buttonOn;
        }
        if (clickToButton != null) {
            clickToButton(this);
        }
    }

    public void SwitchOff() {
        if (buttonSprite && buttonOff) {
            buttonSprite.sprite = buttonOff;
        }
    }

}
