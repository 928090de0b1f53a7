/*
 * Drives a particle emitter from a plunger's local z position. Each frame, the position is mapped
 * to a fraction from 0 to 1 between yMinPlunger and yMaxPlunger. That fraction interpolates the
 * shape position, shape scale and emission rate between their min and max values. When
 * shouldChangeColors is on, the tint switches between two colours whenever the direction of travel
 * reverses.
 */
using UnityEngine;

public class PlungerFlow_4Balls : MonoBehaviour
{
    [SerializeField] Transform plunger;
    [SerializeField] ParticleSystem poolToUse;
    /// <summary>
    /// These module structs write through to poolToUse, so setting their properties changes the
    /// live particle system.
    /// </summary>
    ParticleSystem.ShapeModule shape;
    ParticleSystem.EmissionModule emitter;

    [SerializeField] float yMinPlunger;
    [SerializeField] float yMaxPlunger;

    [SerializeField] Vector3 emitterPosMin;
    [SerializeField] Vector3 emitterPosMax;

    [SerializeField] Vector3 emitterScaleMin;
    [SerializeField] Vector3 emitterScaleMax;

    [SerializeField] float minEmission;
    [SerializeField] float maxEmission;

    float oldPercent, percent;

    bool isMovingToMax, wasMovingToMax;
    [SerializeField] bool shouldChangeColors;
    [SerializeField] Color movingToMaxColor;
    [SerializeField] Color movingToMinColor;

    ParticleSystemRenderer myRenderer;
    Material m;
    Color c;

    // Start is called before the first frame update
    void Start()
    {
        shape = poolToUse.shape;
        emitter = poolToUse.emission;

        //init color stuff
        myRenderer = poolToUse.GetComponent<ParticleSystemRenderer>();
        // Renderer.material gives this renderer its own instance, so the tint changes stay local.
        m = myRenderer.material;
        c = m.GetColor("_TintColor");
    }

    // Update is called once per frame
    void Update()
    {
        wasMovingToMax = isMovingToMax;

        oldPercent = percent;
        // z is the axis read, despite the field names. With min 0, max 1 and z 0.25, the emitter
        // sits a quarter of the way from emitterPosMin to emitterPosMax.
        percent = Mathf.InverseLerp(yMinPlunger, yMaxPlunger, plunger.localPosition.z);

        // A plunger that stands still counts as moving to min. So stopping after travel toward max
        // flips the colour to movingToMinColor.
        isMovingToMax = percent > oldPercent;

        shape.position = Vector3.Lerp(emitterPosMin, emitterPosMax, percent);
        shape.scale = Vector3.Lerp(emitterScaleMin, emitterScaleMax, percent);
        emitter.rateOverTime = Mathf.Lerp(minEmission, maxEmission, percent);

        if (!shouldChangeColors) return;
        // The colour is set only when the direction changes, not on every frame.
        if (isMovingToMax != wasMovingToMax)
        {

            if (isMovingToMax)
            {
                c = movingToMaxColor;
                m.SetColor("_TintColor", c);
            }
            else
            {
                c = movingToMinColor;
                m.SetColor("_TintColor", c);
            }
        }
    }
}
