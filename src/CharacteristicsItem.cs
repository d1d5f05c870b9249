/*
 * MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class CharacteristicsItem : MonoBehaviour {

    void Start () {
	
	}
	
	void Update () {
	
	}
}
