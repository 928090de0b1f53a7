/*
 * Facts about the device that hold for the whole session: whether it is touch-driven, and whether
 * its screen is as wide as an iPhone X's (wider than 2:1), where the side controls move in from the
 * rounded corners.
 */
using UnityEngine;

public class SessionData : MonoBehaviour
{
    public static SessionData instance;

    public bool isIphoneX;
    public bool isTouchDevice;

    private void Awake()
    {
        instance = this;
        isTouchDevice = Application.isMobilePlatform;
        isIphoneX = (float)Screen.width / Screen.height > 2f;
    }
}
