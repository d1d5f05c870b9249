/*
 * Holds the upper-body id, default 2, that CustomizeModel passes on.
 */
using UnityEngine;

public class StalkerWeapon : MonoBehaviour
{
    public float UpperBody_ID = 2f;
}
