/*
 * Drives a four-second 3-2-1-Go overlay from one TimeAnimation. Each whole second shows one of
 * four child items and hands it the progress through that second. It also plays a tick sound for
 * each number and a start sound for Go. Play rewinds the animation and runs it forward. The object
 * is switched on when the animation starts forward and off when it completes forward. Both sound
 * paths must be preloaded in Audio to be heard.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalrarix;
using Resources = UnityEngine.Resources;

namespace TALLELOR {
public class Countdown : MonoBehaviour {
    private string strSFXGameCountdown = "Lorlelor/Audio/Game_Countdown";
    public string strFFXGameStart = "";

    protected TimeAnimation timeAnimation;
    [HideInInspector]
    public Canvas canvas;
    CountdownItem[] items;

    /// <summary>
    /// Last second whose sound was played, so each second sounds only once. The value -1 means none
    /// has played yet.
    /// </summary>
    float lastSecond = -1f;
    
    public void Awake()
    {
        canvas = GetComponent<Canvas>();
        timeAnimation = gameObject.AddComponent<TimeAnimation>();
        timeAnimation.SetLengthInSeconds(4f);
        timeAnimation.SetDirectionCallback += OnSetDirectionInternal;
        timeAnimation.AnimationCompleteCallback += OnAnimationCompleteInternal;
        timeAnimation.AnimationUpdateCallback += OnAnimationUpdateInternal;
        items = new CountdownItem[]
        {
          new CountdownItem(transform.Find("3")),
          new CountdownItem(transform.Find("2")),
          new CountdownItem(transform.Find("1")),
          new CountdownItem(transform.Find("Go"))
        };
        // Starts hidden and rewound. OnSetDirectionInternal switches the object back on when Play
        // runs forward.
        gameObject.SetActive(false);
        timeAnimation.SetDirection(-1, true);
    }

    public void Play()
    {
        // Jumping to the start first means every Play replays from 3, even if a countdown is
        // already in progress.
        timeAnimation.SetDirection(-1, true);
        timeAnimation.SetDirection(1, false);
    }

    public void OnSetDirectionInternal() {
        // Reset on every direction change so that the first second's sound plays again on a
        // replay.
        lastSecond = -1f;
        if (timeAnimation.GetDirection() < 0)
            return;
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
    }

    public void OnAnimationCompleteInternal() {
        if (timeAnimation.GetDirection() < 0)
            return;
        gameObject.SetActive(false);
    }

    public void OnAnimationUpdateInternal() {

        float time = timeAnimation.GetTime();
        // Whole seconds pick the item. For example, time 2.4 gives 2, which shows "1" and plays
        // the tick, while time 3.2 gives 3, which shows "Go" and plays the start sound.
        int secondsIndex = UnityEngine.Mathf.FloorToInt(time);
        if(secondsIndex < 0)
        {
            secondsIndex = 0;
        }

        if(lastSecond != secondsIndex && secondsIndex < 4 && timeAnimation.GetDirection() != -1)
        {

            if(secondsIndex < 3)
            {
                TALLELOR.Audio.PlaySFX(strSFXGameCountdown, 0);
            }
            else
            {
                TALLELOR.Audio.PlaySFX(strFFXGameStart, 0);
            }
            lastSecond = secondsIndex;
        }

        float minSeconds = secondsIndex;
        for (int index = 0; index < items.Length; ++index) {
            CountdownItem countdownItem = items[index];
            bool bActive = index == secondsIndex;
            if (countdownItem.gameObject.activeSelf != bActive)
                countdownItem.gameObject.SetActive(bActive);
            if (countdownItem.gameObject.activeSelf) {
                // Passes the position of time within the current one-second slice to the item,
                // which turns it into fade and motion.
                float value = TimeAnimation.GetNormalizedTimeInTimeSlice(time, minSeconds, 1);
                countdownItem.SetAlpha(value);
            }
        }
    }

        public static Countdown InstantiateNewInstance() {
            // Loads the prefab from Resources, adds this component to the clone, and resets the
            // clone's transform.
            Countdown countdown = Instantiate(Resources.Load<GameObject>("Lorlelor/Countdown")).AddComponent<Countdown>();
            countdown.transform.position = Vector3.zero;
            countdown.transform.rotation = Quaternion.identity;
            countdown.transform.localScale = Vector3.one;
            return countdown;
        }

    }
}
