/*
 * Spins this object once the mouse and Escape have been left alone for a while. A mouse press or
 * Escape stops the rotation and freezes the idle timer. Releasing a mouse button restarts the
 * timer from zero. After timeToIdle seconds, the speed ramps linearly up to the inspector value
 * over idleTransitionTime seconds.
 */
using UnityEngine;

public class IdleRotator : MonoBehaviour
{
    public static IdleRotator instance;

    Transform myTransform;
    public Vector3 speed;
    Vector3 assignedSpeedValue;

    public float timeToIdle;
    float idleTimer;
    public float idleTransitionTime;

    public bool forceActiveImmediately;

    bool isTimerUpdating = true;
    bool menuHidden;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        myTransform = transform;
        // speed is overwritten during the ramp, so the inspector value is kept here as the
        // full-speed target.
        assignedSpeedValue = speed;
        ResetIdleTimer();

        if (forceActiveImmediately)
        {
            isTimerUpdating = true;
            // Starting the timer at timeToIdle skips the wait, so only the ramp remains.
            idleTimer = timeToIdle;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape)) StopTimer();
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) ResetIdleTimer();

        if (isTimerUpdating && idleTimer < (timeToIdle + idleTransitionTime))
        {
            idleTimer += Time.deltaTime;

            // With timeToIdle 10 and idleTransitionTime 2, an idleTimer of 11 gives a factor of
            // 0.5, so half speed. Below 10 the factor is 0.
            speed = assignedSpeedValue * Mathf.InverseLerp(timeToIdle, timeToIdle + idleTransitionTime, idleTimer);
            if (!menuHidden && idleTimer > timeToIdle)
            {
                menuHidden = true;
            }
        }

        // Near-zero speeds are skipped, so the object holds still.
        if (speed.magnitude > .01f) myTransform.Rotate(speed * Time.deltaTime);
    }

    void ResetIdleTimer()
    {
        idleTimer = 0f;
        speed = Vector3.zero;
        isTimerUpdating = true;
    }

    void StopTimer()
    {
        isTimerUpdating = false;
        speed = Vector3.zero;

        if (menuHidden)
        {
            menuHidden = false;
        }
    }
}
