/*
 * Empty enable hook with no effect.
 */
using UnityEngine;

public class CheckIOS : MonoBehaviour
{
	void OnEnable()
	{
	}
}
