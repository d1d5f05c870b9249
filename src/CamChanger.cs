/*
 * Cycles a SmoothFollow camera through a list of targets, changing its wall clip and damping for
 * the first two slots.
 */
using UnityEngine;

public class CamChanger : MonoBehaviour
{
    public Transform[] targets;

    public SmoothFollow smoothFollow;

    public int index;

	void Start ()
	{
        SetCam();
	}

    public void ChangeCam()
    {
        index++;
        SetCam();

    }

    private void SetCam()
    {
        // Wraps past the end, so with three targets index 2 becomes 3 after ChangeCam and resets
        // to 0.
        if (index >= targets.Length)
            index = 0;

        smoothFollow.target = targets[index];

        switch (index)
        {
            case 0:
                {
                    smoothFollow.useWallClip = true;
                    smoothFollow.useDamping = true;
                    break;
                }
            case 1:
                {
                    smoothFollow.useWallClip = false;
                    smoothFollow.useDamping = false;
                    break;
                }
            // Slots from 2 onward keep whatever wall clip and damping the previous slot left.
            default:
                {
                    break;
                }
        }
    }

	void Update () {
	}
}
