/*
 * Serializable pair of a name and a float value.
 */
using System;
using UnityEngine;

[Serializable]
public class VarsCloudData {

    public string name;
    public float value;

}
