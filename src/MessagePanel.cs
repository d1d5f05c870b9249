using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple message panel, appear on down part of screen, can contains sprite (icon)
/// </summary>

public class MessagePanel : MonoBehaviour
{
    public Text messageText;
    public GameObject imageObject;
    public Image infoImage;

    private Vector2 anchorMinWithImage = new Vector2(0.475f, 0.075f);
    private Vector2 anchorMaxWithImage = new Vector2(0.975f, 0.925f);

    private Vector2 anchorMinWithoutImage = new Vector2(0.075f, 0.075f);

    private void Awake()
    {
        if (!messageText)
        {
            messageText = GetComponentInChildren<Text>();
        }
    }

    private void OnDisable()
    {
        // For enemy handler with interated dialogues
        StopCoroutine(ViewPanel());
    }

    public void SetPanel(string info, Sprite sprite = null)
    {
        // An empty string does nothing, and a null one throws on Length.
        if (messageText && info.Length > 0)
        {
            // Show game object
            gameObject.SetActive(true);
            messageText.text = info;
            if (imageObject)
            {
                // If sprite and image are available
                if (sprite != null && infoImage)
                {
                    infoImage.sprite = sprite;
                    // Set text rect anchors
                    messageText.rectTransform.anchorMin = anchorMinWithImage;
                    // image must be active
                    imageObject.SetActive(true);
                }
                else
                {
                    imageObject.SetActive(false);
                    messageText.rectTransform.anchorMin = anchorMinWithoutImage;
                }
            }
            // Every call restarts the 3 s hide, so a new message gets its full time.
            StopAllCoroutines();
            StartCoroutine(ViewPanel());
        }
    }

    // Last seconds
    private IEnumerator ViewPanel()
    {
        // Real time, so the panel still hides while MissionPanel has nearly stopped scaled time.
        yield return new WaitForSecondsRealtime(3f);
        gameObject.SetActive(false);
    }
}
