/*
 * Modal mission message. SetPanel writes the text, shows or hides the optional icon, shifts the
 * text's left anchor to match, nearly freezes game time and shows the panel. ClosePanel restores
 * time and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mission panel: message text with optional icon, pauses the game while shown
/// </summary>

public class MissionPanel : MonoBehaviour
{
    public GameObject BackgroundObject;
    // Setup data fields:
    public Text messageText;
    public GameObject imageObject;
    public Image infoImage;

    [Header("Anchors:")]
    public Vector2 anchorMinWithImage = new Vector2(0.475f, 0.075f);

    public Vector2 anchorMinWithoutImage = new Vector2(0.075f, 0.075f);

    // Initial setup:
    private void Awake()
    {
        if (!messageText)
        {
            messageText = GetComponentInChildren<Text>();
        }
    }

    private void OnDisable()
    {
    }

    public void SetPanel(string info, Sprite sprite = null)
    {
        // Set before the text check, so an empty message still pauses and shows the panel with its
        // old text. At this scale, scaled waits run about 100000 times slower.
        Time.timeScale = 0.00001f;
        if (messageText && info.Length > 0)
        {
            messageText.text = info;
            if (imageObject)
            {
                // If sprite and image are available
                if (sprite != null && infoImage)
                {
                    // Image must be active
                    imageObject.SetActive(true);
                    infoImage.sprite = sprite;
                    messageText.rectTransform.anchorMin = anchorMinWithImage;
                }
                else
                {
                    imageObject.SetActive(false);
                    messageText.rectTransform.anchorMin = anchorMinWithoutImage;
                }
            }
        }
        SetPanel(true);
    }

    public void ClosePanel()
    {
        // Always restores a time scale of 1, whatever it was before SetPanel.
        Time.timeScale = 1.0f;
        SetPanel(false);
    }

    private void SetPanel(bool isActive)
    {
        if (BackgroundObject)
        {
            BackgroundObject.SetActive(isActive);
        }
        else
        {
            // Without a background object the whole panel object is toggled instead.
            gameObject.SetActive(isActive);
        }
    }
}
