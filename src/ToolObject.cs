/*
 * When a Player-tagged collider enters, passes itself to findToolAction, if a handler is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToolObject : MonoBehaviour
{
    public ToolType toolType;
    public Action<ToolObject> findToolAction;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && findToolAction != null)
        {
            findToolAction(this);
        }
    }
}
