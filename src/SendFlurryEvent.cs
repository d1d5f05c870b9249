/*
 * Forwards an event string to the LANRIDORFlurry singleton, if one exists.
 */
using UnityEngine;

public class SendFlurryEvent : MonoBehaviour
{
	public void SetStringEvent(string strEvent)
	{
		if (LANRIDORFlurry.Instance)
		{
			LANRIDORFlurry.Instance.pSetEventStr(strEvent);
		}
	}
}
