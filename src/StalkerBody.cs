/*
 * Holds an avatar and a 0–4 body id, read by CustomizeModel.
 */
using UnityEngine;

public class StalkerBody : MonoBehaviour
{
    public Avatar avatar;
    [Range(0, 4)]
    public float BodyID;

}
