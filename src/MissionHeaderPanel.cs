/*
 * Header strip holding a mission text and a set of tool icons keyed by ToolType. Awake turns the
 * inspector list into a lookup, sets placeholder text and hides every icon; after that
 * SetIconActive toggles single icons. ViewMissionInfo forwards to the openMissionInfoAction
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mission-Mafia UI header
/// Control for mission text and icons
/// </summary>

public class MissionHeaderPanel : MonoBehaviour
{
    public Text missionText;
    // Icon list:
    public List<ToolIcon> iconList;
    public Action openMissionInfoAction;
    private Dictionary<ToolType, Image> iconDict = new Dictionary<ToolType, Image>();
    private Color clrGrey = new Color(1.0f, 1.0f, 1.0f, 0.25f);
    private Color clrWhite = Color.white;

    // Initial setup:
    private void Awake()
    {
        SetText("- / -");
        if (iconList.Count > 0)
        {
            foreach (var item in iconList)
            {
                // Dictionary.Add throws on a repeated key, so each ToolType may appear in iconList
                // only once.
                iconDict.Add(item.type, item.image);
            }
        }
        DeactivateIcons();
    }

    public void SetText(string txt)
    {
        if (missionText)
        {
            missionText.text = txt;
        }
    }

    public void DeactivateIcons()
    {
        if (iconDict.Count == 0)
        {
            return;
        }
        foreach (var image in iconDict.Values)
        {
            image.gameObject.SetActive(false);
        }
    }

    public void SetIconActive(ToolType type, bool isActive)
    {
        if (iconDict.Count == 0)
        {
            return;
        }
        // Types with no icon in the list are ignored.
        if (iconDict.ContainsKey(type))
        {
            iconDict[type].gameObject.SetActive(isActive);
        }
    }

    public void ViewMissionInfo()
    {
        if (openMissionInfoAction != null)
        {
            openMissionInfoAction();
        }
    }
}
