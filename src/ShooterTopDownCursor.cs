/*
 * Shows an aim marker for the top-down shooter. StartCursor finds the player controller and its
 * vTopDownShooterInput, then runs a coroutine that places this object 10 units above and 50 units
 * ahead of the player. The line renderer's two points are set once, when the coroutine starts,
 * from the controller's look position and the aim position. StopCursor ends the coroutine and
 * hides the sprite and line.
 */
using System.Collections;
using Invector.CharacterController.TopDownShooter;
using UnityEngine;

public class ShooterTopDownCursor : MonoBehaviour
{
    vTopDownShooterInput shooter;
    public GameObject sprite;
    public LineRenderer lineRender;
    Transform selfTransform;

    Transform playerTransform;
    void Awake()
    {
        selfTransform = transform;
        if (sprite) sprite.gameObject.SetActive(false);
    }

    void Start()
    {
    }

    public void StartCursor()
    {
        if (Invector.CharacterController.vThirdPersonController.instance)
        {
            playerTransform = Invector.CharacterController.vThirdPersonController.instance.transform;
            shooter = Invector.CharacterController.vThirdPersonController.instance.GetComponent<vTopDownShooterInput>();

            cursorCoroutine = StartCoroutine(MoveCursor());
        }
    }

    public void StopCursor()
    {
        if (cursorCoroutine != null)
        {
            StopCoroutine(cursorCoroutine);
            cursorCoroutine = null;
        }
        if (sprite)
            sprite.gameObject.SetActive(false);
        if (lineRender)
            lineRender.enabled = false;
    }

    private Coroutine cursorCoroutine = null;
    private IEnumerator MoveCursor()
    {
        if (sprite)
            sprite.gameObject.SetActive(true);

        if (lineRender && shooter)
        {
            lineRender.SetPosition(0, shooter.topDownController.lookPos);
            lineRender.SetPosition(1, shooter.aimPosition);
            lineRender.enabled = true;
        }

        while (true)
        {
            // Waits one frame before each placement, so the marker first moves on the frame after
            // StartCursor.
            yield return 0;
            if (playerTransform != null)
                selfTransform.position = playerTransform.position + playerTransform.up * 10f + playerTransform.forward * 50f;
        }
    }
}
