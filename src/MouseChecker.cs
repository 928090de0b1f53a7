/*
 * Tells whether the pointer is over a UI element, so that a drag starting on the UI does not turn
 * the camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseChecker : MonoBehaviour
{
    public static MouseChecker instance;

    public bool IsMouseOverUI
    {
        get
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }

    private void Awake()
    {
        instance = this;
    }
}
