/*
 * Maps one axis of a target's local position to a percent that sets both simulation speed and
 * material alpha of the attached particle system and its trail. FlowManagerBasic.SetWorldSpeed
 * calls SetWorldSpeed on each lerper, which stores the speed and raises forceUpdate so the next
 * flowing Update reapplies it without any movement. While the manager reports no flow, or priming
 * with isOffDuringPriming set, Update stops the system and returns. Start makes both materials
 * transparent.
 */
using UnityEngine;

public class ParticleLerper : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    [SerializeField]
    private MotionAxis axis;

    [SerializeField]
    private float valueMin;
    [SerializeField]
    private float valueMax;

    [SerializeField]
    private string colorValueName;

    private ParticleSystem parts;
    private ParticleSystem.MainModule main;

    private float oldValue;
    private float currentValue;
    private float percent;
    [SerializeField]
    [Range(0f, 1f)]
    private float alphaMultiplier;
    Color c;
    ParticleSystemRenderer rend;
    Material mat;
    Color c2;
    Material mat2;

    [SerializeField]
    private float totalWorldSpeed = 1f;

    /// <summary>
    /// Cached in Start. If it is null the flow gating is skipped and the particles follow the
    /// target alone.
    /// </summary>
    FlowManagerBasic manager;

    [SerializeField]
    private bool isOffDuringPriming;

    private bool forceUpdate;

    // Start is called before the first frame update
    void Start()
    {
        parts = GetComponent<ParticleSystem>();
        main = parts.main;
        rend = GetComponent<ParticleSystemRenderer>();
        mat = rend.material;
        mat2 = rend.trailMaterial;

        manager = FlowManagerBasic.instance;

        c = mat.GetColor(colorValueName);
        // Always 0, so nothing is visible before the first update.
        c.a = 0f * alphaMultiplier;
        mat.SetColor(colorValueName, c);

        if (mat2 == null)
            return;

        c2 = mat2.GetColor(colorValueName);
        c2.a = 0f * alphaMultiplier;
        mat2.SetColor(colorValueName, c2);
    }

    // Update is called once per frame
    void Update()
    {
        if (manager != null)
        {
            if (!manager.isFlowing || (manager.isPriming && isOffDuringPriming) )
            {
                if (parts.isPlaying)
                    parts.Stop();
                return;
            }
        }

        // Not updated while paused, so a target moved during the pause triggers an update once
        // flow resumes.
        oldValue = currentValue;
        if (axis == MotionAxis.X)
            currentValue = target.localPosition.x;
        else if (axis == MotionAxis.Y)
            currentValue = target.localPosition.y;
        else
            currentValue = target.localPosition.z;

        if (oldValue != currentValue || forceUpdate)
        {
            if (!parts.isPlaying)
                parts.Play();

            // Reads the same axis as currentValue. Values outside valueMin to valueMax clamp to 0
            // or 1.
            if (axis == MotionAxis.X)
                percent = Mathf.InverseLerp(valueMin, valueMax, target.localPosition.x);
            else if (axis == MotionAxis.Y)
                percent = Mathf.InverseLerp(valueMin, valueMax, target.localPosition.y);
            else
                percent = Mathf.InverseLerp(valueMin, valueMax, target.localPosition.z);

            // With percent 0.5 and world speed 2 the particles simulate at speed 1. At percent 0
            // the particles freeze as well as fade.
            main.simulationSpeed = percent * totalWorldSpeed;
            c = mat.GetColor(colorValueName);
            c.a = percent * alphaMultiplier;
            mat.SetColor(colorValueName, c);
            // Cleared before the trail check so the early return cannot leave it set.
            forceUpdate = false;

            if (mat2 == null)
                return;

            c2 = mat2.GetColor(colorValueName);
            c2.a = percent * alphaMultiplier;
            mat2.SetColor(colorValueName, c2);
        }
    }

    public void HideParticles()
    {
        c = mat.GetColor(colorValueName);
        // Reuses the last percent for alpha, then stops emission, leaving live particles visible
        // until they expire.
        c.a = percent * alphaMultiplier;
        mat.SetColor(colorValueName, c);
        parts.Stop();

        if (mat2 == null)
            return;

        c2 = mat2.GetColor(colorValueName);
        c2.a = percent * alphaMultiplier;
        mat2.SetColor(colorValueName, c2);
    }

    public void SetWorldSpeed(float newSpeed)
    {
        forceUpdate = true;

        totalWorldSpeed = newSpeed;
    }
}
