/*
 * Ties a tool to its cursor and image rects, a barricade transform and an activation flag.
 */
using UnityEngine;

[System.Serializable]
public struct CursorForBarricade
{
	public ToolType tool;
	public RectTransform cursorRect;
    public RectTransform imageRect;
    public Transform barricadeTransform;
    public bool isActivated;
}
