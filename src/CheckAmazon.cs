using UnityEngine;
using UnityEngine.UI;

public class CheckAmazon : MonoBehaviour
{
	void OnEnable()
	{
#if AMAZON_SERVICE && !DEVELOPMENT
		GetComponent<Collider>().enabled = false;
		GetComponent<Renderer>().enabled = false;
#endif
	}
}
