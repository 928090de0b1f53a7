/*
 * Keeps one persistent instance that steps the quality level down when the frame rate stays under
 * 10 for 5 seconds. Update folds each unscaled frame time into the smoothed deltaTime, which the
 * coroutine started in Awake reads every frame. Other code can set isLoading, which latches
 * wasLoading. The next LowerQuality or RaiseQuality call then skips its change and clears the
 * latch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerformanceManager : MonoBehaviour
{
    public static PerformanceManager instance;
    float deltaTime = 0;

    public bool isLoading; //turn on/off as needed in loading scripts
    float previousFPS;
    public bool wasLoading;

    private void Awake()
    {
        //singleton
        if(instance != null)
        {
            // The whole duplicate GameObject is destroyed, so only one monitor lives across scene
            // loads.
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(PerformanceCheckingRoutine());
    }

    private void Update()
    {
        // This is a moving average with weight 0.1. If frames jump from 16 ms to 100 ms, the
        // average rises by 8.4 ms on the first such frame.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * .1f;

        if(!wasLoading && isLoading)
        {
            wasLoading = true;
        }
    }

    IEnumerator PerformanceCheckingRoutine()
    {
        while(true)
        {
            // deltaTime starts at 0, so the first fps is infinity and does not trigger the
            // low-rate check.
            var fps = 1f / deltaTime;
            float timeAtFramerate = 0f;

            //check: is fps lower than 10 for 5+ seconds
            if (fps < 10)
            {
                bool recovered = false;
                do
                {
                    // This counts scaled time, so a low timeScale stretches the 5 second window.
                    timeAtFramerate += Time.deltaTime;
                    fps = 1f / deltaTime;
                    if (fps >= 10)
                    {
                        recovered = true;
                        break;
                    }

                    yield return null;
                } while (timeAtFramerate < 5f);

                if (!recovered)
                {
                    LowerQuality();
                    // A 5 second pause follows each drop before checking again.
                    yield return new WaitForSeconds(5f);
                }
            }

            yield return null;
        }
    }

    public void LowerQuality()
    {

        // A latched load skips the change once, then clears.
        if (!wasLoading)
        {
            Debug.LogWarning("Lowering Quality");
            QualitySettings.DecreaseLevel(true);
        }

        wasLoading = false;
    }

    public void RaiseQuality()
    {
        if (!wasLoading)
        {
            Debug.LogWarning("Raising Quality");
            QualitySettings.IncreaseLevel(true);
        }

        wasLoading = false;
    }

}
