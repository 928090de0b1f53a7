/*
 * Turns a mouse release on this object's collider into accepting or cancelling the pending scene
 * switch in MainSceneMenu, chosen by shouldAccept.
 */
using UnityEngine;

public class MenuConfirmationSelector : MonoBehaviour
{
    public bool shouldAccept;
    Collider c;

    // Start is called before the first frame update
    void Start()
    {
        c = GetComponent<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnMouseUp()
    {
        // Clicks are ignored while the collider is switched off.
        if (!c.enabled) return;
        // SelectionBlocker is optional; only when it exists can it veto the click.
        if (SelectionBlocker.instance != null && SelectionBlocker.instance.IsInvalidTouch) return;

        if (shouldAccept)
        {
            MainSceneMenu.instance.AcceptSelection();
        }
        else
        {
            MainSceneMenu.instance.CancelSelection();
        }
    }
}
