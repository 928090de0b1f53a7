/*
 * Drives a clump dissolve and reform effect by tweening two float properties on the clump's
 * material with iTween, and by switching a pool particle system between a rising configuration and
 * a falling one. In the rising configuration gravity is zero, noise is on and the up-wind object
 * is active. In the falling configuration gravity is 0.05, noise is off and the fall-wind object
 * is active. TriggerDissolveEvent starts the diaphragm's airflow line, resets shader and pool,
 * then runs the dissolve and emission tweens and a timed burst of the main particles. CreateClump
 * runs the reform path, and Update keeps the shader's dissolve point on the dissolvePos transform.
 * Start caches the material and particle modules, so it has to run before either event fires.
 */
using UnityEngine;

public class Declumper : MonoBehaviour
{
    /// <summary>
    /// Overwritten by every Awake, so with several instances the one that woke last is the one
    /// other scripts reach.
    /// </summary>
    public static Declumper instance;

    [SerializeField]
    private MeshRenderer clump;
    private Material clumpMat;
    [SerializeField]
    private ParticleSystem dissolveMainParticles;
    [SerializeField]
    private ParticleSystem dissolvePoolParticles;
    /// <summary>
    /// Particle module structs forward their setters to the live system, so writing to these cached
    /// copies changes the running particles.
    /// </summary>
    private ParticleSystem.EmissionModule poolEmission;
    [SerializeField]
    private float poolEmitMax;
    [SerializeField]
    private string colorValueName;
    Color c;
    ParticleSystemRenderer rend;
    /// <summary>
    /// Instance material of the pool renderer, whose colour alpha SetPoolParticleVisibility
    /// rewrites.
    /// </summary>
    Material mat;
    [SerializeField]
    private GameObject dissolveUpWind;
    [SerializeField]
    private GameObject dissolveFallWind;
    private ParticleSystem.MainModule dissolvePoolMain;
    private ParticleSystem.NoiseModule dissolvePoolNoise;

    /// <summary>
    /// Shader float tweened from 0 to 1 by the dissolve event.
    /// </summary>
    private string clumpMatDissolveString = "_Opacity_Driver";
    /// <summary>
    /// Shader float tweened from 0 to 1 by CreateClump.
    /// </summary>
    private string clumpMatReformString = "_WorldY";

    [SerializeField]
    private DiaphramParticleHandler airlineDiaphragm;

    [SerializeField]
    private Transform dissolvePos;
    private Vector3 oldPos;
    private Vector3 newPos;
    /// <summary>
    /// Only x, y and z are written, so w stays 0 in every vector sent to the shader.
    /// </summary>
    private Vector4 dissolveVector4 = Vector4.zero;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material returns a per-renderer instance, so the shader writes below affect
        // only this clump.
        clumpMat = clump.material;
        poolEmission = dissolvePoolParticles.emission;
        rend = dissolvePoolParticles.GetComponent<ParticleSystemRenderer>();
        mat = rend.material;
        dissolvePoolMain = dissolvePoolParticles.main;
        dissolvePoolNoise = dissolvePoolParticles.noise;
    }

    // Update is called once per frame
    void Update()
    {
        // Keeping the previous frame's position means the vector is sent only on frames where
        // dissolvePos moved. On the first frame the comparison is against the zero default, so it
        // is sent unless the point sits at the origin.
        oldPos = newPos;
        newPos = dissolvePos.position;

        if (oldPos != newPos)
        {
            dissolveVector4.x = dissolvePos.position.x;
            dissolveVector4.y = dissolvePos.position.y;
            dissolveVector4.z = dissolvePos.position.z;

            clumpMat.SetVector("_DissolvePoint", dissolveVector4);
        }
    }

    /// <summary>
    /// Timeline from the call: clump dissolve runs 0 to 4 s, pool emission ramps 0.75 to 4.25 s,
    /// and the main particles emit from 0.5 s to 2 s.
    /// </summary>
    public void TriggerDissolveEvent()
    {
        airlineDiaphragm.StartAirflowLineToClump();

        ResetClumpShader();
        ResetPoolParticles();

        dissolvePoolParticles.Play();
        SetPoolParticleVisibility(1f);

        poolEmission.enabled = true;

        // The name "clumpdissolve" lets SetPoolParticleVisibility stop this tween by name.
        // UpdateClumpDissolve receives the linear value each frame.
        iTween.ValueTo(gameObject, iTween.Hash("name", "clumpdissolve", "from", 0f, "to", 1f, "time", 4f, "easetype", iTween.EaseType.linear, 
            "onupdate", "UpdateClumpDissolve", "onupdatetarget", gameObject));
        // The tween rises from 0 to 1, and UpdatePoolEmission turns that value into a rate between
        // 0 and poolEmitMax.
        iTween.ValueTo(gameObject, iTween.Hash("name", "poolemit", "from", 0f, "to", 1f, "time", 3.5f, "delay", .75f, "easetype", iTween.EaseType.linear, 
            "onupdate", "UpdatePoolEmission", "onupdatetarget", gameObject));

        // Invoke looks methods up by string, so renaming StartParticles or StopParticles breaks
        // these calls silently.
        Invoke("StartParticles", .5f);
        Invoke("StopParticles", 2f);
    }

    private void StartParticles()
    {
        dissolveMainParticles.Play();
    }

    private void StopParticles()
    {
        dissolveMainParticles.Stop();
    }

    private void UpdateClumpDissolve(float amount)
    {
        clumpMat.SetFloat(clumpMatDissolveString, amount);
    }

    private void UpdateClumpReform(float percent)
    {
        clumpMat.SetFloat(clumpMatReformString, percent);
    }

    private void UpdatePoolEmission(float percent)
    {
        // With poolEmitMax 500 and percent 0.4 the pool emits 200 particles per second.
        poolEmission.rateOverTime = Mathf.Lerp(0f, poolEmitMax, percent);
    }

    /// <summary>
    /// A value below 0.1 counts as hidden. It stops both named tweens so they cannot raise emission
    /// again, zeroes and disables emission and stops the system. The alpha is written from percent
    /// in every case.
    /// </summary>
    public void SetPoolParticleVisibility(float percent)
    {
        if (percent < .1f)
        {
            iTween.StopByName("clumpdissolve");
            iTween.StopByName("poolemit");

            poolEmission.rateOverTime = 0f;
            poolEmission.enabled = false;
            dissolvePoolParticles.Stop();
        }

        c = mat.GetColor(colorValueName);
        c.a = percent;
        mat.SetColor(colorValueName, c);
    }

    /// <summary>
    /// Puts the pool into the rising configuration with emission enabled at rate zero, so the
    /// emission tween controls how many particles appear.
    /// </summary>
    private void ResetPoolParticles()
    {
        poolEmission.rateOverTime = 0f;
        poolEmission.enabled = true;
        dissolvePoolParticles.Play();
        dissolvePoolMain.gravityModifier = 0f;
        dissolvePoolNoise.enabled = true;
        dissolveUpWind.SetActive(true);
        dissolveFallWind.SetActive(false);
    }

    /// <summary>
    /// Sets both shader floats back to 0 and puts the pool into the rising configuration without
    /// touching emission.
    /// </summary>
    public void ResetClumpShader()
    {
        clumpMat.SetFloat(clumpMatDissolveString, 0f);
        clumpMat.SetFloat(clumpMatReformString, 0f);
        dissolvePoolMain.gravityModifier = 0f;
        dissolvePoolNoise.enabled = true;
        dissolveUpWind.SetActive(true);
        dissolveFallWind.SetActive(false);
    }

    /// <summary>
    /// With time 4 and delay 1, the pool switches to falling at 1 s, emission stops at 2 s, and the
    /// reform tween runs from 1 s to 5 s with ease-in. It shares the name "clumpdissolve", so a
    /// visibility below 0.1 also stops it.
    /// </summary>
    public void CreateClump(float time, float delay)
    {
        Invoke("ActivateClumpPoolForNewClump", delay);
        Invoke("StopEmittingPoolParticles", delay + time * .25f);
        iTween.ValueTo(gameObject, iTween.Hash("name", "clumpdissolve", "from", 0f, "to", 1f, "time", time, "delay", delay, "easetype", iTween.EaseType.easeInQuad,
            "onupdate", "UpdateClumpReform"));
    }

    /// <summary>
    /// Falling configuration: full visibility, a fixed rate of 1000 and gravity 0.05 with noise
    /// off.
    /// </summary>
    private void ActivateClumpPoolForNewClump()
    {
        SetPoolParticleVisibility(1f);
        poolEmission.rateOverTime = 1000f;
        poolEmission.enabled = true;
        dissolvePoolParticles.Play();
        dissolvePoolMain.gravityModifier = .05f;
        dissolvePoolNoise.enabled = false;
        dissolveUpWind.SetActive(false);
        dissolveFallWind.SetActive(true);
    }

    private void StopEmittingPoolParticles()
    {
        // Stop with no arguments ends emission but lets live particles finish their lifetime.
        dissolvePoolParticles.Stop();
    }
}
