/*
 * Destroys its own GameObject `time` seconds after Awake, 2 by default.
 */
using UnityEngine;
using System.Collections;

public class ObjectDestroyer : MonoBehaviour {

    [Range(0.5f, 20.0f)]
    public float time = 2.0f;

	// Use this for initialization
	void Awake () {
	
        StartCoroutine(DestroyObject());
	}
	

    private IEnumerator DestroyObject()
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
}
