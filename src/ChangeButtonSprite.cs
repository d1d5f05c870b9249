using UnityEngine;

/// <summary>
/// Marks a button whose sprite changes with its state; GameInterface keeps a reference to one.
/// </summary>
public class ChangeButtonSprite : MonoBehaviour
{
}
