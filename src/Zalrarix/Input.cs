/*
 * Turns mouse button 0 and touches into a reused list of Pointer records, finds the collider under
 * each one through the scene's cameras, and sends enter, exit, down, up and up-as-button messages
 * to those colliders. Instance() creates the object lazily and keeps it across scene loads. Most
 * static getters fall back to UnityEngine.Input when no instance exists; otherwise they read what
 * the latest ZalrarixPreScriptExecutionUpdate call left. Each update refreshes the depth-sorted
 * camera array, then ages and compacts pointers, then feeds in this frame's mouse and touches, and
 * finally resolves targets and events. The static flags are shared by every caller and are read
 * during raycasts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalrarix
{
    public class Input : MonoBehaviour
    {
        #region Instance
        static Input instance = null;

        /// <summary>
        /// Creates a GameObject with this component on the first call, so any static method that
        /// calls Instance(), including the release helpers, brings the object into being. The
        /// `instance` checks in the getters, and HasInstance, avoid that.
        /// </summary>
        public static Input Instance()
        {
            if (instance == null)
            {
                instance = new GameObject("Zalrarix.Input").AddComponent<Input>();
                // Keeps the pointer list and camera array alive across scene loads; the
                // scene-change handler then only marks the cameras for a rebuild.
                DontDestroyOnLoad(instance);
            }

            return instance;
        }
        #endregion

        #region Params
        //Should we raycast UI elements, expensive call
        [HideInInspector] public static bool bRaycastUnityUI = false;
        //Should we raycast render target cameras, expensive call
        [HideInInspector] public static bool bRaycastRenderTargetCameras = false;
        //Should we update camera list before raycasting
        [HideInInspector] public static bool bUpdateCameras = false;
        //Force performance mode, this will disable 3d support
        [HideInInspector] public static bool bPerformanceMode = false;
        //Should we garbage collect when cameras update
        [HideInInspector] public static bool bGarbageCollectOnUpdateCameras = false;
        //Helper
        static bool bEnablePointers = true;

        /// <summary>
        /// Pointer slots, reused across frames. All active pointers sit at the front, and every
        /// slot after the first inactive one is inactive too, which is why each loop here stops at
        /// the first inactive entry. The update keeps this order by compacting after releases, and
        /// UpdatePointer keeps it by filling the first inactive slot.
        /// </summary>
        List<Pointer> pointers = new List<Pointer>();
        /// <summary>
        /// Cameras to raycast through, ordered from highest depth to lowest by UpdateCameras. It is
        /// empty until the first rebuild, so RaycastAllCameras finds nothing before then.
        /// </summary>
        Camera[] cameras = new Camera[0];
        #endregion

        // GETTERS API
        #region Getters
        public static Vector2 mousePosition
        {
            get
            {
                // Only an existing instance is consulted. The first active pointer flagged as
                // mouse wins; with none, the engine's own mouse position is returned.
                if (instance)
                {
                    for (int i = 0; i < Instance().pointers.Count; i++)
                    {
                        Pointer pointer = Instance().pointers[i];
                        if (!pointer.bActive)
                        {
                            break;
                        }
                        if (pointer.bActAsMouse)
                        {
                            return pointer.position;
                        }
                    }
                }

                return UnityEngine.Input.mousePosition;
            }
        }

        /// <summary>
        /// Recounted on each update as every active pointer, including one in its Up frame, not
        /// only pointers in the Down state.
        /// </summary>
        int _pointerCount = 0;
        // Number of valid pointers (down state)
        public static int pointerCount
        {
            get
            {
                if (!instance)
                {
                    return 0;
                }
                return Instance()._pointerCount;
            }
        }

        public static bool GetMouseButton(int index)
        {
            // Only button 0 is emulated. With an instance, it is true while any active pointer
            // acts as mouse, which includes the one update a released mouse pointer spends in the
            // Up state. Other indexes go straight to the engine.
            if (instance && index <= 0)
            {
                for (int i = 0; i < Instance().pointers.Count; i++)
                {
                    Pointer pointer = Instance().pointers[i];
                    if (!pointer.bActive)
                    {
                        break;
                    }
                    if (pointer.bActAsMouse)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return UnityEngine.Input.GetMouseButton(index);
            }
        }

        public static bool GetMouseButtonDown(int index)
        {
            // True only on the first update of a mouse pointer, while its state is still Down; the
            // next update turns it to Up and then back to Active while the button is held.
            if (instance && index <= 0)
            {
                for (int i = 0; i < Instance().pointers.Count; i++)
                {
                    Pointer pointer = Instance().pointers[i];
                    if (!pointer.bActive)
                    {
                        break;
                    }
                    if (pointer.bActAsMouse)
                    {
                        return (pointer.state == Pointer.State.Down); // down state
                    }
                }

                return false;
            }
            else
            {
                return UnityEngine.Input.GetMouseButtonDown(index);
            }
        }

        /// <summary>
        /// Finger id -1 is the mouse pointer. The update copies data between slots when compacting,
        /// so a returned Pointer object may describe a different finger after a later update; look
        /// it up again each frame rather than keeping it.
        /// </summary>
        public static Pointer GetPointerByFingerId(int fingerId)
        {
            if (!instance)
            {
                return null;
            }

            for (int i = 0; i < Instance().pointers.Count; i++)
            {
                Pointer pointer = Instance().pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }
                if (pointer.fingerId == fingerId)
                {
                    return pointer;
                }
            }

            return null;
        }

        // Gets down pointer based on target collider
        public static Pointer GetPointerByTarget(Collider target)
        {
            if (!instance)
            {
                return null;
            }

            for (int i = 0; i < Instance().pointers.Count; i++)
            {
                Pointer pointer = Instance().pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }
                // A pointer with no target never matches, so passing null returns null rather than
                // the first untargeted pointer.
                if (pointer.target != null && pointer.target == target)
                {
                    return pointer;
                }
            }

            return null;
        }

        // Gets down pointer based on target transform
        public static Pointer GetPointerByTargetTransform(Transform targetTransform)
        {
            if (!instance)
            {
                return null;
            }

            for (int i = 0; i < Instance().pointers.Count; i++)
            {
                Pointer pointer = Instance().pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }
                if (pointer.target != null && pointer.target.transform == targetTransform)
                {
                    return pointer;
                }
            }

            return null;
        }

        public static Pointer GetPointerByIndex(int index)
        {
            if (!instance)
            {
                return null;
            }

            // An index at or past the slot count, or one naming an inactive slot, gives null.
            // Index 0 is the first active pointer, because active slots are packed at the front.
            if (Instance().pointers.Count <= index)
            {
                return null;
            }

            Pointer pointer = Instance().pointers[index];
            if (!pointer.bActive)
            {
                return null;
            }

            return pointer;
        }

        public static bool RaycastAllCameras(Vector3 screenPoint, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();

            if (!instance)
                return false;

            // Fire ray through all cameras
            for (int i = 0; i < Instance().cameras.Length; i++)
            {
                Camera c = Instance().cameras[i];
                if (c == null)
                    continue;

                if (!c.enabled)
                    continue;

                // Avoid RenderTextures
                if (c.targetTexture != null && !bRaycastRenderTargetCameras)
                    continue;

                // Cameras are tried from highest depth down and the first validated hit wins, so a
                // camera drawn on top takes precedence over those below it.
                if (RaycastScreenPoint(c, screenPoint, out hitInfo))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Raycasts from a screen point through one camera, limited to its culling mask and its far
        /// clip plane. The hit is kept only if ValidateRaycast finds it inside the camera's
        /// viewport and clip range. A camera that renders to a texture is turned into a screen
        /// camera for the duration of the call, so the screen point maps onto its viewport.
        /// </summary>
        public static bool RaycastScreenPoint(Camera c, Vector3 screenPoint, out RaycastHit hitInfo)
        {
            bool bHit = false;

            float fFarClipPlane = c.farClipPlane;
            if (c.targetTexture == null)
            {
                Ray ray = c.ScreenPointToRay(screenPoint);

                if (!c.orthographic)
                {
                    // The far plane lies farClipPlane along forward, so an off-axis ray needs a
                    // longer distance to reach it. At 60 degrees off forward with farClipPlane
                    // 100, the ray meets the plane at 100 / cos 60° = 200, and that becomes the
                    // raycast length.
                    Plane p = new Plane(-c.transform.forward, c.transform.position + c.transform.forward * fFarClipPlane);
                    float fDistance = 0.0f;
                    if (p.Raycast(ray, out fDistance))
                    {
                        fFarClipPlane = fDistance;
                    }
                }

                // Restricts hits to layers this camera actually draws.
                LayerMask layer = c.cullingMask;
                bHit = Raycast(ray, out hitInfo, fFarClipPlane, layer);

                if (bHit)
                {
                    bHit = ValidateRaycast(c, hitInfo);
                }
            }
            else
            {
                RenderTexture rt = c.targetTexture;
                Rect r = c.rect;
                float fAspectSave = c.aspect;

                // Clearing targetTexture makes ScreenPointToRay map against the screen. The rect
                // width is then set so the viewport keeps the camera's saved aspect in screen
                // pixels: with rect height 0.5, a 1920 x 1080 screen and aspect 1, width = 0.5 ×
                // 1080 × 1 / 1920 = 0.28125, which is 540 pixels wide by 540 high.
                c.targetTexture = null;
                Rect pipR = r;
                pipR.width = ((r.height * Screen.height) * fAspectSave) / Screen.width;
                c.rect = pipR;

                Ray ray = c.ScreenPointToRay(screenPoint);

                if (!c.orthographic)
                {
                    Plane p = new Plane(-c.transform.forward, c.transform.position + c.transform.forward * fFarClipPlane);
                    float fDistance = 0.0f;
                    if (p.Raycast(ray, out fDistance))
                    {
                        fFarClipPlane = fDistance;
                    }
                }

                LayerMask layer = c.cullingMask;
                bHit = Raycast(ray, out hitInfo, fFarClipPlane, layer);

                if (bHit)
                {
                    bHit = ValidateRaycast(c, hitInfo);
                }

                // rt is the texture read at the top of this branch, and nothing in between
                // returns, so the texture and the original rect are put back after every raycast
                // here.
                if (rt != null)
                {
                    c.targetTexture = rt;
                    c.rect = r;
                }
            }

            return bHit;
        }

        /// <summary>
        /// Returns the nearest physics hit. When UI raycasting is on and that hit is on a
        /// RectTransform, it may instead return another RectTransform hit on the same ray, chosen
        /// by hierarchy depth. The defaults cover any distance on the default raycast layers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = UnityEngine.Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            if (!Physics.Raycast(ray, out hitInfo, maxDistance, layerMask))
                return false;

            // Perform a raycast through all hits to resolve any UI/world depth ordering problems
            if (bRaycastUnityUI && hitInfo.transform.GetComponent<RectTransform>())
            {
                RaycastHit[] allHits = Physics.RaycastAll(ray, maxDistance, layerMask);

                int iIndex = -1;
                Vector3 vPoint = Vector3.zero;
                int iDepth = 0;

                for (int i = 0; i < allHits.Length; i++)
                {
                    RaycastHit rcHit = allHits[i];

                    if (!rcHit.transform.GetComponent<RectTransform>())
                        continue;

                    // Hit points are compared in Camera.main's local space, where z grows away
                    // from that camera, whichever camera produced the ray.
                    Vector3 vTest = Camera.main.transform.InverseTransformPoint(rcHit.point);
                    if (iIndex < 0)
                    {
                        iIndex = i;
                        vPoint = vTest;
                        iDepth = GetRectTransformDepth(rcHit.transform);
                    }
                    else
                    {
                        // A later hit is skipped when it lies more than 0.0001 units farther than
                        // the current pick. Otherwise it replaces the pick only if its summed
                        // sibling index is higher, so among near-equal hits the deeper-indexed
                        // element wins.
                        if (vTest.z > vPoint.z + 0.0001f)
                            continue;

                        int iDepthTest = GetRectTransformDepth(rcHit.transform);
                        if (iDepthTest > iDepth)
                        {
                            iIndex = i;
                            vPoint = vTest;
                            iDepth = iDepthTest;
                        }
                    }
                }

                // If no hit in the full list carries a RectTransform, the first Physics.Raycast
                // result stays.
                if (iIndex > -1)
                {
                    hitInfo = allHits[iIndex];
                }
            }

            return true;
        }

        /// <summary>
        /// Sends up, plus exit when the pointer is over its target, to every active pointer's
        /// target, then clears the target and the down collider. The pointers stay active and keep
        /// their state. Instance() is called here, so this creates the object if none exists.
        /// </summary>
        public static void ReleaseAllPointerTargets()
        {
            for (int i = 0; i < Instance().pointers.Count; i++)
            {
                Pointer pointer = Instance().pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }

                pointer.OnPointerUp();

                if (pointer.bOver)
                {
                    pointer.OnPointerExit();
                }

                pointer.target = null;
                pointer.downRaycastHitCollider = null;
            }
        }

        // Releases a collider object if has a pointer intersection
        public static void ReleasePointerTargetByTargetTransform(Transform targetTransform)
        {
            // A null transform returns before Instance() is called. Otherwise only pointers whose
            // target's transform matches are released, with the same up and exit messages as
            // ReleaseAllPointerTargets.
            if (targetTransform == null)
            {
                return;
            }

            for (int i = 0; i < Instance().pointers.Count; i++)
            {
                Pointer pointer = Instance().pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }
                if (pointer.target != null && pointer.target.transform == targetTransform)
                {
                    pointer.OnPointerUp();

                    if (pointer.bOver)
                    {
                        pointer.OnPointerExit();
                    }

                    pointer.target = null;
                    pointer.downRaycastHitCollider = null;
                }
            }
        }

        // Enables or disables 3d pointer input
        public static void EnablePointers(bool bValue)
        {
            // The flag is static, so it holds even without an instance. While it is false,
            // GetPointerTarget returns null, so no new targets are picked up until it is set back
            // to true.
            bEnablePointers = bValue;
            // If pointers are disabled, release any objects whose on target event has been sent
            if (!bEnablePointers)
            {
                ReleaseAllPointerTargets();
            }
        }

        public static bool ArePointersEnabled()
        {
            return bEnablePointers;
        }

        public static bool HasInstance()
        {
            return (instance != null);
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Runs when Instance() adds the component. Turning off touch-to-mouse simulation keeps a
        /// touch from also showing up as mouse button 0, which would otherwise give the same finger
        /// a second pointer.
        /// </summary>
        void Awake()
        {
            // disable unitys touch to mouse simulation
            UnityEngine.Input.simulateMouseWithTouches = false;

            // handle any scene change
            SceneManager.activeSceneChanged += OnActiveSceneChanged;
        }

        /// <summary>
        /// The scene event is static, so without unsubscribing it would keep a delegate to this
        /// destroyed component.
        /// </summary>
        public void OnDestroy()
        {
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;
        }

        /// <summary>
        /// Only marks the camera array stale; the rebuild happens in the next update.
        /// </summary>
        public void OnActiveSceneChanged(Scene previous, Scene next)
        {
            bUpdateCameras = true;
        }

        /// <summary>
        /// Each call advances every pointer by one state step, so it is meant to run once per
        /// frame, before other scripts read the getters. It is not one of the engine's messages and
        /// has to be called from outside.
        /// </summary>
        public void ZalrarixPreScriptExecutionUpdate()
        {
            #region Cameras
            // Update cameras list if scene changes
            if (bPerformanceMode)
            {
                // disable updating cameras
                bUpdateCameras = false;
            }
            else
            {
                // Force update cameras based on aribitrary flag or if allCamerasCount mismatches local count
                if (!bUpdateCameras)
                {
                    // A count mismatch catches cameras added or removed since the last rebuild.
                    if (Camera.allCamerasCount != cameras.Length)
                    {
                        bUpdateCameras = true;
                    }
                    else
                    {
                        // Or null camera found
                        // We are looking for any null camera, these pop up when switching camera prefabs in builders
                        for (int i = 0; i < cameras.Length; i++)
                        {
                            if (cameras[i] == null)
                            {
                                bUpdateCameras = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Update cameras if necessary
            if (bUpdateCameras)
            {
                bUpdateCameras = false;
                UpdateCameras();
            }
            #endregion

            #region Pointers
            // Get the value of mouse 0 only once.
            // If we hit a mouse0 in this loop, it triggers an endless loop (feedback loop)
            bool mouse0 = UnityEngine.Input.GetMouseButton(0);

            // Awake turns simulation off, so this branch runs only if it has been set back to true
            // since.
            if (UnityEngine.Input.simulateMouseWithTouches)
            {
                // disable mouse 0 if touch is pressed, useful in mobile to not duplicates the mouse pointer (both touches and mouse are "active")
                if (UnityEngine.Input.touchCount > 0)
                {
                    mouse0 = false;
                }
            }

            // Check up state and shift down pointers below release ones
            for (int j = 0; j < pointers.Count; j++)
            {
                Pointer pointerInActive = pointers[j];
                if (!pointerInActive.bActive)
                {
                    break;
                }

                // Aging step: a Down or Active pointer becomes Up here. UpdatePointer sets it back
                // to Active if its button or finger is still held, so a released pointer is seen
                // as Up for one update. A pointer that was already Up is reset and compacted out
                // below.
                if (pointerInActive.state < 2) // any active state
                {
                    // up will fade to unactive in next frame
                    pointerInActive.state = 2;
                    continue;
                }

                // find next active pointer
                ResetPointer(pointerInActive);

                // shift down waiting pointers to filled up inactive pointer at index j, clear downs
                for (int k = j + 1; k < pointers.Count; k++)
                {
                    // Data is copied field by field between the existing Pointer objects rather
                    // than moving the objects, so each slot keeps its object while the finger it
                    // describes changes.
                    Pointer pointerActive = pointers[k - 1];
                    Pointer pointerNext = pointers[k];
                    if (!pointerNext.bActive)
                    {
                        // no more active pointers, up to date
                        break;
                    }
                    // copy next pointer over active pointer
                    pointerActive.fingerId = pointerNext.fingerId;
                    pointerActive.position = pointerNext.position;
                    pointerActive.bActAsMouse = pointerNext.bActAsMouse;
                    pointerActive.state = pointerNext.state;
                    pointerActive.target = pointerNext.target;
                    pointerActive.bOver = pointerNext.bOver;
                    pointerActive.bActive = pointerNext.bActive;
                    pointerActive.downRaycastHitCollider = pointerNext.downRaycastHitCollider;

                    ResetPointer(pointerNext);
                }

                // Stepping back re-examines slot j, which now holds the next pointer's data. With
                // slots [A Up, B Active, empty], A is reset, B's data moves to slot 0 and slot 1
                // is reset; the repeat then ages slot 0, which is now B.
                j--;
            }

            // Update mouse pointer
            if (mouse0)
            {
                // The mouse always uses finger id -1, so it finds its own slot again each frame;
                // UpdatePointer flags it as the mouse only when it claims a new slot.
                UpdatePointer(-1, UnityEngine.Input.mousePosition);
            }

            // Touch
            if (UnityEngine.Input.touchCount > 0)
            {
                for (int i = 0; i < UnityEngine.Input.touchCount; i++)
                {
                    Touch touch = UnityEngine.Input.GetTouch(i);
                    // Ended and canceled touches are not fed in, so their pointers stay Up after
                    // the aging step and are reset on the next update.
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        // will fade to unactive in next frame
                        continue;
                    }

                    UpdatePointer(touch.fingerId, touch.position);
                }
            }

            // Find pointer targets
            _pointerCount = 0;
            for (int i = 0; i < pointers.Count; i++)
            {
                Pointer pointer = pointers[i];
                if (!pointer.bActive)
                {
                    break;
                }

                // A target disabled or deactivated since the last update gets up and, if over,
                // exit messages and is dropped before any new raycast.
                if (pointer.target != null)
                {
                    // no longer valid
                    if (!pointer.target.enabled || !pointer.target.gameObject.activeInHierarchy)
                    {
                        // reset any state and over
                        pointer.OnPointerUp();

                        if (pointer.bOver)
                        {
                            pointer.OnPointerExit();
                        }

                        pointer.target = null;
                        pointer.downRaycastHitCollider = null;
                    }
                }

                _pointerCount++;

                // Raycast scene
                if (pointer.state < 2)
                {
                    // Only a fresh press picks a target; Active pointers keep the one found on
                    // their Down frame, so dragging onto another collider does not switch targets.
                    // Performance mode skips this raycast, so no targets are found at all.
                    if (pointer.state == Pointer.State.Down && !bPerformanceMode)
                    {
                        pointer.target = GetPointerTarget(pointer, true);
                    }

                    // On the Down frame the pointer counts as over without a second raycast. After
                    // that, each update raycasts again and compares the result with the held
                    // target, and enter or exit is sent only when that result changes.
                    if (pointer.target != null)
                    {
                        // Store over state
                        bool bOver = (pointer.state == Pointer.State.Down || GetPointerTarget(pointer, false) == pointer.target);

                        // Send over events
                        if (pointer.bOver != bOver)
                        {
                            if (bOver)
                            {
                                pointer.OnPointerEnter();
                            }
                            else
                            {
                                pointer.OnPointerExit();
                            }
                        }

                        pointer.bOver = bOver;

                        // On pointer down, send event
                        if (pointer.state == Pointer.State.Down)
                        {
                            // Sent after any enter, so on the press frame a receiver sees enter
                            // and then down.
                            pointer.OnPointerDown();
                        }
                    }
                    else
                    {
                        // A press that found no target, or a target that was dropped, leaves bOver
                        // false.
                        pointer.bOver = false;
                    }
                }
                else if (pointer.target != null) // Else, if pointer state is up, and has target, send a primitive over state
                {
                    // Up-as-button goes out only when the release happens while the pointer is
                    // still over its original target; up and exit follow. The target is not
                    // cleared here; the reset on the next update clears it.
                    if (GetPointerTarget(pointer, false) == pointer.target)
                    {
                        // On pointer up as button event
                        pointer.OnPointerUpAsButton();
                    }
                    // on pointer up
                    pointer.OnPointerUp();

                    if (pointer.bOver)
                    {
                        pointer.OnPointerExit();
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Pointers
        /// <summary>
        /// Reuses the slot with this finger id, else the first inactive slot, else appends one. A
        /// newly claimed slot keeps the Down state left by ResetPointer or the Pointer constructor,
        /// and gets bActAsMouse only for id -1. A slot that was already active is set to Active
        /// (1).
        /// </summary>
        private void UpdatePointer(int fingerId, Vector2 position)
        {
            int index = -1;
            for (int i = 0; i < pointers.Count; i++)
            {
                if (pointers[i].fingerId == fingerId || !pointers[i].bActive)
                {
                    index = i;
                    break;
                }
            }
            if (index < 0) // not found
            {
                pointers.Add(new Pointer());
                index = pointers.Count - 1;
            }
            Pointer pointer = pointers[index];

            // Update pointer
            pointer.fingerId = fingerId;
            pointer.position = position;
            if (!pointer.bActive)
            {
                pointer.bActAsMouse = (pointer.fingerId == -1);
            }
            else
            {
                pointer.state = 1; // active
            }
            pointer.bActive = true;
        }

        /// <summary>
        /// Returns a slot to the inactive state. State goes back to Down, so the next claim by
        /// UpdatePointer starts as a fresh press.
        /// </summary>
        private void ResetPointer(Pointer pointer)
        {
            pointer.fingerId = 0;
            pointer.position = Vector2.zero;
            pointer.bActAsMouse = false;
            pointer.state = Pointer.State.Down;
            pointer.target = null;
            pointer.bOver = false;
            pointer.bActive = false;
            pointer.downRaycastHitCollider = null;
        }

        /// <summary>
        /// Raycasts at the pointer's position through all cameras. On a press it records the hit in
        /// downRaycastHitCollider, then withholds it if another active pointer already holds that
        /// collider as target, so a second press on a held collider gets no target. Over checks
        /// (bOnDown false) skip that test.
        /// </summary>
        private Collider GetPointerTarget(Pointer pointer, bool bOnDown)
        {
            if (!bEnablePointers)
                return null;

            Collider target = null;
            RaycastHit hitInfo;
            if (RaycastAllCameras(pointer.position, out hitInfo))
            {
                target = hitInfo.collider;
            }

            if (bOnDown && target != null) // On down, Check if another pointer is already on that target to not allow duplicate raycast hit
            {
                pointer.downRaycastHitCollider = target;
                for (int i = 0; i < pointers.Count; i++)
                {
                    if (!pointers[i].bActive)
                    {
                        break;
                    }
                    if (pointer.fingerId != pointers[i].fingerId && pointers[i].target == target)
                    {
                        target = null;
                        break;
                    }
                }
            }

            return target;
        }
        #endregion

        #region Cameras
        /// <summary>
        /// Insertion sort into descending depth. Equal depths keep the engine's order, because a
        /// camera is placed before the first one with strictly lower depth. Depths [0, 2, 1] become
        /// [2, 1, 0]: 2 goes before 0, then 1 passes 2 and goes before 0.
        /// </summary>
        void UpdateCameras()
        {
            cameras = Camera.allCameras;
            if (cameras.Length > 1)
            {
                // sort cameras by depth descending to ensure we raycast topmost cameras first.
                List<Camera> tempCameras = new List<Camera>();
                for (int i = 0; i < cameras.Length; i++)
                {
                    bool bInserted = false;
                    for (int j = 0; j < tempCameras.Count; j++)
                    {
                        if (cameras[i].depth <= tempCameras[j].depth)
                        {
                            continue;
                        }
                        bInserted = true;
                        tempCameras.Insert(j, cameras[i]);
                        break;
                    }
                    if (!bInserted)
                    {
                        tempCameras.Add(cameras[i]);
                    }
                }
                cameras = tempCameras.ToArray();
                tempCameras.Clear();
            }

            if (bGarbageCollectOnUpdateCameras)
            {
                System.GC.Collect();
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Projects the hit back to screen pixels and keeps it only inside the camera's viewport
        /// and between its near and far clip distances. The viewport width is rebuilt as pixel
        /// height times aspect, matching the rect that RaycastScreenPoint sets for render-texture
        /// cameras.
        /// </summary>
        static bool ValidateRaycast(Camera c, RaycastHit hitInfo)
        {
            Vector3 vScreenPoint = c.WorldToScreenPoint(hitInfo.point);

            float fX = c.rect.x * Screen.width;
            float fY = c.rect.y * Screen.height;

            float fHeight = c.rect.height * Screen.height;
            float fWidth = fHeight * c.aspect;

            float fMaxX = fX + fWidth;
            float fMaxY = fY + fHeight;

            if (vScreenPoint.x < fX || vScreenPoint.x > fMaxX || vScreenPoint.y < fY || vScreenPoint.y > fMaxY)
            {
                return false;
            }

            if (vScreenPoint.z < c.nearClipPlane || vScreenPoint.z > c.farClipPlane)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sums the sibling indexes of the transform and each RectTransform ancestor, stopping at
        /// the root canvas, whose own index is not added. An element at index 2 under a panel at
        /// index 1 under the root canvas scores 3. Outside any root canvas, the climb goes up to
        /// the scene root.
        /// </summary>
        static int GetRectTransformDepth(Transform t)
        {
            int iDepth = 0;
            while (t != null)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.isRootCanvas)
                    break;

                if (t.GetComponent<RectTransform>())
                {
                    iDepth += t.GetSiblingIndex();
                }

                t = t.parent;
            }

            return iDepth;
        }
        #endregion

        // Joystick axes and buttons by name, as the engine's input reads them
        public static float GetAxisRaw(string axisName)
        {
            return UnityEngine.Input.GetAxisRaw(axisName);
        }

        /// <summary>
        /// Unlike the mouse getters, key and axis reads never consult the pointer list.
        /// </summary>
        public static bool GetKey(string name)
        {
            return UnityEngine.Input.GetKey(name);
        }
    }
}
