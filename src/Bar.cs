using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level bar of an upgrade: total steps, of which Fill are filled.
/// </summary>
public class Bar : MonoBehaviour
{
    public Image fillImage;
    [HideInInspector]
    public int total;

    private int fill;

    public int Fill
    {
        get { return fill; }
        set
        {
            fill = value;
            if (fillImage && total > 0)
                fillImage.fillAmount = (float)fill / total;
        }
    }

    public void Initialize()
    {
        Fill = 0;
    }
}
