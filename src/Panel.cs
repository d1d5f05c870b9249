/*
 * Serializable inspector entry linking a menu state to its objects and a 0–1 time scale.
 */
using System;
using UnityEngine;

[Serializable]
public class Panel {

    [HideInInspector]
    public string name;
    public MenuState state;
    public GameObject[] gameObjects;
    [Range(0f, 1f)]
    public float timeScale = 1f;

}
