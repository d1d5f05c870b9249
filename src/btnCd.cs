/*
 * Drives a radial cooldown overlay and locks the parent Button until the cooldown ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnCd : MonoBehaviour
{
    /// <summary>
    /// Absolute Time.time at which the cooldown ends.
    /// </summary>
    public float timer;
    public float duration;

    private bool held;
    public float startTimer;

    public int water;
    public int energy;

    private Button button;
    public float CD_multiplier = 1f;

    void Start()
    {
        button = transform.parent.GetComponent<Button>();
    }

    void LateUpdate()
    {
        if (timer > Time.time)
        {
            GetComponent<Image>().enabled = true;
        }

        if (timer > Time.time)
        {
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
        }

        // Fill runs from 1 down to 0 as the remaining time shrinks. Image clamps the value, so it
        // stays at 0 once time has passed.
        GetComponent<Image>().fillAmount = (timer - Time.time) / duration;
    }

    public void SetTimer(float xTime)
    {
        // The multiplier scales the requested time, so xTime 10 with multiplier 0.5 gives 5
        // seconds, and 2 seconds in the fill is 0.6.
        duration = xTime * CD_multiplier;
        startTimer = Time.time;
        timer = Time.time + duration;
    }
}
