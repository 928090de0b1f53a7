/*
 * Runs the confirmation step before a scene switch. ShowConfirm(true) fires "Open" on the passed
 * object's animator and remembers the scene name. ShowConfirm(false) fires "Closed" and forgets
 * that animator. Accepting closes the panel and loads the remembered scene through
 * TransitionerSlim. Cancelling releases the focused camera and part first.
 */
using UnityEngine;

public class MainSceneMenu : MonoBehaviour
{
    public static MainSceneMenu instance;

    [SerializeField] GameObject confirmationPanel;

    string selectedSceneName;
    int selectedIndex;

    Animator currentAnim;

    private void Awake()
    {
        instance = this;
    }

    public void ShowConfirm(bool shouldShow, string sceneName = "", int index = -1, GameObject obj = null)
    {
        if (shouldShow)
        {

            if (obj != null)
            {
                var animator = obj.GetComponent<Animator>();
                if (animator != null)
                {
                    currentAnim = animator;
                }
            }

            // If obj has no Animator, the previously stored one is opened again.
            if (currentAnim != null)
            {
                currentAnim.SetTrigger("Open");
            }

            // The name is replaced even when empty. An index of -1 keeps the earlier
            // selectedIndex.
            selectedSceneName = sceneName;
            if (index > -1) selectedIndex = index;
        }
        else
        {
            if (currentAnim != null)
            {
                currentAnim.SetTrigger("Closed");
                currentAnim = null;
            }
        }
    }

    public void AcceptSelection()
    {
        ShowConfirm(false);
        TransitionerSlim.instance.LoadScene(selectedSceneName);
    }

    public void CancelSelection()
    {
        CamActivationHandler.instance.CancelPart();
        ShowConfirm(false);
    }
}
