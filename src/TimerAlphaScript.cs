/*
 * Drives a material's _Cutoff down from 1 as a countdown runs. StartAlphaTimer arms it, Update
 * lowers the remaining time on each unpaused frame, and StopAlphaTimer resets the cutoff to 1.
 */
using UnityEngine;

public class TimerAlphaScript : MonoBehaviour 
{
    private float seconds, maxSeconds;

    private bool start = false;
    private bool isPause = false;

    void Update()
    {
        if (start) 
        {
            if (!isPause)
            {
                seconds -= Time.deltaTime;
                // Remaining fraction: a 10-second timer gives 0.6 after 4 seconds.
                this.GetComponent<Renderer>().material.SetFloat("_Cutoff", seconds / maxSeconds);
            }
        }
    }

    public void StartAlphaTimer(float maxSec)
    {
        maxSeconds = maxSec;
        seconds = maxSec;
        start = true;
    }

    public void PauseAlphaTimer(bool paused)
    {
        Debug.Log("timer paused " + paused);
        isPause = paused;
    }

    public void StopAlphaTimer()
    {
        start = false;
        this.GetComponent<Renderer>().material.SetFloat("_Cutoff", 1.0F);
    }

    public void UpdatePassedTime(float seconds)
    {
        this.seconds = seconds;
    }
}
