/*
 * Accumulates the seconds spent in the scene and in the mode on every frame, and can send a
 * "gameOver" custom analytics event with fixed potion and coin counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;

    float measuredTimeInScene;
    float measuredTimeInMode;
    void Start()
    {
        
    }

    void Update()
    {
        // Both timers only grow; nothing here resets them.
        measuredTimeInScene += Time.deltaTime;
        measuredTimeInMode += Time.deltaTime;
    }

    void EventSent()
    {
        int potionsCollected = 5;
        int coinsCollected = 100;
        Analytics.CustomEvent("gameOver", new Dictionary<string, object>
        {
            { "potions", potionsCollected },
            { "coins", coinsCollected }
        });
    }
}
