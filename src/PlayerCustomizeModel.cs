/*
 * Shows one entry of a list of mesh groups, chosen at random on Awake or by index, and hides the
 * renderers of every other group.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCustomizeModel : MonoBehaviour 
{

	public List<Meshes> materialsList;
	int count;
	int currentMeshNumber = -1;

	void Awake()
	{
		// The count is cached once here, so later changes to the list are not seen by the other
		// methods.
		count = materialsList.Count;
		SetRandomMesh();
	}
	
	public void SetRandomMesh()
	{
		if(count == 0)
		{
			return;
		}
		
		// The integer range excludes its upper bound, giving an index from 0 to count minus 1.
		currentMeshNumber = UnityEngine.Random.Range(0,count);
		SetModelMesh();
	}
	
	public void SetMesh(int num)
	{
		if(count == 0 || num >= count || num < 0)
		{
			return;
		}

		currentMeshNumber = num;
		SetModelMesh();
	}
	
	void SetModelMesh()
	{
		for (int i=0;i<count;i++)
		{
			bool isCurrentNumber = (i == currentMeshNumber);
			if (!isCurrentNumber)
			{
				for(int z=0;z<materialsList[i].meshesArray.Length;z++)
					materialsList[i].meshesArray[z].renderer.gameObject.SetActive(false);
			}
		}
		// Activates each renderer of the chosen group and assigns the material paired with it.
		for(int z=0;z<materialsList[currentMeshNumber].meshesArray.Length;z++)
		{
			materialsList[currentMeshNumber].meshesArray[z].renderer.gameObject.SetActive(true);
			materialsList[currentMeshNumber].meshesArray[z].renderer.sharedMaterial
				= materialsList[currentMeshNumber].meshesArray[z].material;
		}

	}
}
