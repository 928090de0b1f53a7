/*
 * Turns the local x of a moving target into a percent that sets emission rate, shape offset and
 * shape scale on every pooling particle system, mirrored on x for the left side. While
 * FlowManagerBasic reports flow and no priming, the same percent also sets the alpha of an airflow
 * line, which is the "_AlphaMult" float on the second material of each airline renderer. Tweens
 * started by StartAirflowLineToClump or FadeOutAirflowLine set a force flag that bypasses the
 * flow-state overrides and the skip for unchanged values until the tween completes. Entry and exit
 * valve logic opens and closes separate particle sets based on movement direction and the pool
 * percent. These methods read the position pair stored by UpdatePool, so they must run after it.
 */
using UnityEngine;

public class DiaphramParticleHandler : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] poolingSystems;
    private Transform[] poolingTransforms;
    private ParticleSystem.EmissionModule[] poolingEmitters;
    private ParticleSystem.ShapeModule[] poolingShapes;
    [SerializeField]
    private Vector3 minShapePos = new Vector3(-.1846f, .3022f, -.012f);
    [SerializeField]
    private Vector3 maxShapePos = new Vector3(-.155f, .3022f, -.012f);
    [SerializeField]
    private Vector3 minShapeScale = new Vector3(0.01f, 0.05f, 0.05f);
    [SerializeField]
    private Vector3 maxShapeScale = new Vector3(0.0396f, 0.1f, 0.1f);

    /// <summary>
    /// True when the latest move raised the percent. An equal percent, such as both positions
    /// clamped past poolXMax, counts as moving toward min.
    /// </summary>
    private bool isPoolMovingToMax;
    private float oldPoolPercent;
    private float poolPercent;
    [SerializeField]
    private Transform poolingTarget;
    private Vector3 oldLocPosPool;
    private Vector3 locPosPool;
    [SerializeField]
    private float poolXMin;
    /// <summary>
    /// poolXMid sets where particles start growing while the target moves toward max.
    /// </summary>
    [SerializeField]
    private float poolXMid;
    [SerializeField]
    private float poolXMax;
    [SerializeField]
    private bool isLeftSide;
    private Vector3 poolScale = Vector3.zero;

    [SerializeField]
    private ParticleSystem[] entrySystems;
    private ParticleSystem.EmissionModule[] entryEmitters;

    private Vector3 oldLocPosEntry;
    private Vector3 locPosEntry;
    /// <summary>
    /// These playing flags let Play and Stop be called once per state change rather than on every
    /// frame.
    /// </summary>
    private bool isEntryValveOpen;
    private bool entryParticlesPlaying;

    [SerializeField]
    private ParticleSystem[] exitSystems;
    private ParticleSystem.EmissionModule[] exitEmitters;

    private Vector3 oldLocPosExit;
    private Vector3 locPosExit;
    private bool isExitValveOpen;
    private bool exitParticlesPlaying;

    [SerializeField]
    private float minEmission;
    [SerializeField]
    private float maxEmission;

    [SerializeField]
    private string colorValueName;
    Color c;
    ParticleSystemRenderer rend;
    Material mat;

    [SerializeField]
    private bool startHidden;
    [SerializeField]
    private MeshRenderer[] airlineRenderers;
    Material[] airlineMaterials;
    private float oldPercent;
    /// <summary>
    /// Last alpha written to the airline, used for skipping unchanged values and as the start value
    /// of tweens.
    /// </summary>
    private float prevAirlinePercent;
    [SerializeField]
    private bool exponentialLerp;
    private float percent;

    private bool forceUpdateAirflowLine;

    // Start is called before the first frame update
    void Start()
    {
        poolingEmitters = new ParticleSystem.EmissionModule[poolingSystems.Length];
        poolingShapes = new ParticleSystem.ShapeModule[poolingSystems.Length];
        poolingTransforms = new Transform[poolingSystems.Length];
        for (int i = 0; i < poolingSystems.Length; i++)
        {
            poolingTransforms[i] = poolingSystems[i].transform;
            poolingEmitters[i] = poolingSystems[i].emission;
            poolingShapes[i] = poolingSystems[i].shape;
        }
        rend = poolingSystems[0].GetComponent<ParticleSystemRenderer>();
        mat = rend.material;

        airlineMaterials = new Material[airlineRenderers.Length];
        for (int i = 0; i < airlineRenderers.Length; i++)
        {
            // Each airline renderer needs at least two materials. Renderer.materials returns
            // instanced copies, so only this object's line is affected.
            airlineMaterials[i] = airlineRenderers[i].materials[1];
        }
        // Because prevAirlinePercent starts at 0, this call writes the materials only when the
        // flow-state rules raise the value to 1. Otherwise the unchanged-value check returns
        // early.
        UpdateAirflowLine(0);

        if (startHidden)
        {
            SetPoolParticleVisibility(0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePool();
    }

    private void UpdatePool()
    {
        oldLocPosPool = locPosPool;
        // The first frame compares against the zero vector, so the particles update unless the
        // target starts at the origin.
        locPosPool = poolingTarget.localPosition;

        if (oldLocPosPool != locPosPool)
        {
            // With min 0 and max 1, x moving from 0.3 to 0.4 gives 0.3 then 0.4, which counts as
            // moving toward max.
            oldPoolPercent = Mathf.InverseLerp(poolXMin, poolXMax, oldLocPosPool.x);
            poolPercent = Mathf.InverseLerp(poolXMin, poolXMax, locPosPool.x);

            if (poolPercent > oldPoolPercent)
            {
                isPoolMovingToMax = true;
            }
            else
            {
                isPoolMovingToMax = false;
            }

            UpdatePoolParticles();
        }
    }

    private void UpdatePoolParticles()
    {
        if (isPoolMovingToMax)
        {
            // With min 0, mid 0.4, max 1 and x 0.7: moving toward max gives (0.7-0.4)/0.6 = 0.5.
            // Moving back measures from 0.2 and gives 0.5/0.8 = 0.625, so the particles shrink
            // later on the return stroke.
            percent = Mathf.InverseLerp(poolXMid, poolXMax, locPosPool.x);
        }
        else
        {
            percent = Mathf.InverseLerp(Mathf.Lerp(poolXMin, poolXMid, .5f), poolXMax, locPosPool.x);
        }

        if (exponentialLerp)
            percent *= percent;

        for (int i = 0; i < poolingSystems.Length; i++)
        {
            poolingEmitters[i].rateOverTime = Mathf.Lerp(minEmission, maxEmission, percent);

            var newPos = Vector3.Lerp(minShapePos, maxShapePos, percent);
            if (isLeftSide)
                newPos.x *= -1;
            // The transform is set directly, not through the shape module, so the whole system
            // moves.
            poolingSystems[i].transform.localPosition = newPos;

            poolingShapes[i].scale = Vector3.Lerp(minShapeScale, maxShapeScale, percent);
        }

        //update the airflow
        if (FlowManagerBasic.instance != null && FlowManagerBasic.instance.isFlowing && !FlowManagerBasic.instance.isPriming)
        {
            float airflowPercent;
            // percent 0.5 gives 1, 0.6 gives 0.8 and 0.75 gives 0.5. The InverseLerp below maps
            // that to 1, 0.6 and 0, so the line shows only below percent 0.75 and only while
            // moving toward min.
            airflowPercent = 1f - ((percent - .5f) * 2f);
            if (isPoolMovingToMax)
                airflowPercent = 0f;

            airflowPercent = Mathf.InverseLerp(.5f, 1f, airflowPercent);

            UpdateAirflowLine(airflowPercent);

        }
    }

    private void UpdateEntry()
    {
        // Reuses the position pair stored by UpdatePool. Entry opens only while moving toward max
        // with poolPercent under 0.6.
        if (oldLocPosPool != locPosPool)
        {
            if (isPoolMovingToMax && poolPercent < .6f)
            {
                isEntryValveOpen = true;
            }
            else
            {
                isEntryValveOpen = false;
            }

            UpdateEntryParticles();
        }
    }

    private void UpdateEntryParticles()
    {
        if (isEntryValveOpen)
        {
            if (!entryParticlesPlaying)
            {
                for (int i = 0; i < entrySystems.Length; i++)
                {
                    entrySystems[i].Play();
                }
                entryParticlesPlaying = true;
            }
        }
        else
        {
            if (entryParticlesPlaying)
            {
                for (int i = 0; i < entrySystems.Length; i++)
                {
                    entrySystems[i].Stop();
                }
                entryParticlesPlaying = false;
            }
        }
    }

    private void UpdateExit()
    {
        if (oldLocPosPool != locPosPool)
        {
            // Exit opens only while moving toward min with poolPercent strictly between 0.2 and
            // 0.8.
            if (!isPoolMovingToMax && poolPercent > .2f && poolPercent < .8f)
            {
                isExitValveOpen = true;
            }
            else
            {
                isExitValveOpen = false;
            }

            UpdateExitParticles();
        }
    }

    private void UpdateExitParticles()
    {
        if (isExitValveOpen)
        {
            if (!exitParticlesPlaying)
            {
                for (int i = 0; i < exitSystems.Length; i++)
                {
                    exitSystems[i].Play();
                }
                exitParticlesPlaying = true;
            }
        }
        else
        {
            if (exitParticlesPlaying)
            {
                for (int i = 0; i < exitSystems.Length; i++)
                {
                    exitSystems[i].Stop();
                }
                exitParticlesPlaying = false;
            }
        }
    }

    public void StartAirflowLineToClump()
    {
        forceUpdateAirflowLine = true;

        // Raises the line from its last alpha to 1 in 0.25 s. The oncomplete callback clears the
        // force flag so flow-state rules apply again.
        iTween.ValueTo(gameObject, iTween.Hash("from", prevAirlinePercent, "to", 1f, "time", .25f, "delay", 0, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateAirflowLine",
            "oncomplete", "DisableAirflowForceUpdate"));
    }

    /// <summary>
    /// Same as the clump tween but fades to 0 over the caller's time after the caller's delay.
    /// </summary>
    public void FadeOutAirflowLine(float time, float delay)
    {
        forceUpdateAirflowLine = true;

        iTween.ValueTo(gameObject, iTween.Hash("from", prevAirlinePercent, "to", 0f, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateAirflowLine",
            "oncomplete", "DisableAirflowForceUpdate"));
    }

    /// <summary>
    /// Without force: when a flow manager exists, priming while not flowing gives 1, and not
    /// flowing gives 0. Otherwise the passed value is kept, and it is skipped when it equals the
    /// last written value. With force, every tween value is written as given.
    /// </summary>
    private void UpdateAirflowLine(float percent)
    {
        if (!forceUpdateAirflowLine)
        {
            if (FlowManagerBasic.instance != null)
            {
                if (!FlowManagerBasic.instance.isFlowing && FlowManagerBasic.instance.isPriming)
                    percent = 1f;
                else if (!FlowManagerBasic.instance.isFlowing)
                    percent = 0f;
            }

            if (percent == prevAirlinePercent)
                return;
        }

        for (int i = 0; i < airlineMaterials.Length; i++)
        {
            airlineMaterials[i].SetFloat("_AlphaMult", percent);
            // Assigned inside the loop, so with no airline renderers prevAirlinePercent keeps its
            // old value.
            prevAirlinePercent = percent;
        }
    }

    public void DisableAirflowForceUpdate()
    {
        forceUpdateAirflowLine = false;
    }

    public void SetPoolParticleVisibility(float percent)
    {
        // mat is set in Start, so calls that arrive before Start return without changing anything.
        if (mat == null)
        {
            return;
        }
        c = mat.GetColor(colorValueName);
        c.a = percent;
        mat.SetColor(colorValueName, c);
    }

    public void ForceHideAirLine()
    {
        // Writes 0 directly, ignoring flow state and the force flag, and resets prevAirlinePercent
        // so the next nonzero value is written.
        for (int i = 0; i < airlineMaterials.Length; i++)
        {
            airlineMaterials[i].SetFloat("_AlphaMult", 0f);
            prevAirlinePercent = 0f;
        }
    }
}
