/*
 * Focuses a Cinemachine FreeLook camera on a chosen target. The current object camera is cloned,
 * the clone is pointed at the target, and it gets priority 25 so it beats the original at 20. Each
 * new focus destroys the old original and promotes the last clone to template, so at most two
 * object cameras exist. While a target is focused, its collider is off and the reset controls are
 * shown; DeactivateActiveCam reverses both and disables the cameras. Focusing is refused outside
 * the Parts state when a StateManager exists.
 */
using UnityEngine;
using Cinemachine;

public class CamActivationHandler : MonoBehaviour
{
    public static CamActivationHandler instance;

    /// <summary>
    /// Template camera; after the first focus, it is replaced by the previous clone.
    /// </summary>
    [SerializeField] CinemachineFreeLook objectCam;

    CinemachineFreeLook objectCam2;
    GameObject newObj;

    /// <summary>
    /// Collider switched off while its object is focused, and switched back on by
    /// DeactivateActiveCam.
    /// </summary>
    Collider focusedCollider;

    private void Awake()
    {
        instance = this;
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public void ActivateCam(CamFocusObject focusObj)
    {
        // The collider is recorded after this call, because the inner ActivateCam re-enables the
        // previously focused collider through DeactivateActiveCam. Where it refuses, the colliders stay.
        if (StateManager.instance != null && StateManager.instance.currentState != DisplayState.Parts) return;
        ActivateCam(focusObj.CameraTarget);
        focusedCollider = focusObj.TargetCollider;
        if (focusedCollider != null) focusedCollider.enabled = false;
    }

    public void ActivateCam(TwoPostZoomZone focusObj)
    {
        if (StateManager.instance != null && StateManager.instance.currentState != DisplayState.Parts) return;
        ActivateCam(focusObj.transform);
        focusedCollider = focusObj.GetComponent<Collider>();
        if (focusedCollider != null) focusedCollider.enabled = false;
    }

    public void ActivateCam(Transform newTarget)
    {
        // Returning here changes nothing, so any earlier focus stays as it was.
        if (StateManager.instance != null && StateManager.instance.currentState != DisplayState.Parts) return;

        //if cam is already active, turn it off first

        DeactivateActiveCam();

        //Destroy old obj if it exists
        if (objectCam2 != null)
        {
            // On the second focus, the first clone becomes "Object Cam" at priority 20 and the
            // first original is destroyed.
            Destroy(objectCam.gameObject);
            objectCam = objectCam2;
            objectCam.name = "Object Cam";
            objectCam.Priority = 20;
        }

        newObj = Instantiate(objectCam.gameObject, objectCam.transform.position, objectCam.transform.rotation);
        newObj.name = "Object Cam 2";

        objectCam2 = newObj.GetComponent<CinemachineFreeLook>();
        // The template was disabled by DeactivateActiveCam, and the clone copies that state, so it
        // has to be re-enabled.
        objectCam2.enabled = true;
        objectCam2.Follow = newTarget.transform;
        objectCam2.LookAt = newTarget.transform;
        objectCam2.Priority = 25;

        if (ButtonStateManager.instance != null) ButtonStateManager.instance.SetCamResetActive(true);
        if (TwoPostUIManager.instance != null) TwoPostUIManager.instance.SetResetVisibility(true);
    }

    public void CancelPart()
    {
        // Cameras are released before the part highlight is undone.
        DeactivateActiveCam();
        if (PartFunctionality.instance != null)
        {
            PartFunctionality.instance.DeselectCurrentPart();
        }
    }

    void TransitionToNewCam(Transform newTarget)
    {
    }

    void DeactivateActiveCam()
    {
        if (ButtonStateManager.instance != null) ButtonStateManager.instance.SetCamResetActive(false);
        if (TwoPostUIManager.instance != null) TwoPostUIManager.instance.SetResetVisibility(false);
        // Gives the previously focused object back its collider.
        if (focusedCollider != null) focusedCollider.enabled = true;

        objectCam.enabled = false;
        if (objectCam2 != null) objectCam2.enabled = false;

    }
}
