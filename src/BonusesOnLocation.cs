/*
 * Pairs one bonus prefab with the transforms it may spawn at; Serializable lets Unity store it on
 * objects.
 */
using UnityEngine;

[System.Serializable]
public struct BonusesOnLocation
{
    public BonusObject bonusPrefab;
    public Transform[] spawnPoints;
}
