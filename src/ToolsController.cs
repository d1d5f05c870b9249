/*
 * Tracks collectible tools and their use on barricades and a notebook. Awake makes one instance of
 * each tool prefab, subscribes FindTool to its findToolAction and hides it. StartRound shows every
 * tool and puts each at a random spawn point not already taken. Picking a tool up adds its
 * ToolType to toolsList. HasTool checks a barricade's required tool and remembers that barricade,
 * and UseTool starts random-length timers on the remembered barricade and notebook and reports
 * each through SetTimeForBarricade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToolsController : MonoBehaviour
{
    public ToolObject[] toolPrefabs;
    public Transform[] toolSpawnPoints;

    [HideInInspector]
    public List<ToolType> toolsList = new List<ToolType>();

    private List<ToolObject> toolObjects = new List<ToolObject>();

    public Action<float> SetTimeForBarricade;
    public Action StopBarricadeDestroying;
    public Action ActivateToolAction;
    public Action<ToolType, bool> SetToolActiveAction;

    private Barricade barricade;
    private BonusObject notebook;

    public static ToolsController Instance { get; private set; }
    private Dictionary<Transform, ToolObject> toolsDict = new Dictionary<Transform, ToolObject>();

    void Awake()
    {
        Instance = this;
        if (toolPrefabs.Length > 0)
        {
            for (int i = 0; i < toolPrefabs.Length; i++)
            {
                var tool = Instantiate(toolPrefabs[i]);
                tool.findToolAction += FindTool;
                tool.gameObject.SetActive(false);

                toolObjects.Add(tool);
            }
        }
    }

    public void StartRound()
    {
        toolsDict.Clear();

        if (toolObjects.Count > 0 && toolSpawnPoints.Length > 0)
        {
            for (int i = 0; i < toolObjects.Count; i++)
            {
                toolObjects[i].gameObject.SetActive(true);

                int ID = -1;

                // Rerolls until it hits a free spawn point, so there must be at least as many
                // spawn points as tools or this loop never ends.
                do
                {
                    ID = UnityEngine.Random.Range(0, toolSpawnPoints.Length);

                } while (toolsDict.ContainsKey(toolSpawnPoints[ID]));

                toolObjects[i].transform.position = toolSpawnPoints[ID].position;

                toolsDict.Add(toolSpawnPoints[ID], toolObjects[i]);
            }
        }
    }

    public void SetTools(MissionType missionType)
    {
        // Tools are visible only for DOWNLOAD_DATA missions and hidden for every other type.
        bool active = missionType == MissionType.DOWNLOAD_DATA;

        for (int i = 0; i < toolObjects.Count; i++)
        {
            toolObjects[i].gameObject.SetActive(active);
        }
    }

    public void CompleteMission()
    {
        toolsList.Clear();
        toolsDict.Clear();
    }

    public bool HasTool(Barricade barricade)
    {
        // With no tools collected the barricade is not remembered; otherwise it is stored even
        // when the needed tool is missing, and ActivateToolAction fires only on a match.
        if (toolsList.Count == 0 || !barricade) return false;

        bool hasTool = toolsList.Contains(barricade.barricadeTool);

        if (hasTool)
        {
            if (ActivateToolAction != null)
                ActivateToolAction();
        }

        this.barricade = barricade;
        return hasTool;
    }

    public void FindTool(ToolObject tool)
    {
        if (tool)
        {
            // The type is added on every pickup, so one type can appear more than once;
            // BarricadeWasDestroyed removes a single occurrence.
            toolsList.Add(tool.toolType);
            tool.gameObject.SetActive(false);
            if (SetToolActiveAction != null)
                SetToolActiveAction(tool.toolType, true);

            if (MinimapController.Instance)
            {
                MinimapController.Instance.SetCursor(tool.toolType);
            }

            if (GameInterface.Instance)
            {
                GameInterface.Instance.ViewMessagePanel("You find a tool");
            }
        }
    }

    public void UseTool()
    {
        if (barricade)
        {
            // The barricade takes 2–5 seconds and the notebook 2–3; when both are set, two timers
            // start and SetTimeForBarricade is called twice.
            float timer = UnityEngine.Random.Range(2f, 5f);
            barricade.StartBarricadeDestroy(timer);
            StartDestroyOrUsing(timer);
        }

        if (notebook)
        {
            float timer = UnityEngine.Random.Range(2f, 3f);
            notebook.DeactivateByTime(timer);
            StartDestroyOrUsing(timer);
        }
    }

    public void StartDestroyOrUsing(float timer)
    {
        if (SetTimeForBarricade != null)
            SetTimeForBarricade(timer);
    }

    public void BarricadeWasDestroyed(ToolType type)
    {
        if (toolsList.Contains(type))
        {
            toolsList.Remove(type);
        }

        if (GameInterface.Instance)
        {
            GameInterface.Instance.ViewMessagePanel("Barricade was destroyed");
        }
    }

    public void StopBarricadeDestroy()
    {
        if (StopBarricadeDestroying != null)
            StopBarricadeDestroying();
    }

    public void FindNotebook(BonusObject notebook)
    {
        if (notebook != null)
        {
            this.notebook = notebook;
            if (ActivateToolAction != null)
                ActivateToolAction();
        }
    }

    public void LeaveNotebook(BonusObject notebook)
    {
        // Clears only when the notebook being left is the one currently held.
        if (this.notebook.Equals(notebook))
        {
            this.notebook = null;
            if (StopBarricadeDestroying != null)
                StopBarricadeDestroying();
        }
    }
}
