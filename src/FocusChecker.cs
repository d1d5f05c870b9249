/*
 * A trigger volume that tracks living v_AIController objects inside it and shows AutofocusButton
 * while any remain. Controllers are added on entry, once each and with a death listener. They are
 * removed on exit or death, and CheckEnemies then recomputes whether the button shows, dropping
 * destroyed entries. StartGame, hooked to MenuManager's start action, unsubscribes the listed
 * controllers and empties the list.
 */
using UnityEngine;
using Invector;
using System.Collections.Generic;

public class FocusChecker : MonoBehaviour {

    private v_AIController aiController;
    
    private GameObject AutofocusButton;
    private List<v_AIController> enemiesList = new List<v_AIController>();

    private void Awake()
    {

    }

    private void Start()
    {
        if (MenuManager.Instance)
            MenuManager.Instance.startGameAction += StartGame;
    }

    private void StartGame()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i] != null && enemiesList[i].currentHealth > 0.0f)
            {
                enemiesList[i].onDead.RemoveListener(CheckAI);
            }
        }

        enemiesList.Clear();

        if (AutofocusButton)
            AutofocusButton.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        aiController = other.GetComponent<v_AIController>();

        // The Contains check keeps a controller from being listed or subscribed twice.
        if (aiController != null && aiController.currentHealth > 0.0f && !enemiesList.Contains(aiController))
        {
            enemiesList.Add(aiController);
            aiController.onDead.AddListener(CheckAI);
        }

        if (AutofocusButton && enemiesList.Count > 0)
            AutofocusButton.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        
        aiController = other.GetComponent<v_AIController>();

        if (aiController != null && enemiesList.Contains(aiController))
        {
            enemiesList.Remove(aiController);
            aiController.onDead.RemoveListener(CheckAI);
        }

        CheckEnemies();
    }

    private void CheckEnemies()
    {
        if (!AutofocusButton)
            return;

        bool hasEnemies = false;
        for (int i = 0; i < enemiesList.Count; i++)
        {

            // The scan stops at the first living entry, so destroyed entries after it stay until a
            // later check. Decrementing i after RemoveAt keeps the index on the element that
            // shifted into place.
            if (enemiesList[i] != null && enemiesList[i].currentHealth > 0.0f)
            {
                hasEnemies = true;
                break;
            }
            else
            {
                if (enemiesList[i] == null)
                {
                    enemiesList.RemoveAt(i);
                    i--;
                }
            }
        }

        AutofocusButton.SetActive(hasEnemies);
    }

    /// <summary>
    /// Death listener: removes the dead controller, then rechecks whether the button should stay
    /// visible.
    /// </summary>
    private void CheckAI(GameObject obj)
    {
        aiController = obj.GetComponent<v_AIController>();

        if (aiController != null && aiController.currentHealth <= 0.0f && enemiesList.Contains(aiController))
        {
            enemiesList.Remove(aiController);
        }

        CheckEnemies();
    }

}
