/*
 * Shows the device camera full screen and reads QR codes from its frames. A new, well-formed
 * absolute URL opens a web view, and closing that view fades out of the scene. Awake finds the
 * child objects, checks camera permission, picks a camera, starts a WebCamTexture and fits the
 * view to the screen. Update hands a frame to QR whenever QR is idle and acts on the result of the
 * read before it. The static returnScene is shared with the scenes that open this one, and only
 * the back button consumes it. lastQRResult and a 2-second cooldown keep one code from opening
 * twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TALLELOR
{
    namespace Scenes
    {
        namespace Scan
        {
            using SceneManager = UnityEngine.SceneManagement.SceneManager;

            public class Scene : MonoBehaviour
            {
                // Determine (returnScene) which scene to go back to.
                // Landing -> QR -> Back -> Landing.
                // Part -> QR -> Back -> Part
                public static string returnScene = "TALLELOR.Scenes.Landing";

                /// <summary>
                /// Scene that OnTransitionOpen loads. It stays Landing unless the back button has
                /// copied returnScene into it, and that includes the fade-out after a web view
                /// closes.
                /// </summary>
                private string targetScene = "TALLELOR.Scenes.Landing";

                /// <summary>
                /// The last result acted on or skipped. A result equal to it is ignored, so a code
                /// held in view opens once until QR yields a different result.
                /// </summary>
                string lastQRResult = string.Empty;

                /// <summary>
                /// The new modifier hides the inherited member of the same name.
                /// </summary>
                new Camera camera;
                Transform content;
                RectTransform canv;
                Zalrarix.UI.Button btnBack;
                Transform cameraView;
                Renderer cameraViewRenderer;

                TALLELOR.Transitions.Fade.Transition transition;

                WebCamTexture tex;
                /// <summary>
                /// In this class it is set only by OnDestroy, which stops reading frames and acting
                /// on results.
                /// </summary>
                bool bLockScanning = false;
                bool bValidatingQRCode = false;

                /// <summary>
                /// After a new result, results are read but discarded until cooldownTime passes 2
                /// seconds. lastQRResult is not updated during that time either.
                /// </summary>
                bool bOnCooldown = false;
                float cooldownTime = 0f;

                /// <summary>
                /// Buffer for one frame's pixels, reused for every read. UpdateCameraRect
                /// reallocates it whenever the texture's width times height changes, because a
                /// webcam texture can report another size once frames arrive.
                /// </summary>
                Color32[] cachedColorsMemory = null;

                AspectRatioFitter fitter;

                void Awake()
                {
                    // The children are found by fixed names, so renaming one in the scene breaks
                    // Awake.
                    camera = transform.Find("Camera").GetComponent<Camera>();
                    content = transform.Find("Content");
                    cameraView = content.Find("CameraView");
                    cameraViewRenderer = cameraView.GetComponent<Renderer>();
                    canv = content.Find("Canv") as RectTransform;
                    btnBack = GameInstance.SetupButton(canv.Find("BtnBack"), "OnClickBtnBack", gameObject);

                    transition = TALLELOR.Transitions.Fade.Transition.Instance();
                    // Instance() gives a shared transition, so each scene points callbackTarget at
                    // itself in Awake.
                    transition.callbackTarget = gameObject;

                    NativeCamera.Permission permission = NativeCamera.CheckPermission();

                    // Check if the camera has permissions.
                    if (permission == NativeCamera.Permission.ShouldAsk)
                    {
                        // The code does not wait for an answer; the camera is started below
                        // straight away.
                        NativeCamera.RequestPermission();
                        Debug.Log("Asking permission.");
                    }
                    else if (permission == NativeCamera.Permission.Denied)
                    {
                        // Load the previous scene.
                        if (!NativeCamera.CanOpenSettings())
                        {
                            // A denied camera always goes back to Landing, not to returnScene.
                            // Settings are opened first where the platform allows it. Unity loads
                            // the scene on the next frame, so the rest of Awake still runs.
                            SceneManager.LoadScene("TALLELOR.Scenes.Landing");
                        }
                        else
                        {
                            NativeCamera.OpenSettings();
                            SceneManager.LoadScene("TALLELOR.Scenes.Landing");
                        }
                    }

                    WebCamDevice[] devices = WebCamTexture.devices;

                    int deviceIndex = -1;
                    // Takes the first device, then switches to the first back-facing one after it
                    // only if the first is front-facing. For example, front, front, back gives
                    // index 2 and stops. If device 0 is back-facing, it stays 0. With no devices
                    // the index stays -1 and an empty name is passed.
                    for (int i = 0; i < devices.Length; ++i)
                    {
                        if (deviceIndex == -1)
                            deviceIndex = i;
                        else
                        {
                            if (!devices[i].isFrontFacing && devices[deviceIndex].isFrontFacing)
                            {
                                deviceIndex = i;

                                break;
                            }
                        }
                    }

                    // Asks for half the screen size in layout units. For example, 3840 x 2160
                    // units requests 1920 x 1080; the device may deliver another size.
                    tex = new WebCamTexture(deviceIndex == -1 ? string.Empty : devices[deviceIndex].name, Mathf.RoundToInt(ScreenUtilities.screenSizeInUnits.x * 0.5f), Mathf.RoundToInt(ScreenUtilities.screenSizeInUnits.y * 0.5f));

                    cameraViewRenderer.material.mainTexture = tex;
                    tex.Play();

                    cachedColorsMemory = new Color32[tex.width * tex.height];

                    // OnDestroy unsubscribes. The direct call fits the current size, because
                    // OnResize fires only on a later change.
                    ScreenUtilities.OnResize += OnResize;
                    OnResize();
                    transition.Init(true);
                }

                private void OnResize()
                {
                    // The half height of the orthographic camera is half the screen height in
                    // units, so one world unit equals one layout unit.
                    camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;

                    // The back button sits 114 units right of the left safe-area offset and 134
                    // units below its anchor.
                    float screenLeft = Zalrarix.Screen.safeAreaOffsetLeft;

                    canv.sizeDelta = ScreenUtilities.screenSizeInUnits;

                    (btnBack.transform as RectTransform).anchoredPosition = new Vector2(screenLeft + 114f, -134);
                }

                /// <summary>
                /// returnScene is consumed once, so a later press, or a web view closing, reuses
                /// the targetScene set here. For example, opening from Part with returnScene set to
                /// Part sends back to Part and clears returnScene. If returnScene is already empty,
                /// targetScene keeps its value.
                /// </summary>
                private void OnClickBtnBack()
                {
                    // Landing -> QR -> Back -> Landing.
                    // Part -> QR -> Back -> Part
                    if (returnScene != string.Empty)
                    {
                        targetScene = returnScene;
                        returnScene = string.Empty;
                    }

                    // Fades out; the scene itself is loaded in OnTransitionOpen.
                    transition.Open(false);
                }

                private void OnTransitionOpen()
                {
                    SceneManager.LoadSceneAsync(targetScene);
                } 

                void OnDestroy()
                {
                    ScreenUtilities.OnResize -= OnResize;

                    QR.Cleanup();

                    cachedColorsMemory = null;

                    bLockScanning = true;
                    tex.Stop();
                }

                void Update()
                {
                    string result = null;

                    // Nothing is read or fitted until the camera delivers frames.
                    if (!tex.isPlaying)
                        return;

                    // Refitted every frame, since the texture's size, rotation and mirroring can
                    // change while it plays.
                    UpdateCameraRect();

                    // Scan tex for QRcode url.
                    if (!bLockScanning)
                    {
                        // Reading is asynchronous. While QR is idle, the result of the previous
                        // read is collected, and a new read starts on the current frame. A busy QR
                        // leaves result null for this frame.
                        if (!QR.GetIsWorking())
                        {
                            result = QR.GetResult();

                            tex.GetPixels32(cachedColorsMemory);
                            QR.StartReadQR(cachedColorsMemory, tex.width, tex.height);
                        }

                        if (!bLockScanning && !bOnCooldown)
                        {
                            if (result != null)
                            {
                                // An empty result is not acted on, but it is still stored below. A
                                // code shown again after it therefore counts as new.
                                if (result != string.Empty)
                                {
                                    if (lastQRResult != result)
                                    {
                                        // Only absolute, well-formed URIs open a web view. Any
                                        // other new text still starts the cooldown.
                                        if (System.Uri.IsWellFormedUriString(result, System.UriKind.Absolute))
                                        {
                                            UniWebViewSafeBrowsing safeBrowsingWebView = GameInstance.OpenWebview(result);

                                            if (safeBrowsingWebView != null)
                                            {
                                                safeBrowsingWebView.OnSafeBrowsingFinished += OnSafeBrowsingDismissed;
                                            }
                                            else
                                            {
                                                // Without a web view, the code behaves as if one had
                                                // closed at once and fades out of the scene.
                                                OnSafeBrowsingDismissed(null);
                                            }
                                        }

                                        bOnCooldown = true;
                                    }
                                }

                                // Stored even when it equals the previous result, and also when it
                                // is empty.
                                lastQRResult = result;
                            }
                        }
                    }

                    if (bOnCooldown)
                    {
                        // Counted outside the scanning block with Unity's scaled frame time, so
                        // the cooldown ends after just over 2 seconds even once scanning is
                        // locked.
                        cooldownTime += Time.deltaTime;

                        if (cooldownTime > 2f)
                        {
                            cooldownTime = 0f;
                            bOnCooldown = false;
                        }
                    }
                }

                /// <summary>
                /// Scales the view so it covers the screen while keeping the texture's aspect
                /// ratio, cropping the overflow. For example, 1280 x 720 on 3840 x 2160 units gives
                /// 3840 x 2160. On 4680 x 2160 the width 3840 is too small, so it becomes 4680 x
                /// 2632.5.
                /// </summary>
                private void UpdateCameraRect()
                {
                    // The material's texture is the webcam texture set in Awake.
                    Texture texture = cameraViewRenderer.material.mainTexture;

                    if (cachedColorsMemory.Length != tex.width * tex.height)
                    {                        
                        cachedColorsMemory = new Color32[tex.width * tex.height];
                    }

                    if (texture.width > texture.height)
                    {
                        float scale = (float)texture.width / (float)texture.height * ScreenUtilities.screenSizeInUnits.y;

                        cameraView.localScale = new Vector3(
                            scale, ScreenUtilities.screenSizeInUnits.y);

                        if(scale < ScreenUtilities.screenSizeInUnits.x)
                        {
                            float scale2 = cameraView.localScale.y / cameraView.localScale.x * ScreenUtilities.screenSizeInUnits.x;
                            cameraView.localScale = new Vector3(ScreenUtilities.screenSizeInUnits.x, scale2);
                        }                        
                    }
                    else
                    {
                        // Portrait texture: the same cover fit with the roles of width and height
                        // swapped.
                        float scale = (float)texture.height / (float)texture.width * ScreenUtilities.screenSizeInUnits.x;

                        cameraView.localScale = new Vector3(ScreenUtilities.screenSizeInUnits.x, scale);

                        if(scale < ScreenUtilities.screenSizeInUnits.y)
                        {
                            float scale2 = cameraView.localScale.x / cameraView.localScale.y * ScreenUtilities.screenSizeInUnits.y;
                            cameraView.localScale = new Vector3(scale2, ScreenUtilities.screenSizeInUnits.y);
                        }                         
                    }

                    // A vertically mirrored stream is flipped back by a negative Y scale.
                    float scaleY = tex.videoVerticallyMirrored ? -1f : 1f;                    
                    cameraView.localScale = new Vector3(cameraView.localScale.x, cameraView.localScale.y * scaleY, cameraView.localScale.z);

                    // The fit above uses the unrotated texture size, and the rotation is applied
                    // afterwards.
                    cameraView.localEulerAngles = new Vector3(0, 0, tex.videoRotationAngle);
                }

                /// <summary>
                /// The browser argument is ignored, and it is null when no web view opened.
                /// </summary>
                void OnSafeBrowsingDismissed(UniWebViewSafeBrowsing browser)
                {
                    transition.Open(false);
                }
            }
        }
    }
}
