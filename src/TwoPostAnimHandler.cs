/*
 * Runs a machine animation that moves between three states, Open, Closed and Pumping, in response
 * to UI clicks. The public click handlers check each request against the barrel fill level, and
 * GotoState then records the old and new state, cancels pending Invoke calls and running tweens,
 * and picks one transition method for the state pair. Each transition fires Animator triggers and
 * starts iTween value tweens. Their onupdate callbacks write animator floats, blend-shape weights
 * and shader properties, and delayed Invoke calls later reverse the grouped animators or stop
 * particles. The ableToTransition flag drops new requests until a transition re-enables it, and
 * volumePercent carries pump progress across transitions so an interrupted pump can resume or
 * lower from where it stopped.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class TwoPostAnimHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is already set when other components run their Start methods.
    /// </summary>
    public static TwoPostAnimHandler instance;

    [SerializeField]
    private Animator twoPostAnim, volumeAnim;
    /// <summary>
    /// Found in Start as the first skinned mesh under the volume animator; HideVolume switches it
    /// off and RefillBarrel switches it back on.
    /// </summary>
    private SkinnedMeshRenderer volumeBlend;
    [SerializeField]
    private Transform barrel;

    private TwoPostState oldState;
    private TwoPostState state;
    private float animTime;
    /// <summary>
    /// animString names the twoPostAnim float that UpdateCurrentAnim writes, and each transition
    /// points it at its own parameter before starting tweens; volumeString does the same for
    /// volumeAnim, and only its "downAmount" value also updates volumePercent.
    /// </summary>
    private string animString, volumeString;
    private bool isPlayingReversed;

    /// <summary>
    /// Captured in Start so ClosedToOpen can tween the barrel back after moving it away and
    /// shrinking it to zero.
    /// </summary>
    private Vector3 barrelStartPos, barrelStartScale;


    [SerializeField]
    private float openToClosedTime, openToPumpTime, closedToPumpTime, pumpToClosedTime, pumpToOpenTime;

    [SerializeField]
    private float stateTransitionDelay = 0.4f;

    /// <summary>
    /// Checked by GotoState: each transition clears it and a later EnableTransitions sets it again,
    /// so clicks made during an animation are dropped, not queued.
    /// </summary>
    private bool ableToTransition = true;

    [SerializeField]
    private MeshRenderer barrelOpaqueRenderer;
    private Material barrelOpaqueMat;

    /// <summary>
    /// volumePercent is the barrel fill from 0 to 1; it changes only while BeginPumpDown's volume
    /// tween runs, is read to resume or lower a pump part-way, and RefillBarrel resets it to 0.
    /// pumpTime is the remaining fill duration worked out in ClosedToPump.
    /// </summary>
    private float pumpStartPercent, pumpTime, volumePercent;
    /// <summary>
    /// Set only while OpenToPump or PumpToOpen runs its first hop synchronously, so that hop skips
    /// scheduling its own EnableTransitions; the outer method schedules it and clears the flag
    /// before returning.
    /// </summary>
    private bool isInComplexTransition;

    [SerializeField]
    private SkinnedMeshRenderer blendMesh;
    /// <summary>
    /// Blend-shape slots on blendMesh; transitions tween them between 0, 50 and 100.
    /// </summary>
    private int blendUpIndex = 0, blendDownIndex = 1;

    /// <summary>
    /// True from 0.25 s into ClosedToPump until FinalizePump or the next pump-related transition
    /// clears it.
    /// </summary>
    public bool IsAnimatingGooLine {get{return isAnimatingGooLine;} }

    [SerializeField]
    private Animator pistonAnimator;
    private string pistonString = "pistonSpeed";

    [SerializeField]
    private AudioSource myAudio;

    [SerializeField]
    private Animator plugAnim;
    private string plugString = "plugAnimTime";
    [SerializeField]
    private MeshRenderer plugRenderer;
    private Material plugDissolve;
    [SerializeField]
    private SkinnedMeshRenderer plugBlend;
    private Material dobDissolve;

    /// <summary>
    /// isPumpStopped marks a pump paused by StopPump; while it is set, GotoState accepts a request
    /// for the current state and ClickedDown resumes instead of restarting.
    /// </summary>
    private bool isPumpStopped, hasClickedUp;
    [SerializeField]
    private Animator hoseAnim;
    private string hoseString;
    [SerializeField]
    private SkinnedMeshRenderer hoseMesh;
    private Material hoseMaterial;
    [SerializeField]
    private MeshRenderer gooLine;
    private Material gooLineMaterial;
    [SerializeField]
    private Animator tableAnim;
    private string tableString = "timeTable";
    private bool isAnimatingGooLine;
    [SerializeField]
    private Transform[] leftSideUIobjeX, rightSideUIobjeX;
    private bool isInfoShowing, isMenuShowing;

    /// <summary>
    /// Animators driven by paired triggers, a forward one now and a reverse one fired later through
    /// Invoke.
    /// </summary>
    [SerializeField]
    private Animator group1, group2, group3, group4, group5, group6, group7;

    [SerializeField]
    private SkinnedMeshRenderer airlineRenderer;
    private Material airlineMaterial;
    [SerializeField]
    private ParticleSystem airParticles, airParticles2, drumFillParticles;
    /// <summary>
    /// Kept so UpdateBarrelFillParticles can resize the fill emitter's shape.
    /// </summary>
    private ParticleSystem.ShapeModule drumFillShape;
    [SerializeField]
    private Transform topOfProduct, bottomOfPlate;

    [SerializeField]
    private ParticleSystem exhaustParticles;

    private float prevVolume;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        barrelStartPos = barrel.localPosition;
        barrelStartScale = barrel.localScale;

        // Cached once so the dissolve and cutoff tweens keep writing to the same material objects.
        barrelOpaqueMat = barrelOpaqueRenderer.material;

        volumeBlend = volumeAnim.GetComponentInChildren<SkinnedMeshRenderer>();

        dobDissolve = plugBlend.material;
        // The plug blend starts fully weighted (100); this only touches plugBlend, so it can run
        // before plugDissolve is cached.
        UpdatePlugBlend(1f);
        plugDissolve = plugRenderer.material;

        // Material slot 1 of the hose holds the _Speed value that the pump switches between 0 and
        // 0.3; it starts at 0.
        hoseMaterial = hoseMesh.materials[1];
        hoseMaterial.SetFloat("_Speed", 0f);

        gooLineMaterial = gooLine.material;
        gooLineMaterial.SetFloat("_Opacity_Slider", 0f);

        // initial state
        state = TwoPostState.Open;
        // Matches the Open state: the close clip held at its start.
        animString = "timeClose";
        twoPostAnim.SetFloat(animString, 0f);

        airlineMaterial = airlineRenderer.materials[1];
        airlineMaterial.SetFloat("_Pan_Speed", 1.25f);
        drumFillShape = drumFillParticles.shape;

        // When iPhone X layout is flagged, side UI moves 50 units inward from each edge; if
        // SessionData is absent the layout stays as it is.
        if (SessionData.instance != null && SessionData.instance.isIphoneX)
        {
            for (int i = 0; i < leftSideUIobjeX.Length; i++)
                leftSideUIobjeX[i].Translate(50, 0, 0);

            for (int i = 0; i < rightSideUIobjeX.Length; i++)
                rightSideUIobjeX[i].Translate(-50, 0, 0);
        }
    }


    #region clicks and state change

    public void ClickedClosed()
    {
        // Closing is refused while a pump is part-way, with fill strictly between 0.01 and 0.99.
        // It is also refused whenever the barrel is over 0.99 full, in any state.
        if (state == TwoPostState.Pumping && volumePercent > 0.01f && volumePercent < 0.99f)
            return;

        if (volumePercent > 0.99f)
            return;

        GotoState(TwoPostState.Closed);
    }


    public void ClickedDown()
    {
        // A paused pump resumes in place instead of starting the transition again.
        if (state == TwoPostState.Pumping && isPumpStopped)
        {
            PumpToPump();
            return;
        }

        GotoState(TwoPostState.Pumping);
    }
    public void ClickedUp()
    {
        // Same part-way guard as ClickedClosed but with no full-barrel check, so at 0.99 fill and
        // above this still goes to Closed.
        if (state == TwoPostState.Pumping && volumePercent > 0.01f && volumePercent < 0.99f)
            return;

        hasClickedUp = true;
        GotoState(TwoPostState.Closed);
        hasClickedUp = false;
    }
    public void ClickedOpen()
    {
        GotoState(TwoPostState.Open);
    }


    public void GotoState(TwoPostState newState)
    {
        // Asking for the current state is ignored unless the pump is paused; in that case the
        // request goes through so the pause can be broken.
        if (newState == state && !isPumpStopped)
            return;

        if (!ableToTransition)
            return;

        // Drops all pending Invoke calls on this component, including delayed animator reversals,
        // EnableTransitions and the second hop of a combined transition.
        CancelInvoke();

        oldState = state;
        state = newState;

        // Halts the previous transition's tweens so their update callbacks stop writing the same
        // parameters the new transition drives.
        iTween.Stop();
        // stopping the tweens ends a pause too
        isPumpStopped = false;
        // Pistons stop here; ClosedToPump and PumpToPump start them again.
        pistonAnimator.SetFloat(pistonString, 0f);


        if (oldState == TwoPostState.Pumping && state == TwoPostState.Pumping)
        {
            PumpToPump();
        }

        // start with close
        if (oldState == TwoPostState.Closed)
        {
            // From Closed, any target other than Open takes the pump path.
            if (state == TwoPostState.Open)
                ClosedToOpen();
            else
                ClosedToPump();
        }

        // start with open
        else if (oldState == TwoPostState.Open)
        {
            if (state == TwoPostState.Closed)
                OpenToClosed();
            else
                OpenToPump();

        }

        // start with pumping
        else
        {
            if (state == TwoPostState.Closed)
                PumpToClosed();
            else
                PumpToOpen();
        }
    }
    #endregion



    #region animation functions
    private void EnableTransitions()
    {
        ableToTransition = true;
    }


    private void OpenToClosed()
    {
        OpenToClosed(openToClosedTime);
    }
    private void OpenToClosed(float transitionTime)
    {
        ableToTransition = false;
        // Works in thirds of transitionTime. With portion 1 s, the two-post and hose clips run
        // 0–1.5 s and the barrel dissolves over 1.125 s. The plug blend fades 1.0–1.5 s, the dob
        // dissolve runs 1.5–2.25 s and the plug dissolve 1.75–2.25 s. The plug animation runs
        // 2.25–3.0 s, and NegatePlugDissolve then resets the cutoff.
        float portion = transitionTime / 3f;

        animString = "timeClose";
        // Rewinds the close parameter to 0 before the trigger so the clip starts from its
        // beginning as the tween drives it to 1.
        twoPostAnim.SetFloat(animString, 0f);
        twoPostAnim.SetTrigger("GotoClose");
        hoseString = "TimeClose";
        hoseAnim.SetFloat(hoseString, 0f);
        hoseAnim.SetTrigger("GotoClose");

        iTween.ValueTo(gameObject, iTween.Hash("name", "animbarrel", "from", 0f, "to", 1f, "time", portion * 1.5 * 0.75f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateBarrelDissolve", "onupdatetarget", gameObject));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 0f, "to", 1f, "time",
            portion * 1.5, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCurrentAnim", "onupdatetarget", gameObject));

        group4.SetTrigger("GotoDown");
        // Group4 plays down and is reversed 35% of the way through the two-post motion, at 0.525 s
        // when portion is 1.
        Invoke("Group4ReverseDown", portion * 1.5f * 0.35f);

        iTween.ValueTo(gameObject, iTween.Hash("name", "animhose", "from", 0f, "to", 1f, "time",
            portion * 1.5, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHoseAnim"));

        // At 72% of the two-post motion, the up shape moves to 50 and the down shape to 0 over 5%
        // of it. Each starts from its current weight, so nothing jumps if a previous transition
        // left it elsewhere.
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 50, "time", portion * 1.5 * 0.05f, "delay", portion * 1.5 * 0.72f, "onupdate", "UpdateBlendshapeUp"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 0, "time", portion * 1.5 * 0.05f, "delay", portion * 1.5 * 0.72f, "onupdate", "UpdateBlendshapeDown"));

        // startAmount is not "downAmount", so this volume tween leaves volumePercent unchanged.
        volumeString = "startAmount";
        volumeAnim.SetFloat(volumeString, 0f);
        volumeAnim.SetTrigger("gotoStart");
        iTween.ValueTo(gameObject, iTween.Hash("name", "animvolume", "from", 0f, "to", 1f, "time",
            portion * 1.5 * 0.35f, "delay", portion * 1.5 * 0.72f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateVolumeAnim"));

        // Resets the plug blend and dob cutoff to their start values before the delayed tweens
        // take over, so a repeated close starts from the same look.
        UpdatePlugBlend(1f);
        UpdateDobDissolve(0);

        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 1, "to", 0, "time", portion * 0.5f, "delay", portion * 1.0, "onupdate", "UpdatePlugBlend"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 0, "to", 1, "time", portion * 0.75f, "delay", transitionTime - portion * 1.5, "onupdate", "UpdateDobDissolve"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 1, "to", 0, "time", portion * 0.5, "delay", transitionTime - portion * 0.75f - portion*0.5f, "onupdate", "UpdatePlugDissolveIn"));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 1, "to", 0, "time", portion * 0.75f, "delay", transitionTime - portion * 0.75, "onupdate", "UpdatePlugAnim", "oncomplete", "NegatePlugDissolve"));




        // Inside OpenToPump this is skipped, and OpenToPump schedules EnableTransitions itself.
        if (!isInComplexTransition)
            Invoke("EnableTransitions", transitionTime);
    }

    private void Group4ReverseDown()
    {
        group4.SetTrigger("GotoReverseDown");
    }
    private void Group4ReverseUp()
    {
        group4.SetTrigger("GotoReverseUp");
    }

    private void OpenToPump()
    {
        OpenToPump(openToPumpTime);
    }
    private void OpenToPump(float transitionTime)
    {
        // Runs a one-second close, then ClosedToPump after one second; the gate is scheduled to
        // reopen at that same one-second mark, when ClosedToPump starts and closes it for its own
        // run.
        ableToTransition = false;
        isInComplexTransition = true;

        OpenToClosed(1f);
        Invoke("DelayGotoPump", 1f);

        Invoke("EnableTransitions", 1f);
        isInComplexTransition = false;
    }

    private void DelayGotoPump()
    {
        ClosedToPump();
    }

    private void ClosedToPump()
    {
        ClosedToPump(closedToPumpTime);
    }
    private void ClosedToPump(float transitionTime)
    {
        ableToTransition = false;

        // Goo-line events stay off during the catch-up and are turned on again 0.25 s in.
        DisableAnimEvents();

        // The pump continues from the current fill. With volumePercent 0.4 and transitionTime 10,
        // pumpTime is 6 s and portion 0.4. The two-post clip then catches up to 0.4 in 0.4 s after
        // stateTransitionDelay, and BeginPumpDown fills the rest over 5.8 s. With an empty barrel
        // the catch-up takes no time and BeginPumpDown fires right after the delay.
        pumpTime = (1f - volumePercent) * transitionTime;
        float portion = 1f * volumePercent;

        animString = "timeDowm";
        twoPostAnim.SetFloat(animString, 0f);
        twoPostAnim.SetTrigger("GotoDowm");
        hoseString = "TimeUp";
        // The hose runs its TimeUp clip from 1 downward; the tween below brings it to 1 -
        // volumePercent to match the current fill.
        hoseAnim.SetFloat(hoseString, 1f);
        hoseAnim.SetTrigger("GotoUp");
        pistonAnimator.SetFloat(pistonString, 1f);

        group1.SetTrigger("Play");
        // Each group plays forward and is reversed at 97.5% of transitionTime; a CancelInvoke in
        // GotoState or PumpToClosed drops these pending reversals.
        Invoke("Group1Reverse", transitionTime * 0.975f);

        group2.SetTrigger("Forward");
        Invoke("Group2Reverse", transitionTime * 0.975f);

        group4.SetTrigger("GotoDown");
        Invoke("Group4ReverseDown", transitionTime * 0.975f);

        group5.SetTrigger("Forward");
        Invoke("Group5Reverse", transitionTime * 0.975f);

        // With an almost empty barrel, portion * 0.2 would make the blend change nearly instant,
        // so 4% of transitionTime is used instead.
        if (volumePercent >= 0.05f)
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 100, "time", portion * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeUp"));
            iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 0, "time", portion * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeDown"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 100, "time", transitionTime * 0.04f, "delay", 0, "onupdate", "UpdateBlendshapeUp"));
            iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 0, "time", transitionTime * 0.04f, "delay", 0, "onupdate", "UpdateBlendshapeDown"));
        }


        // The oncomplete chains BeginPumpDown, so the filling starts only after this catch-up
        // ends.
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 0, "to", volumePercent, "time", portion, "delay", stateTransitionDelay, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCurrentAnim", "onupdatetarget", gameObject, "oncomplete", "BeginPumpDown", "oncompletetarget", gameObject));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 1, "to", 1- volumePercent, "time", portion, "delay", stateTransitionDelay, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHoseAnim"));
        // Only when the barrel is already over 0.99 full does the fill-particle update run during
        // the catch-up.
        if(volumePercent > 0.99f)
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 1, "to", 1 - volumePercent, "time", portion, "delay", stateTransitionDelay, "easetype", iTween.EaseType.linear, "onupdate", "UpdateBarrelFillParticles"));
        }


        Invoke("EnableAnimEvents", 0.25f);
    }

    private void Group1Reverse()
    {
        group1.SetTrigger("Reverse");
    }
    private void Group2Reverse()
    {
        group2.SetTrigger("Reverse");
    }

    private void Group5Reverse()
    {
        group5.SetTrigger("Reverse");
    }

    /// <summary>
    /// Called through a delayed Invoke, so GotoState's CancelInvoke drops it if the state changes
    /// within 0.25 s.
    /// </summary>
    private void EnableAnimEvents()
    {
        isAnimatingGooLine = true;
        CheckTableRenderers();
    }
    private void DisableAnimEvents()
    {
        isAnimatingGooLine = false;
    }


    /// <summary>
    /// Runs when the catch-up tween completes. It starts four linear tweens from volumePercent to 1
    /// over pumpTime - 0.2 s. The volume tween uses "downAmount", so it writes volumePercent on
    /// each update, and ClickedClosed, ClickedUp and PumpToClosed read that value to see how far
    /// the pump got.
    /// </summary>
    private void BeginPumpDown()
    {
        // isInComplexTransition is already false when this fires, because the combined transitions
        // clear it before returning, so transitions reopen as filling starts.
        if (!isInComplexTransition)
            EnableTransitions();

        animString = "timeDowm";
        twoPostAnim.SetFloat(animString, volumePercent);
        twoPostAnim.SetTrigger("GotoDowm");
        hoseString = "TimeDown";
        hoseAnim.SetFloat(hoseString, 0f);
        hoseAnim.SetTrigger("GotoDown");

        volumeString = "downAmount";
        volumeAnim.SetFloat(volumeString, 0f);
        volumeAnim.SetTrigger("gotoDown");
        iTween.ValueTo(gameObject, iTween.Hash("name", "animvolume", "from", volumePercent, "to", 1f, "time",
            pumpTime - 0.2f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateVolumeAnim", "oncomplete", "FinalizePump"));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", volumePercent, "to", 1f, "time",
            pumpTime - 0.2f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCurrentAnim", "onupdatetarget", gameObject));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", volumePercent, "to", 1f, "time",
            pumpTime - 0.2f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHoseAnim"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", volumePercent, "to", 1f, "time",
            pumpTime - 0.2f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateTableAnim"));


        // The hose material moves at 0.3 while filling; a barrel already over 0.99 full keeps the
        // hose and pistons still.
        hoseMaterial.SetFloat("_Speed", .3f);
        if (volumePercent > 0.99f)
        {
            pistonAnimator.SetFloat(pistonString, 0f);
            hoseMaterial.SetFloat("_Speed", 0f);
        }

    }

    /// <summary>
    /// Runs when the fill tween completes. It switches the volume animator to its finish clip,
    /// which no longer updates volumePercent, and plays it for 0.5 s before HideVolume. Both blend
    /// shapes relax to 0 over 0.2 s.
    /// </summary>
    private void FinalizePump()
    {
        DisableAnimEvents();
        volumeString = "finishAmount";
        volumeAnim.SetFloat(volumeString, 0f);
        volumeAnim.SetTrigger("gotoFinish");
        iTween.ValueTo(gameObject, iTween.Hash("name", "animvolume", "from", volumePercent, "to", 1f, "time",
            0.5f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateVolumeAnim", "oncomplete", "HideVolume"));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 0, "time", 0.2f, "onupdate", "UpdateBlendshapeUp"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 0, "time", 0.2f, "onupdate", "UpdateBlendshapeDown"));
    }

    /// <summary>
    /// The volume mesh stays hidden until RefillBarrel turns it on during ClosedToOpen.
    /// </summary>
    private void HideVolume()
    {
        volumeBlend.enabled = false;
        pistonAnimator.SetFloat(pistonString, 0f);
        hoseMaterial.SetFloat("_Speed", 0f);
    }
    #endregion


    #region down-up anims
    private void ClosedToOpen()
    {
        ClosedToOpen(openToClosedTime * 1.5f);
    }
    private void ClosedToOpen(float transitionTime)
    {
        ableToTransition = false;

        animString = "timeClose";
        // Starts the close clip at its end and tweens it back to 0.
        twoPostAnim.SetFloat(animString, 1f);
        twoPostAnim.SetTrigger("GotoClose");

        hoseString = "TimeClose";
        hoseAnim.SetFloat(hoseString, 1f);
        hoseAnim.SetTrigger("GotoClose");

        // Also works in thirds. With transitionTime 3 s (openToClosedTime 2) and portion 1 s, the
        // barrel un-dissolves 0–1 s, slides to z -10 over 1.5–2.0 s and shrinks to zero over
        // 2.0–2.25 s. It is refilled at 2.0 s and slides back and regrows from 2.5 s. The plug
        // animates in over 2–3 s and dissolves out from 3 s.
        float portion = transitionTime / 3f;

        UpdatePlugBlend(1f);

        iTween.ValueTo(gameObject, iTween.Hash("name", "animbarrel", "from", 1f, "to", 0f, "time", portion, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateBarrelDissolve", "onupdatetarget", gameObject));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 1f, "to", 0f, "time",
            transitionTime, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCurrentAnim", "onupdatetarget", gameObject));
        group4.SetTrigger("GotoUp");
        Invoke("Group4ReverseUp", transitionTime * 0.7f);
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 1f, "to", 0f, "time",
            transitionTime, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHoseAnim"));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 0, "time", transitionTime * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeUp"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 50, "time", transitionTime * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeDown"));

        // The down shape rises to 50 over the first 20% and falls back to 0 at 41%, the moment the
        // exhaust burst plays.
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", 50, "to", 0, "time", transitionTime * 0.075f, "delay", transitionTime*0.41f, "onupdate", "UpdateBlendshapeDown"));

        iTween.MoveTo(barrel.gameObject, iTween.Hash("name", "barrelmove", "z", -10f, "time", portion / 2f, "delay", portion + portion / 2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
        iTween.ScaleTo(barrel.gameObject, iTween.Hash("name", "barrelscale", "scale", new Vector3(0,0,0), "time", portion / 4f, "delay", portion + portion +0f, "easetype", iTween.EaseType.easeInQuad));

        // The refill lands at two portions, as the barrel starts shrinking, so the volume resets
        // while it is out of view.
        Invoke("RefillBarrel", portion + portion / 2f + portion / 2f);

        iTween.MoveTo(barrel.gameObject, iTween.Hash("name", "barrelmove", "z", barrelStartPos.z, "time", portion / 2f, "delay", transitionTime - portion / 2, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(barrel.gameObject, iTween.Hash("name", "barrelscale", "scale", barrelStartScale, "time", portion / 4f, "delay", transitionTime - portion / 2, "easetype", iTween.EaseType.easeOutQuad));

        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 0, "to", 1, "time", portion, "delay", transitionTime - portion, "onupdate", "UpdatePlugAnim"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animplug", "from", 0, "to", 1, "time", portion * 0.5, "delay", transitionTime, "onupdate", "UpdatePlugDissolveOut"));

        // The exhaust burst lasts 0.25 s.
        Invoke("PlayExhaust", transitionTime * 0.41f);
        Invoke("StopExhaust", transitionTime * 0.41f + 0.25f);

        if (!isInComplexTransition)
            Invoke("EnableTransitions", transitionTime);
    }

    private void PlayExhaust()
    {
        exhaustParticles.Play();
    }
    private void StopExhaust()
    {
        exhaustParticles.Stop();
    }

    private void PumpToClosed()
    {
        PumpToClosed(pumpToClosedTime);
    }
    private void PumpToClosed(float transitionTime)
    {
        ableToTransition = false;

        DisableAnimEvents();
        // The whole lowering scales by the fill reached. With pumpToClosedTime 5 and volumePercent
        // 0.6, the two-post and hose tweens run 3 s after stateTransitionDelay, and groups 3, 4, 6
        // and 7 reverse at 2.25 s. Particles stop and transitions reopen at 3 s. With fill 0, all
        // of these take zero time.
        float portion = volumePercent;

        animString = "timeDowm";
        twoPostAnim.SetFloat(animString, portion);
        twoPostAnim.SetTrigger("GotoDowm");
        hoseString = "TimeUp";
        hoseAnim.SetFloat(hoseString, 1f - portion);
        hoseAnim.SetTrigger("GotoUp");

        // For a pump stopped between 0.02 and 0.98 fill, groups 1, 2 and 5 are reversed now
        // instead of by ClosedToPump's scheduled reversals. PumpToOpen schedules its Invokes after
        // calling this, so they survive.
        if(portion > 0.02f && portion < 0.98)
        {
            // reset the anims before an abrupt transition
            CancelInvoke();
            Group1Reverse();
            Group2Reverse();
            Group5Reverse();
        }

        // The airline shows while the pump lowers and HideAirline hides it when the two-post tween
        // completes.
        airlineMaterial.SetFloat("_AlphaMult", 1f);
        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", portion, "to", 0f, "time",
            transitionTime * portion, "delay", stateTransitionDelay, "easetype", iTween.EaseType.linear, "onupdate", "UpdateCurrentAnim", "onupdatetarget", gameObject, "oncomplete", "HideAirline"));

        group3.SetTrigger("Forward");
        Invoke("Group3Reverse", transitionTime * portion * 0.75f);

        group4.SetTrigger("GotoUp");
        Invoke("Group4ReverseUp", transitionTime * portion * 0.75f);

        group6.SetTrigger("Forward");
        Invoke("Group6Reverse", transitionTime * portion * 0.75f);
        group7.SetTrigger("Forward");
        Invoke("Group7Reverse", transitionTime * portion * 0.75f);

        iTween.ValueTo(gameObject, iTween.Hash("name", "animtwopost", "from", 1f - portion, "to", 1f, "time",
            transitionTime * portion, "delay", stateTransitionDelay, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHoseAnim"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendUpIndex), "to", 0, "time", portion * transitionTime * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeUp"));
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", blendMesh.GetBlendShapeWeight(blendDownIndex), "to", 100, "time", portion * transitionTime * 0.2f, "delay", 0, "onupdate", "UpdateBlendshapeDown"));

        drumFillParticles.Play();
        Invoke("StopDrumParticles", transitionTime * portion);
        // Calls UpdateBarrelFillParticles on each update for the lowering time, so the emitter
        // follows the moving plate.
        iTween.ValueTo(gameObject, iTween.Hash("name", "animblend", "from", 0, "to", 1, "time", portion * transitionTime, "delay", 0, "onupdate", "UpdateBarrelFillParticles"));

        airParticles.Play();
        airParticles2.Play();
        Invoke("StopAirParticles", transitionTime * portion);

        if (!isInComplexTransition)
            Invoke("EnableTransitions", transitionTime * portion);

        hoseMaterial.SetFloat("_Speed", 0f);
    }

    private void Group3Reverse()
    {
        group3.SetTrigger("Reverse");
    }
    private void Group6Reverse()
    {
        group6.SetTrigger("Reverse");
    }
    private void Group7Reverse()
    {
        group7.SetTrigger("Reverse");
    }

    private void StopAirParticles()
    {
        airParticles.Stop();
        airParticles2.Stop();
    }
    private void StopDrumParticles()
    {
        drumFillParticles.Stop();
    }

    private void HideAirline()
    {
        airlineMaterial.SetFloat("_AlphaMult", 0f);
    }

    private void PumpToOpen()
    {
        PumpToOpen(pumpToOpenTime);
    }
    private void PumpToOpen(float transitionTime)
    {
        // Lowers the pump with a fixed 3 s PumpToClosed and starts ClosedToOpen after 3 s.
        // Transitions stay blocked until 3 s plus the ClosedToOpen duration, openToClosedTime *
        // 1.5.
        DisableAnimEvents();

        ableToTransition = false;
        isInComplexTransition = true;


        PumpToClosed(3f);
        Invoke("DelayGotoOpen", 3f);

        Invoke("EnableTransitions", 3f + (openToClosedTime * 1.5f));

        isInComplexTransition = false;

        hoseMaterial.SetFloat("_Speed", 0f);
    }

    private void DelayGotoOpen()
    {
        ClosedToOpen();
    }
    #endregion


    /// <summary>
    /// Shows the volume mesh again, rewinds it to the start clip and zeroes volumePercent. This
    /// lets a later ClickedClosed past the full-barrel guard and gives the next ClosedToPump its
    /// full duration.
    /// </summary>
    private void RefillBarrel()
    {
        volumeBlend.enabled = true;
        volumeString = "startAmount";
        volumeAnim.SetFloat(volumeString, 0f);
        volumeAnim.SetTrigger("gotoStart");
        volumePercent = 0f;
    }

    #region update functions
    /// <summary>
    /// Writes whichever parameter animString names when the callback runs, not the one in use when
    /// the tween started.
    /// </summary>
    private void UpdateCurrentAnim(float percent)
    {
        twoPostAnim.SetFloat(animString, percent);

        if (animString == "timeDowm")
            twoPostAnim.SetFloat("timeDowm", percent);
    }

    /// <summary>
    /// Only the downAmount clip feeds volumePercent; startAmount and finishAmount tweens leave the
    /// recorded fill alone.
    /// </summary>
    private void UpdateVolumeAnim(float percent)
    {
        volumeAnim.SetFloat(volumeString, percent);
        if (volumeString == "downAmount")
            volumePercent = percent;
    }

    private void UpdateBarrelDissolve(float percent)
    {
        barrelOpaqueMat.SetFloat("_Dissolve_Amount", percent);
    }

    private void UpdateBlendshapeUp(float percent)
    {
        blendMesh.SetBlendShapeWeight(blendUpIndex, percent);
    }
    private void UpdateBlendshapeDown(float percent)
    {
        blendMesh.SetBlendShapeWeight(blendDownIndex, percent);
    }

    private void UpdatePlugAnim(float percent)
    {
        plugAnim.SetFloat(plugString, percent);
    }
    private void UpdatePlugBlend(float percent)
    {
        // Tween values 0–1 become blend weights 0–100.
        plugBlend.SetBlendShapeWeight(0, percent*100f);
    }
    private void UpdateDobDissolve(float percent)
    {
        // 0–1 maps to a cutoff from -1 to -0.9.
        dobDissolve.SetFloat("_xCutoff", Mathf.Lerp(-1f, -0.9f, percent));
    }

    private void UpdatePlugDissolveOut(float percent)
    {
        plugDissolve.SetFloat("_yCutoff", Mathf.Lerp(2.1f, 2.9f, percent));
    }
    /// <summary>
    /// Tweened from 1 to 0 in OpenToClosed, so the cutoff falls from 2.9 to 1.7;
    /// UpdatePlugDissolveOut raises it from 2.1 to 2.9 in ClosedToOpen.
    /// </summary>
    private void UpdatePlugDissolveIn(float percent)
    {
        plugDissolve.SetFloat("_yCutoff", Mathf.Lerp(1.7f, 2.9f, percent));
    }
    private void NegatePlugDissolve()
    {
        // Runs when the plug animation ends and puts the cutoff at -10, far outside both tweened
        // ranges.
        plugDissolve.SetFloat("_yCutoff", -10f);
    }
    #endregion


    #region speed control for pumping

    public void StopPump()
    {
        // Pauses the value tweens, which all run on this GameObject, and stops the hose and
        // pistons. Invoke timers keep running, and isPumpStopped lets GotoState or ClickedDown
        // continue from the pause.
        isPumpStopped = true;

        iTween.Pause(gameObject);

        hoseMaterial.SetFloat("_Speed", 0f);
        pistonAnimator.SetFloat(pistonString, 0f);
    }
    private void PumpToPump()
    {
        // Restores the hose speed 0.3 and piston speed 1 that BeginPumpDown and ClosedToPump set.
        iTween.Resume(gameObject);

        isPumpStopped = false;

        hoseMaterial.SetFloat("_Speed", 0.3f);
        pistonAnimator.SetFloat(pistonString, 1f);
    }
    #endregion

    private void UpdateHoseAnim(float percent)
    {
        hoseAnim.SetFloat(hoseString, percent);
    }

    private void UpdateTableAnim(float percent)
    {
        tableAnim.SetFloat(tableString, percent);
    }

    private void CheckTableRenderers()
    {
        // Needs AnimEventTest's instance to exist when EnableAnimEvents runs.
        AnimEventTest.instance.DisableMesh();
        AnimEventTest.instance.DisableMesh2();
    }

    public void ToggleInfo()
    {
        if (isInfoShowing == false)
        {
            isInfoShowing = true;
        }

        else
        {
            isInfoShowing = false;
        }
    }

    public void ShowMenu()
    {
        isMenuShowing = !isMenuShowing;
        // Flips the flag, then shows the menu or hides it at once to match.
        if (isMenuShowing) MainMenuUI.instance.ShowMenu(); else MainMenuUI.instance.HideMenuInstant();
    }

    private void UpdateBarrelFillParticles()
    {
        // Puts the emitter 10% of the way from bottomOfPlate toward topOfProduct and sets its
        // shape's z scale to the gap between them. With plate y 2 and product top y 1, the emitter
        // sits at y 1.9 and scale.z is 1. The gap is plate minus product, so it is negative if the
        // product top is higher than the plate.
        float particleOffset = bottomOfPlate.position.y - topOfProduct.position.y;

        Vector3 move = drumFillParticles.transform.position;
        move.y = Mathf.Lerp(bottomOfPlate.position.y, topOfProduct.position.y, 0.1f);
        drumFillParticles.transform.position = move;

        Vector3 scale = drumFillShape.scale;
        scale.z = particleOffset;
        drumFillShape.scale = scale;
    }
}
