/*
 * Shows or hides the button that resets the camera after a part has been focused.
 */
using UnityEngine;

public class ButtonStateManager : MonoBehaviour
{
    public static ButtonStateManager instance;

    [SerializeField]
    private GameObject btnCamReset;

    private void Awake()
    {
        instance = this;
    }

    public void SetCamResetActive(bool isActive)
    {
        btnCamReset.SetActive(isActive);
    }
}
