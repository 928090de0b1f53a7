/*
 * Controls a Cinemachine FreeLook camera from drag gestures, the mouse wheel and two-finger
 * pinches. Axis speeds stay zero except from a drag start to its end, when they come from
 * PlayerPrefs, so orbiting happens only during a drag begun with the camera enabled and the
 * pointer off UI. Zoom is kept as a 0 to 1 zoomValue that ZoomItBaby maps onto the lens FOV or,
 * for the main group camera, the FOV limits of the three rigs' group composers. "Switch To/From
 * Parts View" messages tween those limits over 2 s, and drags and pinches update StateManager's
 * mouse-busy state.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class LookViaMouseClick : MonoBehaviour
{
    private CinemachineFreeLook look;
    private float xMax;
    private float yMax;

    private Vector2 startPos = Vector2.zero;
    private Vector2 curPos = Vector2.zero;

    private float topRadiusMin = 0f;
    private float topRadiusMax = 0f;
    private float midRadiusMin = 0f;
    private float midRadiusMax = 0f;
    private float botRadiusMin = 0f;
    private float botRadiusMax = 0f;
    [SerializeField]
    private float minFOV = 0f;
    [SerializeField]
    private float maxFOV = 0f;
    [SerializeField]
    private float minFOVPartsMode = 0f;
    [SerializeField]
    private float maxFOVPartsMode = 0f;

    /// <summary>
    /// 0 gives the narrowest FOV and 1 the widest; e.g. with minFOV 30 and maxFOV 60, 0.5 gives 45.
    /// Spreading fingers and scrolling up lower it.
    /// </summary>
    private float zoomValue = 0.5f;
    /// <summary>
    /// Overwritten from minFOV and maxFOV in Start, so the inline 40 and 80 do not reach the
    /// lenses.
    /// </summary>
    private float minGroupFOV = 40f;
    private float maxGroupFOV = 80f;

    private CinemachineGroupComposer[] groupComposers;
    [SerializeField]
    private bool isMainGroupCam = false;
    private bool isCamEnabled = true;
    private CinemachineVirtualCamera[] groupVirtualCams;

    private float wheelInput;

    private bool iAmZooming = false;

    //Touch zoom code:
    private Vector2 touch1;
    private Vector2 touch2;

    private Vector2 prevTouch1 = Vector2.zero;
    private Vector2 prevTouch2 = Vector2.zero;

    private float curTouchDist;
    private float prevTouchDist;

    public bool hideInfo = true;

    public bool partsView = false;

    private float minFOVlerp;
    private float maxFOVlerp;


    /// <summary>
    /// look is assigned in Start, so the invert setters need Start to have run first.
    /// </summary>
    public void invertX(bool value)
    {
        look.m_XAxis.m_InvertInput = value;
    }

    public void invertY(bool value)
    {
        look.m_YAxis.m_InvertInput = value;
    }

    void OnEnable()
    {
        // Removal in OnDisable works because delegates built from the same instance method compare
        // equal, so a disabled camera stops receiving drags.
        Gesture.onDraggingE += new Gesture.DraggingHandler(OnDragging);
        Gesture.onDraggingStartE += new Gesture.DraggingStartHandler(OnDraggingStart);
        Gesture.onDraggingEndE += new Gesture.DraggingEndHandler(OnDraggingEnd);
    }

    void OnDisable()
    {
        Gesture.onDraggingE -= new Gesture.DraggingHandler(OnDragging);
        Gesture.onDraggingStartE -= new Gesture.DraggingStartHandler(OnDraggingStart);
        Gesture.onDraggingEndE -= new Gesture.DraggingEndHandler(OnDraggingEnd);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both drag speeds are reset to 1.5 on every Start, so the reads below and in
        // OnDraggingStart see 1.5 unless something changes them later.
        PlayerPrefs.SetFloat("Horizontal Cam Drag", 1.5f);
        PlayerPrefs.SetFloat("Vertical Cam Drag", 1.5f);

        Messenger.AddListener<bool>("Camera Enabled", cameraEnabled);
        Messenger.AddListener("Switch From Parts View", SwitchFromPartsMode);
        Messenger.AddListener("Switch To Parts View", SwitchToPartsMode);

        look = GetComponent<CinemachineFreeLook>();

        if (SessionData.instance != null)
        {
            isTouchDevice = SessionData.instance.isTouchDevice;
        }
            
        xMax = PlayerPrefs.GetFloat("Horizontal Cam Drag");
        yMax = PlayerPrefs.GetFloat("Vertical Cam Drag");

        // Speeds start at zero so the camera cannot orbit until a qualifying drag begins.
        look.m_XAxis.m_MaxSpeed = 0f;
        look.m_YAxis.m_MaxSpeed = 0f;
        if (PlayerPrefs.GetInt("Invert Horizontal Cam Drag") == 1)
        {
            look.m_XAxis.m_InvertInput = true;
        }
        else
        {
            look.m_XAxis.m_InvertInput = false;
        }

        if (PlayerPrefs.GetInt("Invert Vertical Cam Drag") == 1)
        {
            look.m_YAxis.m_InvertInput = true;
        }
        else
        {
            look.m_YAxis.m_InvertInput = false;
        }

        partsView = false;

        minGroupFOV = minFOV;
        maxGroupFOV = maxFOV;

        // Only the main group camera fills groupComposers; ZoomItBaby and UpdateCameraLerp index
        // it only on that path.
        if (isMainGroupCam)
        {
            groupComposers = new CinemachineGroupComposer[3];
            // A FreeLook has three rigs, indexed 0 to 2 by GetRig.
            for (int i = 0; i < 3; i++)
            {
                CinemachineVirtualCamera tempVCamRig = look.GetRig(i).GetComponent<CinemachineVirtualCamera>();
                groupComposers[i] = tempVCamRig.GetCinemachineComponent<CinemachineGroupComposer>();
            }
        }

        ZoomItBaby();
    }

    // Update is called once per frame
    void Update()
    {
        if (look.enabled == false)
        {
            return;
        }

        wheelInput = Input.GetAxis("Mouse Scrollwheel");

        //Touchscreen pinch stuff:
        if (Input.touchCount == 2 && Input.touches[0].phase == TouchPhase.Moved && Input.touches[1].phase == TouchPhase.Moved)
        {
            // Reached only when exactly two touches both moved this frame.
            touch1 = Input.touches[0].position;
            touch2 = Input.touches[1].position;

            // Spreading (e.g. 120 to 150 px) lowers zoomValue by 0.05 and pinching raises it,
            // clamped to 0 to 1. prevTouchDist is 0 after any non-pinch frame, so the first pinch
            // frame always counts as spreading.
            curTouchDist = Vector2.Distance(touch1, touch2);

            if (curTouchDist != prevTouchDist)
            {
                if (curTouchDist > prevTouchDist)
                {
                    zoomValue -= 0.05f;
                    zoomValue = Mathf.Clamp(zoomValue, 0f, 1f);
                }
                else if (curTouchDist < prevTouchDist)
                {
                    zoomValue += 0.05f;
                    zoomValue = Mathf.Clamp(zoomValue, 0f, 1f);
                }

                prevTouchDist = curTouchDist;
                ZoomItBaby();
            }

            // StateManager hears busy on each pinch frame and not-busy on every other frame.
            if (StateManager.instance != null)
            {
                StateManager.instance.MakeMouseBusy();
            }
        }
        else
        {
            touch1 = Vector2.zero;
            touch2 = Vector2.zero;

            curTouchDist = 0f;
            prevTouchDist = 0f;

            if (StateManager.instance != null)
            {
                StateManager.instance.MakeMouseNotBusy();
            }
        }


        //not touchscreen zoom:
        if (wheelInput > 1f && zoomValue > 0f)
        {
            // The wheel counts only beyond ±1, and each qualifying frame steps zoomValue by 0.05,
            // so going from 0.5 to 0 takes ten steps.
            zoomValue -= 0.05f;
            zoomValue = Mathf.Clamp(zoomValue, 0f, 1f);
            ZoomItBaby();
        }
        else if (wheelInput < -1f && zoomValue < 1f)
        {
            zoomValue += 0.05f;
            zoomValue = Mathf.Clamp(zoomValue, 0f, 1f);
            ZoomItBaby();
        }
    }

    private void cameraEnabled(bool enabled)
    {
        isCamEnabled = enabled;
    }

    private void OnDraggingStart(DragInfo dragInfo)
    {
        bool isOverUI = false;

        if (MouseChecker.instance != null)
        {
            isOverUI = MouseChecker.instance.IsMouseOverUI;
        }

        if (isCamEnabled && !isOverUI)
        {
            // With the 1.5 set in Start, X speed is (1.5 + 0.05) × 600 = 930 and Y speed is (1.5 +
            // 0.125) × 4 = 6.5.
            look.m_XAxis.m_MaxSpeed = (PlayerPrefs.GetFloat("Horizontal Cam Drag") + 0.05f) * 600;
            look.m_YAxis.m_MaxSpeed = (PlayerPrefs.GetFloat("Vertical Cam Drag") + 0.125f) * 4;
            if (PlayerPrefs.GetInt("Invert Horizontal Cam Drag") == 1)
            {
                look.m_XAxis.m_InvertInput = true;
            }
            else
            {
                look.m_XAxis.m_InvertInput = false;
            }

            if (PlayerPrefs.GetInt("Invert Vertical Cam Drag") == 1)
            {
                look.m_YAxis.m_InvertInput = true;
            }
            else
            {
                look.m_YAxis.m_InvertInput = false;
            }

            startPos.x = dragInfo.delta.x * 0.1f;
            startPos.y = dragInfo.delta.y * 0.1f;
            curPos.x = startPos.x;
            curPos.y = startPos.y;

            if (StateManager.instance != null)
            {
                // CamFocusObject.OnMouseUp returns early while this is true; OnDraggingEnd clears
                // it.
                StateManager.instance.isMouseBusy = true;
            }
        }
    }

    private void OnDragging(DragInfo dragInfo)
    {
        // Stops orbiting mid-drag if "Camera Enabled" false arrives or the busy string is set;
        // speeds then stay zero until the next drag start.
        if (!isCamEnabled || PlayerPrefs.GetString("Is The Mouse Busy") == "Yes")
        {
            look.m_XAxis.m_MaxSpeed = 0f;
            look.m_YAxis.m_MaxSpeed = 0f;
        }
    }

    private void OnDraggingEnd(DragInfo dragInfo)
    {
        look.m_XAxis.m_MaxSpeed = 0f;
        look.m_YAxis.m_MaxSpeed = 0f;

        curPos.x = dragInfo.delta.x * 0.1f;
        curPos.y = dragInfo.delta.y * 0.1f;

        if (StateManager.instance != null)
        {
            StateManager.instance.isMouseBusy = false;
        }
    }

    private void ZoomItBaby()
    {
        if (!hideInfo)
        {
            Debug.Log("Zoom it baby: " + isMainGroupCam.ToString() + " " + zoomValue.ToString());
        }
        

        if (isMainGroupCam)
        {
            for (int i = 0; i < groupComposers.Length; i++)
            {
                // In normal view both limits get the same value, pinning the FOV; e.g. 40 to 80 at
                // zoomValue 0.25 gives 50. In parts view only the maximum follows zoomValue.
                if (!partsView)
                {
                    groupComposers[i].m_MaximumFOV = Mathf.Lerp(minGroupFOV, maxGroupFOV, zoomValue);
                    groupComposers[i].m_MinimumFOV = Mathf.Lerp(minGroupFOV, maxGroupFOV, zoomValue);
                }
                else
                {
                    groupComposers[i].m_MaximumFOV = Mathf.Lerp(minFOVPartsMode, maxFOVPartsMode, zoomValue);
                    groupComposers[i].m_MinimumFOV = minFOVPartsMode;
                }
            }
        }
        else
        {
            look.m_Lens.FieldOfView = Mathf.Lerp(minFOV, maxFOV, zoomValue);
        }
    }

    private void SwitchFromPartsMode()
    {
        partsView = false;

        if (isMainGroupCam)
        {
            // Tweens from the main camera's current FOV to the normal-view FOV for the current
            // zoomValue; UpdateCameraLerp receives the 0 to 1 progress.
            minFOVlerp = Camera.main.fieldOfView;
            maxFOVlerp = Mathf.Lerp(minGroupFOV, maxGroupFOV, zoomValue);

            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 2f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateCameraLerp"));
        }
    }

    private void SwitchToPartsMode()
    {
        partsView = true;

        if (isMainGroupCam)
        {
            // Parts view starts fully zoomed out: zoomValue 1 makes later ZoomItBaby calls produce
            // maxFOVPartsMode, the tween's end point.
            zoomValue = 1f;
            minFOVlerp = Camera.main.fieldOfView;
            maxFOVlerp = maxFOVPartsMode;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 2f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateCameraLerp"));
        }
    }

    private void SetZoomValue(float percent)
    {
        if (!hideInfo)
        {
            Debug.Log("zoom value set to : " + percent.ToString());
        }
        // Out-of-range input is clamped, e.g. 1.3 becomes 1, and applied at once.
        zoomValue = Mathf.Clamp(percent, 0f, 1f);
        ZoomItBaby();
    }

    private void UpdateCameraLerp(float percent)
    {
        for (int i = 0; i < groupComposers.Length; i++)
        {
            groupComposers[i].m_MaximumFOV = Mathf.Lerp(minFOVlerp, maxFOVlerp, percent);
            // The minimum is minFOVPartsMode in both directions; after returning to normal view,
            // the next ZoomItBaby call sets both limits equal again.
            groupComposers[i].m_MinimumFOV = minFOVPartsMode;
        }
    }


    /// <summary>
    /// Copied from SessionData in Start when that instance exists.
    /// </summary>
    private bool isTouchDevice = false;
}
