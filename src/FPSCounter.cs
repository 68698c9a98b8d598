/*
 * Measures the average framerate over one-second intervals, shows it in tx each frame and raises
 * onFramerateCalculated after each new value.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    private float updateRate = 1f;
    public float currentFrameRate;
    private float accum = 5;
    private int frames;
    private float timeleft;

    public Text tx;

    /// <summary>
    /// Invoked after currentFrameRate is updated, so listeners read the new value.
    /// </summary>
    public UnityEngine.Events.UnityEvent onFramerateCalculated = new UnityEngine.Events.UnityEvent();

    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;

        if (timeleft <= 0.0)
        {
            StartNewInterval();
        }

        tx.text = "" + currentFrameRate;
    }

    void StartNewInterval()
    {
        // Example: 60 frames at 1/60 s with timeScale 1 sum to 3600, and 3600 / 60 = 60.
        currentFrameRate = accum / frames;
        ResetTimeLeft();
        accum = 0;
        frames = 0;
        onFramerateCalculated.Invoke();
    }

    public void ResetTimeLeft()
    {
        // With updateRate 1 this is a one-second interval; callers reset it to start a fresh
        // interval.
        timeleft = 1.0f / updateRate;
    }
}
