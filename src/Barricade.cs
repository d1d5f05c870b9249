/*
 * Represents a barricade that the player removes with a tool. It registers its transform with
 * MinimapController once that controller exists. Entering the trigger as Player passes the
 * barricade to ToolsController.HasTool. StartBarricadeDestroy counts down over frames, then hides
 * the barricade and reports BarricadeWasDestroyed. Leaving the trigger mid-countdown cancels it
 * and tells ToolsController to stop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class Barricade : MonoBehaviour
{
    public ToolType barricadeTool;

    private float timer;
    private Coroutine openCoroutine;
    private YieldInstruction yi = new WaitForSeconds(1);

    #region Monobehaviors
    void Awake()
    {
        StartCoroutine(CheckInMinimapController());
    }

    IEnumerator CheckInMinimapController()
    {
        // Polls once per scaled second, because MinimapController may not exist yet when this
        // Awake runs.
        while (MinimapController.Instance == null)
        {
            yield return yi;
        }

        SetCursor();
    }

    void SetCursor()
    {
        MinimapController.Instance.SetBarricadeTransform(barricadeTool, transform);
    }

    void OnEnable()
    {        
    }

    void OnDisable()
    {        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && ToolsController.Instance)
        {
            ToolsController.Instance.HasTool(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Only a countdown in progress is cancelled; a plain exit does nothing.
        if (other.CompareTag("Player") && openCoroutine != null)
        {
            StopCoroutine(openCoroutine);
            openCoroutine = null;
            if (ToolsController.Instance)
            {
                ToolsController.Instance.StopBarricadeDestroy();
            }
        }
    }
    #endregion

    public void StartBarricadeDestroy(float time)
    {
        // A call made while a countdown runs is ignored, so the original duration stands.
        if (openCoroutine == null)
        {
            openCoroutine = StartCoroutine(OpenBarricade(time));
        }
    }

    IEnumerator OpenBarricade(float t)
    {
        timer = t;
        ToolsController.Instance.StartDestroyOrUsing(timer);
        // The timer loses Time.deltaTime each frame. With t = 2 at 60 frames per second, that is
        // about 120 frames.
        while (timer > 0)
        {
            yield return 0;
            timer -= Time.deltaTime;
        }
        gameObject.SetActive(false);
        ToolsController.Instance.BarricadeWasDestroyed(barricadeTool);
    }
}
