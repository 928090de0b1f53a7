/*
 * Turns a clicked object into a camera focus. Start disables the assigned virtual camera and
 * creates a child "focusTarget" at the renderer's bounds centre, exposed as CameraTarget. On mouse
 * release, unless SelectionBlocker marks the touch invalid or the mouse is busy (StateManager's
 * flag or the "Is The Mouse Busy" PlayerPrefs string), it asks CamActivationHandler to activate
 * it. It then reports the click to PartFunctionality and, for menu items, opens MainSceneMenu's
 * confirmation. Multi-object parts cache their original materials so Highlight can swap in the
 * clicked material and UndoHighlight can restore them.
 */
using UnityEngine;
using Cinemachine;

public class CamFocusObject : MonoBehaviour
{
    private bool isCamActive = false;
    private Transform overrideTarget;

    private Vector3 centerPoint;

    [SerializeField]
    private bool forciblyCalculate = false;

    private Collider myCollider;

    [SerializeField]
    private CinemachineVirtualCamera vcam;
    [SerializeField]
    private string sceneToLoadFromMenu = "";
    [SerializeField]
    private bool isMainMenuSelection = false;
    [SerializeField]
    private GameObject animObject;
    [SerializeField]
    private int transitionerIndex = -1;
    [SerializeField]
    private string objName = "";
    public bool isMultiObject = false;
    [SerializeField]
    private MeshRenderer[] allMeshes;
    private Material[] mats;

    public Transform CameraTarget
    {
        get
        {
            return overrideTarget;
        }
    }

    public Collider TargetCollider
    {
        get
        {
            return myCollider;
        }
    }

    void Start()
    {
        myCollider = GetComponent<Collider>();

        if (vcam != null)
        {
            vcam.enabled = false;
        }
        GameObject focusTarget = new GameObject("focusTarget");
        Renderer rend = GetComponent<Renderer>();
        // A Renderer on this object is required; parenting the target keeps it at the object's
        // centre as the object moves.
        focusTarget.transform.position = rend.bounds.center;
        focusTarget.transform.SetParent(this.transform);
        focusTarget.transform.rotation = transform.rotation;
        overrideTarget = focusTarget.transform;

        if (isMultiObject)
        {
            // mats is filled only for multi-object parts, one per mesh, and UndoHighlight indexes
            // it in step with allMeshes.
            mats = new Material[allMeshes.Length];
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = allMeshes[i].material;
            }
        }
    }

    private void OnMouseUp()
    {
        if (SelectionBlocker.instance != null && SelectionBlocker.instance.IsInvalidTouch)
        {
            return;
        }

        // The virtual camera is enabled before the busy checks, so it turns on even when the rest
        // of the click is ignored.
        if (vcam != null)
        {
            vcam.enabled = true;
        }

        if (StateManager.instance != null && StateManager.instance.isMouseBusy)
        {
            return;
        }
        if (PlayerPrefs.GetString("Is The Mouse Busy") == "Yes")
        {
            return;
        }

        CamActivationHandler.instance.ActivateCam(this);
        if (PartFunctionality.instance != null)
        {
            if (isMultiObject)
            {
                PartFunctionality.instance.PartClicked(gameObject, objName, this);
            }
            else
            {
                PartFunctionality.instance.PartClicked(gameObject, objName, null);
            }
        }

        if (isMainMenuSelection)
        {
            MainSceneMenu.instance.ShowConfirm(true, sceneToLoadFromMenu, transitionerIndex, animObject);
        }
    }

    public void Highlight()
    {
        for (int i = 0; i < allMeshes.Length; i++)
        {
            allMeshes[i].material = PartFunctionality.instance.clickedMaterial;
        }
    }

    public void UndoHighlight()
    {
        for (int i = 0; i < allMeshes.Length; i++)
        {
            allMeshes[i].material = mats[i];
        }
    }
}
