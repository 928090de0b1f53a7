/*
 * Public hooks that stop this object's Animator via speedParam or broadcast "Switch Model".
 */
using UnityEngine;

public class FlareControl : MonoBehaviour
{
    public void endOfAnimation()
    {
        GetComponent<Animator>().SetFloat("speedParam", 0.0f);
    }

    public void switchModel()
    {
        Messenger.Broadcast("Switch Model");
    }
}
