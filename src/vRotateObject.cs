using UnityEngine;

public class vRotateObject : MonoBehaviour{

	/// <summary>
	/// Degrees per second about each local axis.
	/// </summary>
	public Vector3 rotationSpeed;
	
	private Transform selfTransform;
	
	//Initialize on Awake
	void Awake(){
		// Cached once for use every frame.
		selfTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {

		//Rotate at the desired speed using TimeDeltaTime:
		selfTransform.Rotate (rotationSpeed*Time.deltaTime, Space.Self);
	}
}
