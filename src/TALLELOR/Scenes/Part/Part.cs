/*
 * Controls a product model viewer with four view states. Awake finds the camera, the rotator, the
 * model and the optional Transition and Xray children. partData and explosionPart must be set
 * before the protected PostAwake runs; it turns each named JSON entry into a ClickablePart and
 * enters INFO. The Set*View methods start the first animation of a change and set the state at
 * once. When the transition or explosion animation completes, FigureAnimationState starts the next
 * animation for that state. StateChangedInt applies the per-state camera data and fires
 * StateChanged, while Update eases the model toward its target position.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Lorvora.Animation;

namespace TALLELOR
{
    namespace Scenes
    {
        namespace Part
        {
            public class Part : MonoBehaviour
            {
                public delegate void Event();
                public delegate void EventStringArg(string argument);

                public Event StateChanged;
                public EventStringArg PartClicked;

                // The values of state
                public static class State
                {
                    public const int IDLE = 0;
                    public const int PARTS = 1;
                    public const int FLOW = 2;
                    public const int INFO = 3;
                }

                public const int STATE_IDLE = State.IDLE;
                public const int STATE_FLOW = State.FLOW;
                public const int STATE_INFO = State.INFO;

                [HideInInspector]
                public Camera camera;
                [HideInInspector]
                public Zalrarix.Rotator3D rotator;

                #region Variables
                /// <summary>
                /// Name of the clip inside xrayAnimation that is played, stopped and reset.
                /// </summary>
                protected string strFunction = "Flow";

                /// <summary>
                /// These three partData keys hold settings rather than piece names and are skipped
                /// when building clickable parts.
                /// </summary>
                string strVersion = "version";
                string strCameraData = "CameraData";
                string strProductMatrix = "ProductMatrix";

                public JSONNode partData { get; internal set; }

                protected QuickClips xrayAnimation;
                protected TransitionPart transitionModel;
                protected ExplosionPart explosionPart;

                /// <summary>
                /// At most one piece is selected at a time; every state change clears it.
                /// </summary>
                ClickablePart lastClickedPart = null;
                List<ClickablePart> clickableParts;

                public int state { get; protected set; }
                /// <summary>
                /// Set from the current state's "Position" camera data; Update eases the model here
                /// when nothing is selected.
                /// </summary>
                Vector3 endTransitionPos = Vector3.zero;

                public bool bUpdatePosition = true;

                public Dictionary<string, ClickablePart> clickablePartsByName { get; private set; }

                JSONNode cameraData;

                Zalrarix.TimeAnimation cameraTransition;

                Transform modelTransform;
                #endregion

                protected virtual void Awake()
                {
                    // Requires a "PartCam" child and a "Rotator" child with "Model" under it;
                    // Transition and Xray are optional.
                    camera = transform.Find("PartCam").GetComponent<Camera>();

                    Transform rotatorTransform = transform.Find("Rotator");
                    rotator = rotatorTransform.gameObject.AddComponent<Zalrarix.Rotator3D>();
                    rotator.cam = camera;
                    rotator.rotationTarget = Zalrarix.Rotator3D.RotationTarget.Object;
                    rotator.bRotateAroundAxisX = false;

                    modelTransform = rotatorTransform.Find("Model");

                    if(modelTransform.Find("Transition") != null)
                    {
                        transitionModel = modelTransform.Find("Transition").gameObject.AddComponent<TransitionPart>();
                        transitionModel.AnimationComplete += TransitionModelAnimationComplete;
                    }

                    if(modelTransform.Find("Xray") != null)
                    {
                        xrayAnimation = modelTransform.Find("Xray").GetComponent<QuickClips>();
                        xrayAnimation.ForceAwake();
                    }
                }

                public void SetRotatorPointerTarget(Zalrarix.UI.Button[] buttons)
                {
                    rotator.SetPointerTargets(buttons);
                }

                protected void PostAwake()
                {
                    clickablePartsByName = new Dictionary<string, ClickablePart>();
                    clickableParts = new List<ClickablePart>();

                    if (partData != null)
                    {
                        // Every key except the three settings keys names an object searched for
                        // under explosionPart.
                        foreach (KeyValuePair<string, JSONNode> data in (JSONClass)partData)
                        {
                            JSONNode node = data.Value;

                            if (data.Key == strVersion || data.Key == strCameraData || data.Key == strProductMatrix)
                                continue;

                            Transform t = FindObjectInTreeWithName(explosionPart.transform, data.Key);

                            // Keys with no matching object are skipped silently.
                            if (t != null)
                            {
                                ClickablePart part = t.gameObject.AddComponent<ClickablePart>();

                                part.OnClick += OnClickBtnPart;

                                part.Init(this, node);
                                clickablePartsByName.Add(data.Key, part);
                                clickableParts.Add(part);
                            }
                        }

                        rotator.Init();

                        cameraData = partData[strCameraData];

                        // Starting in INFO goes through StateChangedInt, which loads the Info
                        // camera data.
                        state = State.INFO;
                        StateChangedInt();
                        // endTransitionPos was just set by StateChangedInt; assigning it directly
                        // places the model without the eased move Update would do.
                        modelTransform.localPosition = endTransitionPos;
                    }

                    if (explosionPart != null)
                    {
                        // Completion of the explosion and of the transition both lead to
                        // FigureAnimationState.
                        explosionPart.AnimationComplete += TransitionModelAnimationComplete;
                    }

                    if (xrayAnimation != null)
                    {
                        // The xray clip is readied at full weight but paused and hidden until the
                        // flow state plays it.
                        xrayAnimation[strFunction].isPlaying = false;
                        xrayAnimation[strFunction].weight = 1f;
                        xrayAnimation.gameObject.SetActive(false);
                    }
                }

                private void OnClickBtnPart(ClickablePart part)
                {
                    // Clicks count only in PARTS with the explosion visible and neither animation
                    // running, so the selection never changes mid-animation.
                    if (explosionPart.gameObject.activeSelf &&
                            state == State.PARTS &&
                            transitionModel.timeAnimation.IsAnimating() == false &&
                            explosionPart.timeAnimation.IsAnimating() == false)
                    {
                        // SetSelected(true) also highlights any MultiMesh-linked pieces, and
                        // deselecting unhighlights them.
                        if (lastClickedPart != null)
                            lastClickedPart.SetSelected(false);

                        lastClickedPart = part;
                        lastClickedPart.SetSelected(true);

                        if (PartClicked != null)
                            PartClicked(part.gameObject.name);
                    }
                }

                void OnDrawGizmos()
                {
                }

                public virtual void SetInfoView()
                {
                    // Without both Xray and Transition children the view methods do nothing and
                    // the state stays as it was.
                    if (xrayAnimation == null || transitionModel == null)
                        return;

                    if (state == State.INFO)
                        return;

                    // Only the first step of leaving the current view starts here: collapse a
                    // forward explosion at multiplier 0.25, else hide the xray by running the
                    // transition forward and stopping its clip, else run a forward transition
                    // back.
                    if (explosionPart.gameObject.activeSelf && explosionPart.timeAnimation.GetDirection() == 1)
                    {
                        SetExplodeDirection(-1, false, 0.25f);
                    }
                    else if (xrayAnimation.gameObject.activeSelf)
                    {
                        transitionModel.SetDirection(1, false);
                        xrayAnimation.Stop(strFunction);
                    }
                    else if (explosionPart.gameObject.activeSelf && transitionModel.timeAnimation.GetDirection() == 1)
                    {
                        transitionModel.SetDirection(-1, false);
                    }

                    // The state is set before the animation ends; FigureAnimationState reads it on
                    // completion to choose the next step.
                    state = State.INFO;
                    StateChangedInt();
                }

                public virtual void SetIdleView()
                {
                    if (xrayAnimation == null || transitionModel == null)
                        return;

                    if (state == State.IDLE)
                        return;

                    if (explosionPart.gameObject.activeSelf && explosionPart.timeAnimation.GetDirection() == 1)
                    {
                        SetExplodeDirection(-1, false, 0.25f);
                    }
                    else if (xrayAnimation.gameObject.activeSelf)
                    {
                        transitionModel.SetDirection(1, false);
                        xrayAnimation.Stop(strFunction);
                    }
                    else if (explosionPart.gameObject.activeSelf && transitionModel.timeAnimation.GetDirection() == 1)
                    {
                        transitionModel.SetDirection(-1, false);
                    }

                    // Same animation steps as SetInfoView; only the target state, and so the
                    // camera data key "Home", differs.
                    state = State.IDLE;
                    StateChangedInt();
                }

                public virtual void SetPartView()
                {
                    if (xrayAnimation == null || transitionModel == null)
                        return;

                    if (state == State.PARTS)
                        return;

                    // Leaves xray or undoes a forward transition first; only with the explosion
                    // shown and the transition idle does it explode outward at multiplier 1.
                    if (xrayAnimation.gameObject.activeSelf)
                    {
                        transitionModel.SetDirection(1, false);
                        xrayAnimation.Stop(strFunction);
                    }
                    else if (explosionPart.gameObject.activeSelf && transitionModel.timeAnimation.GetDirection() == 1)
                    {
                        transitionModel.SetDirection(-1, false);
                    }
                    else if(explosionPart.gameObject.activeSelf && !transitionModel.timeAnimation.IsAnimating())
                    {
                        SetExplodeDirection(1, false, 1f);
                    }

                    state = State.PARTS;
                    StateChangedInt();
                }

                public virtual void SetFlowView()
                {
                    if (xrayAnimation == null || transitionModel == null)
                        return;

                    if (state == State.FLOW)
                        return;

                    // Collapses a forward explosion first; once the explosion is idle, runs the
                    // transition forward and stops the xray clip.
                    if(explosionPart.gameObject.activeSelf && explosionPart.timeAnimation.GetDirection() == 1)
                    {
                        SetExplodeDirection(-1, false, 0.25f);
                    }
                    else if(explosionPart.gameObject.activeSelf && explosionPart.timeAnimation.IsAnimating() == false)
                    {
                        transitionModel.SetDirection(1, false);
                        xrayAnimation.Stop(strFunction);
                    }

                    state = State.FLOW;
                    StateChangedInt();
                }

                /// <summary>
                /// Runs on each completion of the transition or explosion. Transition direction 1
                /// means it just finished forward; then it chooses which of explosion and xray to
                /// show, rewinds the xray clip and runs the transition back.
                /// </summary>
                protected void FigureAnimationState()
                {
                    if (xrayAnimation == null || transitionModel == null)
                        return;

                    if (state == State.IDLE || state == State.INFO)
                    {
                        if (transitionModel.timeAnimation.GetDirection() == 1)
                        {
                            explosionPart.gameObject.SetActive(true);
                            xrayAnimation.gameObject.SetActive(false);
                            xrayAnimation[strFunction].normalizedTime = 0f;

                            transitionModel.SetDirection(-1, false);
                        }
                    }

                    if (state == State.PARTS)
                    {
                        if (transitionModel.timeAnimation.GetDirection() == 1)
                        {
                            explosionPart.gameObject.SetActive(true);
                            xrayAnimation.gameObject.SetActive(false);
                            xrayAnimation[strFunction].normalizedTime = 0f;
                            transitionModel.SetDirection(-1, false);
                        }
                        else if (explosionPart.gameObject.activeSelf && explosionPart.timeAnimation.IsAnimating() == false)
                        {
                            // Once the transition has come back in PARTS with the explosion idle,
                            // the model explodes outward.
                            SetExplodeDirection(1, false, 1f);
                        }
                    }

                    // Example trace from PARTS to FLOW: the explosion collapses, direction is -1
                    // and xray is hidden, so the transition runs forward; on that completion xray
                    // is shown and the transition runs back; on the next completion xray is
                    // active, so its clip plays.
                    if (state == State.FLOW)
                    {
                        if (transitionModel.timeAnimation.GetDirection() == 1)
                        {
                            explosionPart.gameObject.SetActive(false);
                            xrayAnimation.gameObject.SetActive(true);
                            xrayAnimation[strFunction].normalizedTime = 0f;
                            transitionModel.SetDirection(-1, false);
                        }
                        else if (transitionModel.timeAnimation.GetDirection() == -1 && xrayAnimation.gameObject.activeSelf == false)
                        {
                            transitionModel.SetDirection(1, false);
                        }
                        else if (transitionModel.timeAnimation.GetDirection() == -1 && xrayAnimation.gameObject.activeSelf == true)
                        {
                            // The transition object is activated before the xray clip plays.
                            transitionModel.gameObject.SetActive(true);
                            xrayAnimation.Play(strFunction);
                        }
                    }

                    // Runs after every completion, even with no state change, so camera data is
                    // reapplied and any selection is cleared.
                    StateChangedInt();
                }

                private void SetExplodeDirection(int direction, bool bInstant, float speedMultiplier)
                {
                    explosionPart.SetSpeedMultiplier(speedMultiplier);
                    explosionPart.timeAnimation.SetDirection(direction, bInstant);
                }

                private void TransitionModelAnimationComplete()
                {
                    FigureAnimationState();
                }

                protected virtual void StateChangedInt()
                {
                    JSONNode stateCameraData = null;

                    // Maps IDLE, PARTS, FLOW and INFO to the camera keys "Home", "Explode", "Xray"
                    // and "Info"; a missing key leaves zoom and target position unchanged.
                    if (this.state == State.IDLE)
                        stateCameraData = cameraData["Home"];
                    if (this.state == State.PARTS)
                        stateCameraData = cameraData["Explode"];
                    if (this.state == State.FLOW)
                        stateCameraData = cameraData["Xray"];
                    if (this.state == State.INFO)
                        stateCameraData = cameraData["Info"];

                    if(stateCameraData != null)
                    {
                        rotator.minZoom = stateCameraData["ZoomMin"].AsFloat;
                        rotator.maxZoom = stateCameraData["ZoomMax"].AsFloat;

                        endTransitionPos = new Vector3(stateCameraData["Position"]["x"].AsFloat, stateCameraData["Position"]["y"].AsFloat, stateCameraData["Position"]["z"].AsFloat);
                    }                    

                    if (lastClickedPart != null)
                    {
                        lastClickedPart.SetSelected(false);
                        lastClickedPart = null;
                    }

                    // Turning around Y is blocked only in INFO, where Update also eases the
                    // rotation back to identity.
                    rotator.bRotateAroundAxisY = this.state != State.INFO;

                    if (StateChanged != null)
                        StateChanged();
                }

                /// <summary>
                /// Depth-first, parent before children, returning the first object whose name
                /// matches.
                /// </summary>
                Transform FindObjectInTreeWithName(Transform root, string name)
                {
                    if (root.name == name)
                        return root;

                    for (int i = 0; i < root.childCount; ++i)
                    {
                        Transform t = FindObjectInTreeWithName(root.GetChild(i), name);

                        if (t != null)
                            return t;
                    }

                    return null;
                }

                Vector3 boundsCenter = Vector3.zero;

                protected virtual void Update()
                {
                    // Lerp to position.
                    if(bUpdatePosition)
                    {
                        Vector3 distance = Vector3.zero;
                        Vector3 pos = Vector3.zero;

                        // Get a center point of the child meshes.
                        if (lastClickedPart == null)
                        {
                            // With no selection the target is the current state's camera position.
                            pos = endTransitionPos;
                        }
                        else
                        {
                            boundsCenter = lastClickedPart.GetBoundsCenter();

                            // point is the selected center in rotator space, and the target shifts
                            // the model by -(point - orig). For example, model at (0,0,0) with the
                            // center at (1,2,0) gives target (-1,-2,0), bringing the center to the
                            // rotator's origin.
                            Vector3 point = rotator.transform.InverseTransformPoint(lastClickedPart.GetBoundsCenter());
                            Vector3 orig = modelTransform.localPosition;
                            pos = -(point - orig);
                        }

                        distance = modelTransform.localPosition - pos;

                        // The squared threshold 0.000001 equals a distance of 0.001 units, below
                        // which the model is left where it is.
                        if (distance.sqrMagnitude > 0.000001f)
                        {
                            // Each frame covers a fraction deltaTime*3 of the remaining distance,
                            // about 5% at 60 frames per second, so the move slows as it nears the
                            // target.
                            modelTransform.localPosition = Vector3.Lerp(modelTransform.localPosition, pos, Time.deltaTime * 3);
                        }

                        // No stop threshold here; the rotation keeps easing toward identity every
                        // frame while in INFO.
                        if (state == State.INFO)
                            rotator.transform.localRotation = Quaternion.Lerp(rotator.transform.localRotation, Quaternion.identity, Time.deltaTime * 3);
                    }
                }
            }
        }
    }
}
