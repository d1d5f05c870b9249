/*
 * On Awake, puts the fixed caption BOSS into the assigned label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossNameUI : MonoBehaviour
{
    public Text BossNameText;

    void Awake()
    {
        if (BossNameText)
        {
            BossNameText.text = "BOSS";
        }
    }
}
