/*
 * On each re-enable after the first, briefly sets FlowManagerBasic's world speed to 1 and restores
 * the earlier value 0.1 seconds later.
 */
using UnityEngine;

public class AnimatorReactivator : MonoBehaviour
{
    Animator myAnim;
    float neededSpeed;

    bool hasSceneLoaded;

    void Start()
    {
        myAnim = GetComponent<Animator>();
    }

    void Update()
    {

    }

    void OnEnable()
    {
        // The first OnEnable, at load, only sets the flag and skips the speed change.
        if (!hasSceneLoaded)
        {
            hasSceneLoaded = true;
            return;
        }

        if (FlowManagerBasic.instance != null)
        {
            neededSpeed = FlowManagerBasic.instance.WorldSpeed;
            FlowManagerBasic.instance.SetWorldSpeed(1.0f);

            Invoke("ResetToDesiredSpeed", 0.1f);
        }
    }

    void ResetToDesiredSpeed()
    {
        // neededSpeed holds the speed captured just before it was forced to 1.
        FlowManagerBasic.instance.SetWorldSpeed(neededSpeed);
    }
}
