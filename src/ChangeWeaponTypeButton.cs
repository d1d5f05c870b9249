/*
 * Wraps a UI Button so that a click passes its configured WeaponType to whatever handler is
 * assigned to changeTypeAction and then shows the on sprite. The button itself only ever switches
 * on; SwitchOff is left to other code.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChangeWeaponTypeButton : MonoBehaviour {
    private Button btn;
    public WeaponType Type;

    public Action<WeaponType> changeTypeAction;
    public Sprite buttonOn;
    public Sprite buttonOff;

    private Image buttonSprite;

    void Awake()
    {
        btn = GetComponent<Button>();
        // Without a Button component nothing is wired, buttonSprite stays null, and both Switch
        // methods then do nothing.
        if(btn)
        {
            buttonSprite = btn.image;
            btn.onClick.AddListener(TapToButton);
        }
    }

    /// <summary>
    /// Нажатие на определенную кнопку, для перехода по типам оружия
    /// </summary>
    private void TapToButton()
    {
        if (changeTypeAction != null)
            changeTypeAction(Type);
        SwitchOn();
    }

    public void SwitchOn()
    {
        if(buttonSprite && buttonOn)
            buttonSprite.sprite = buttonOn;
    }

    public void SwitchOff()
    {
        if (buttonSprite && buttonOff)
            buttonSprite.sprite = buttonOff;
    }
}
