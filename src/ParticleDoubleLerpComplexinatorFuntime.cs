/*
 * Drives one particle system from two moving transforms. The flow target's chosen axis sets
 * emitter shape position, shape scale and emission rate. The hide target's axis sets alpha on the
 * particle material and the trail material, scaled by flowAlphaMult. Work happens only on frames
 * where either value changed or after SetWorldSpeed raised forceUpdate. When FlowManagerBasic
 * reports no flow, or priming with isOffDuringPriming set, the system is stopped and nothing is
 * read. Start makes both materials fully transparent.
 */
using UnityEngine;

public class ParticleDoubleLerpComplexinatorFuntime : MonoBehaviour
{
    [SerializeField]
    private Transform flowTarget;
    [SerializeField]
    private MotionAxis flowAxis;
    [SerializeField]
    private float flowValueMin;
    [SerializeField]
    private float flowValueMax;
    [SerializeField]
    private string colorValueName;
    [SerializeField]
    [Range(0f, 1f)]
    private float flowAlphaMult;
    private ParticleSystem parts;
    private ParticleSystem.MainModule main;
    private ParticleSystem.ShapeModule shape;
    private ParticleSystem.EmissionModule emitter;

    private float flowOldValue;
    private float flowCurrentValue;
    private float flowPercent;

    [SerializeField]
    private Transform hideTarget;
    [SerializeField]
    private MotionAxis hideAxis;
    [SerializeField]
    private float hideValueMin;
    [SerializeField]
    private float hideValueMax;

    [SerializeField]
    private float minEmission;
    [SerializeField]
    private float maxEmission;

    [SerializeField]
    private Vector3 emitterPosMin;
    [SerializeField]
    private Vector3 emitterPosMax;

    [SerializeField]
    private Vector3 emitterScaleMin;
    [SerializeField]
    private Vector3 emitterScaleMax;

    private float hideOldValue;
    private float hideCurrentValue;
    private float hidePercent;

    Color c;
    ParticleSystemRenderer rend;
    Material mat;

    Color c2;
    Material mat2;

    /// <summary>
    /// Read from the static instance in Start, after every Awake has run. If no manager exists, the
    /// flow gating below is skipped.
    /// </summary>
    FlowManagerBasic manager;

    [SerializeField]
    private float totalWorldSpeed = 1f;

    [SerializeField]
    private bool isOffDuringPriming;

    private bool forceUpdate;

    // Start is called before the first frame update
    void Start()
    {
        parts = GetComponent<ParticleSystem>();
        main = parts.main;
        rend = GetComponent<ParticleSystemRenderer>();
        shape = parts.shape;
        emitter = parts.emission;
        mat = rend.material;
        // The trail material can be null, so each alpha write stops before touching it.
        mat2 = rend.trailMaterial;

        manager = FlowManagerBasic.instance;

        c = mat.GetColor(colorValueName);
        // Always 0, so the particles start invisible until the first update.
        c.a = 0f * flowAlphaMult;
        mat.SetColor(colorValueName, c);

        if (mat2 == null)
            return;

        c2 = mat2.GetColor(colorValueName);
        c2.a = c.a;
        mat2.SetColor(colorValueName, c2);
    }

    // Update is called once per frame
    void Update()
    {
        if (manager != null)
        {
            // Returning here leaves the last values in place. A target that moved during the pause
            // therefore triggers an update on the first flowing frame.
            if (!manager.isFlowing || (manager.isPriming && isOffDuringPriming) )
            {
                if (parts.isPlaying)
                    parts.Stop();
                return;
            }
        }

        flowOldValue = flowCurrentValue;
        hideOldValue = hideCurrentValue;
        if (flowAxis == MotionAxis.X)
            flowCurrentValue = flowTarget.localPosition.x;
        else if (flowAxis == MotionAxis.Y)
            flowCurrentValue = flowTarget.localPosition.y;
        else
            flowCurrentValue = flowTarget.localPosition.z;

        if (hideAxis == MotionAxis.X)
            hideCurrentValue = hideTarget.localPosition.x;
        else if (hideAxis == MotionAxis.Y)
            hideCurrentValue = hideTarget.localPosition.y;
        else
            hideCurrentValue = hideTarget.localPosition.z;

        // A move of either target, or a pending speed change, triggers a full recompute.
        if (flowOldValue != flowCurrentValue || hideOldValue != hideCurrentValue || forceUpdate)
        {
            if (!parts.isPlaying)
                parts.Play();

            // With min 0, max 2 and a value of 0.5, flowPercent is 0.25. Values past either end
            // clamp to 0 or 1.
            flowPercent = Mathf.InverseLerp(flowValueMin, flowValueMax, flowCurrentValue);
            hidePercent = Mathf.InverseLerp(hideValueMin, hideValueMax, hideCurrentValue);

            shape.position = Vector3.Lerp(emitterPosMin, emitterPosMax, flowPercent);
            shape.scale = Vector3.Lerp(emitterScaleMin, emitterScaleMax, flowPercent);

            emitter.rateOverTime = Mathf.Lerp(minEmission, maxEmission, flowPercent);
            // Unlike ParticleLerper, the speed here does not scale with the flow percent.
            main.simulationSpeed = totalWorldSpeed;

            c = mat.GetColor(colorValueName);
            c.a = hidePercent * flowAlphaMult;
            mat.SetColor(colorValueName, c);
            // Cleared before the trail check, so the early return below cannot leave the flag set.
            forceUpdate = false;

            if (mat2 == null)
                return;

            c2 = mat2.GetColor(colorValueName);
            c2.a = c.a;
            mat2.SetColor(colorValueName, c2);
        }
    }

    public void HideParticles()
    {
        c = mat.GetColor(colorValueName);
        // Writes the alpha from the last hide percent rather than zero, then stops emission.
        c.a = hidePercent * flowAlphaMult;
        mat.SetColor(colorValueName, c);
        parts.Stop();

        if (mat2 == null)
            return;

        c2 = mat2.GetColor(colorValueName);
        c2.a = c.a;
        mat2.SetColor(colorValueName, c2);
    }

    public void SetWorldSpeed(float newSpeed)
    {
        // forceUpdate makes the next flowing Update apply the new speed even if neither target
        // moved.
        forceUpdate = true;

        totalWorldSpeed = newSpeed;
    }
}
