/*
 * Holds the part viewer's shared state: the display state (cameras focus parts only in Parts),
 * whether a camera drag holds the mouse (isMouseBusy), and whether a pinch holds it, kept in the
 * "Is The Mouse Busy" preference that CamFocusObject and LookViaMouseClick read. Plays the part
 * animation by tweening AnimSliderPartDeux from a point to the end. The slider marks where
 * transitions are allowed and disallowed; no script here asks, so nothing is kept of it.
 */
using UnityEngine;

public class StateManager : MonoBehaviour
{
    public static StateManager instance;

    public DisplayState currentState;
    public bool isMouseBusy;

    /// <summary>
    /// Seconds the whole part animation takes from start to end.
    /// </summary>
    [SerializeField]
    private float animLength = 10f;

    private void Awake()
    {
        instance = this;
    }

    public void MakeMouseBusy()
    {
        PlayerPrefs.SetString("Is The Mouse Busy", "Yes");
    }

    public void MakeMouseNotBusy()
    {
        PlayerPrefs.SetString("Is The Mouse Busy", "No");
    }

    public void StartAnimTween(float startPercent)
    {
        iTween.StopByName("animtween");
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtween", "from", startPercent, "to", 1f, "time", animLength * (1f - startPercent), "easetype", iTween.EaseType.linear, "onupdate", "UpdateAnimTween"));
    }

    public void StopAnimTween()
    {
        iTween.StopByName("animtween");
    }

    private void UpdateAnimTween(float percent)
    {
        AnimSliderPartDeux.instance.UpdateSliderNormPos(percent);
    }

    public void AllowTransitions()
    {
    }

    public void DisallowTransitions()
    {
    }
}
