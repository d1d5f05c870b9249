/*
 * A world item that reacts when an object tagged Player enters its trigger, choosing what to do by
 * its ObjectType. A bag or food item reports its mission check, shows a message, then turns off
 * its collider and is destroyed one second later. An energy drink is only destroyed. A notebook
 * tells ToolsController when the player enters and leaves it. DeactivateByTime starts a timed use;
 * when the timer ends, a notebook completes the download mission and the object is hidden. Leaving
 * the trigger before then cancels the use, and starting a new use replaces any pending one.
 */
using System.Collections;
using UnityEngine;

public class BonusObject : MonoBehaviour
{
    public ObjectType type = ObjectType.FOOD;

    Collider coll;
    Coroutine useCoroutine;

    private void Awake()
    {
        coll = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            switch (type)
            {
                case ObjectType.BAG:
                    if (MissionManager.Instance)
                        MissionManager.Instance.CheckMissionComplete(MissionType.FIND_BAG);
                    if (GameInterface.Instance)
                        GameInterface.Instance.ViewMessagePanel("You find a bag", null);
                    DeactivateAndDestroy();
                    break;
                case ObjectType.FOOD:
                    if (MissionManager.Instance)
                        MissionManager.Instance.CheckMissionComplete(MissionType.FIND_FOOD);
                    if (GameInterface.Instance)
                        GameInterface.Instance.ViewMessagePanel("You find a food", null);
                    DeactivateAndDestroy();
                    break;
                case ObjectType.ENERGY_DRINK:
                    DeactivateAndDestroy();
                    break;
                // The notebook is not destroyed here; it stays in place until a timed use
                // finishes.
                case ObjectType.NOTEBOOK:
                    if (ToolsController.Instance)
                        ToolsController.Instance.FindNotebook(this);
                    if (GameInterface.Instance)
                        GameInterface.Instance.ViewMessagePanel("You can download data from notebook", null);
                    break;
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            switch (type)
            {
                case ObjectType.NOTEBOOK:
                    if (ToolsController.Instance)
                        ToolsController.Instance.LeaveNotebook(this);
                    // Stepping out before the timer ends stops the pending use, so the download
                    // mission is not reported.
                    if (useCoroutine != null)
                    {
                        StopCoroutine(useCoroutine);
                        useCoroutine = null;
                    }
                    break;
            }
        }
    }

    void DeactivateAndDestroy()
    {
        // The collider is disabled first so that further triggers are ignored during the
        // one-second wait before destruction.
        coll.enabled = false;
        Destroy(gameObject, 1f);
    }

    public void DeactivateByTime(float time)
    {
        // Only one use coroutine runs at a time; a new call restarts the wait from zero.
        if (useCoroutine != null)
            StopCoroutine(useCoroutine);

        useCoroutine = StartCoroutine(UseObjectCoroutine(time));
    }

    IEnumerator UseObjectCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        switch (type)
        {
            case ObjectType.NOTEBOOK:
                if (MissionManager.Instance)
                    MissionManager.Instance.CheckMissionComplete(MissionType.DOWNLOAD_DATA);
                break;
        }

        // Types other than the notebook are simply hidden once the wait ends.
        gameObject.SetActive(false);
    }
}
