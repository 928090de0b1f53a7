/*
 * Asks CamActivationHandler to activate this zone when the mouse is released over it, unless
 * SelectionBlocker marks the touch invalid.
 */
using UnityEngine;

public class TwoPostZoomZone : MonoBehaviour
{
    private bool isCamActive = false;

    private void OnMouseUp()
    {
        if (SelectionBlocker.instance != null && SelectionBlocker.instance.IsInvalidTouch)
        {
            return;
        }

        CamActivationHandler.instance.ActivateCam(this);
    }

}
