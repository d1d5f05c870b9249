/*
 * Activates every privacy-policy and rewards object on Awake. status is fixed to true, so neither
 * group is ever hidden.
 */
using UnityEngine;

public class CheckPlatform : MonoBehaviour
{
    public GameObject[] privacyPolicy;
    public GameObject[] rewards;

    void Awake()
    {
        bool status = true;
        foreach (GameObject item in privacyPolicy)
        {
            item.SetActive(status);
        }

        foreach (GameObject item in rewards)
        {
            item.SetActive(status);
        }
    }
}
