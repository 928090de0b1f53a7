/*
 * Animates the menu's reset button: OpenReset grows it into view and CloseReset shrinks it away,
 * each over the given number of seconds.
 */
using UnityEngine;

public class MenuNewAnimator : MonoBehaviour
{
    public static MenuNewAnimator instance;

    [SerializeField]
    private GameObject btnReset;

    private void Awake()
    {
        instance = this;
    }

    public void OpenReset(float time)
    {
        iTween.ScaleTo(btnReset, iTween.Hash("scale", Vector3.one, "time", time, "easetype", iTween.EaseType.easeOutBack));
    }

    public void CloseReset(float time)
    {
        iTween.ScaleTo(btnReset, iTween.Hash("scale", Vector3.zero, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
    }
}
