/*
 * Spawns one copy of a prefab at every child transform, in timed batches rather than all at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadingPrefabs : MonoBehaviour
{
	public GameObject prefabs;
	Transform[] points;

	[Range(1,1000)]
	public int numbersInOneFrame = 100;
	[Range(0.01f,1)]
	public float pauseBetweenInstantiate;
	YieldInstruction yi;

	Transform selfTransform;

	void Awake()
	{
		selfTransform = transform;
		
		if(prefabs != null)
		{
			// The returned array includes this object's own transform at index 0, so only more
			// than one entry means there are spawn points and the loop starts at 1.
			points = selfTransform.GetComponentsInChildren<Transform>();
			
			if(points.Length > 1)
			{
				yi = new WaitForSeconds(pauseBetweenInstantiate);
				StartCoroutine(InstantiateObjects());
			}
		}
	}

	IEnumerator InstantiateObjects()
	{
		int i = 1;
		int len = points.Length;

		// With 251 entries and batches of 100, batches start at i = 1, 101 and 201, and the last
		// one spawns only entries 201 to 250.
		while(i < len)
		{
			yield return yi;

			for (int j = 0; j < numbersInOneFrame; j++)
			{
				if(i + j >= len)
				{
					break;
				}

				Transform instance = Instantiate(prefabs,points[i + j].position, points[i + j].rotation).transform;

				// Each copy takes the point's position, rotation and local scale and is parented
				// under this object.
				instance.localScale = points[i + j].localScale;
				instance.SetParent(selfTransform);
			}
			
			i += numbersInOneFrame;
		}
	}
}
