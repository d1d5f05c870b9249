using System;
using UnityEngine;

/// <summary>
/// Builds each round's mission from the saved LEVEL and MISSION: the type from that level's list,
/// the target count, icon and description from missionValues, and a start point in a random
/// district. It counts the targets of that type and reports the win once.
/// </summary>
public class MissionManager : MonoBehaviour
{
    public static MissionManager Instance { get; private set; }

    /// <summary>
    /// One entry per level, LEVEL 1 first; levels past the last one repeat the last.
    /// </summary>
    public MissionsList[] levels;
    public MissionValues[] missionValues;
    public MissionDistrict[] missionDistricts;

    public Action<string> setMissionTextAction;
    public Action WinLevelAction;
    public Action<Transform> SetStartPosition;
    public Action<MissionType> CheckMissionTypeAction;
    public Action<string, Sprite> setMissionPanelAction;

    private MissionInfo currentMission;
    private MissionValues currentValues;
    private int progress;
    // No mission runs before the first round, so nothing is counted.
    private bool isComplete = true;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The type is told after the round's other start handlers (the tools are laid out by then).
        if (MenuManager.Instance)
            MenuManager.Instance.startGameAction += TellMissionType;
    }

    private void TellMissionType()
    {
        if (CheckMissionTypeAction != null)
            CheckMissionTypeAction(currentMission.missionType);
    }

    private MissionsList CurrentLevel()
    {
        return levels[Mathf.Clamp(SaveManager.Instance.saveCell.LEVEL - 1, 0, levels.Length - 1)];
    }

    public void CreateLevelInfo()
    {
        MissionsList level = CurrentLevel();
        MissionType type = level.type[Mathf.Clamp(SaveManager.Instance.saveCell.MISSION, 0, level.type.Length - 1)];

        for (int i = 0; i < missionValues.Length; i++)
        {
            if (missionValues[i].type == type)
            {
                currentValues = missionValues[i];
                break;
            }
        }

        currentMission.Name = currentValues.desc;
        currentMission.missionType = type;
        currentMission.targetsNumber = currentValues.maxValue;
        currentMission.currentDistrict = UnityEngine.Random.Range(0, missionDistricts.Length);
        progress = 0;
        isComplete = false;

        Transform[] spawnPoints = missionDistricts[currentMission.currentDistrict].PlayerSpawnPoints;
        if (spawnPoints.Length > 0 && SetStartPosition != null)
            SetStartPosition(spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)]);

        SetMissionText();
    }

    private void SetMissionText()
    {
        if (setMissionTextAction != null)
            setMissionTextAction(progress + " / " + currentMission.targetsNumber);
    }

    /// <summary>
    /// Counts one target of the given type. The last target moves the save to the next mission, or
    /// to the next level after the level's last mission, and raises WinLevelAction.
    /// </summary>
    public void CheckMissionComplete(MissionType type)
    {
        if (isComplete || type != currentMission.missionType)
            return;

        progress++;
        SetMissionText();

        if (progress >= currentMission.targetsNumber)
        {
            isComplete = true;

            SaveCell save = SaveManager.Instance.saveCell;
            save.MISSION++;
            if (save.MISSION >= CurrentLevel().type.Length)
            {
                save.MISSION = 0;
                save.LEVEL++;
            }
            SaveManager.Instance.SaveData();

            if (WinLevelAction != null)
                WinLevelAction();
        }
    }

    public void SetMissionPanel()
    {
        if (setMissionPanelAction != null)
            setMissionPanelAction(currentValues.desc, currentValues.icon);
    }
}
