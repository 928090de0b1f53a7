/*
 * Holds a global world speed and pushes it to every ParticleLerper, to the simulation speed of
 * extra particle systems and to the animator's "speedParam" float. Other scripts reach it through
 * the static instance and read isFlowing, which is true for any speed above zero. isPriming is
 * always false here. ShowFlowControl shows the play or stop button depending on the current speed.
 */
using UnityEngine;

public class FlowManagerBasic : MonoBehaviour
{
    public static FlowManagerBasic instance;

    [SerializeField]
    private ParticleLerper[] lerpers;
    [SerializeField]
    private ParticleSystem[] extraParticles;
    private ParticleSystem.MainModule[] extraMains;

    [SerializeField]
    private Animator anim;

    /// <summary>
    /// Starts at 1, and Start lowers it to 0 only when extra particle systems are assigned.
    /// </summary>
    private float worldSpeed = 1.0f;
    public float WorldSpeed
    {
        get { return worldSpeed; }
    }
    public bool isFlowing
    {
        get { return worldSpeed > 0f; }
    }
    // The basic flow has no priming stage.
    public bool isPriming
    {
        get { return false; }
    }

    [SerializeField]
    private GameObject btnPlay;
    [SerializeField]
    private GameObject btnStop;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        extraMains = new ParticleSystem.MainModule[extraParticles.Length];
        // With an empty extras array SetWorldSpeed is not called, so the speed stays 1 and lerpers
        // keep their own default speed.
        if (extraMains.Length > 0)
        {
            for (int i = 0; i < extraMains.Length; i++)
            {
                // Null slots are skipped here and in SetWorldSpeed, so gaps in the array are
                // tolerated.
                if (extraParticles[i] != null)
                    extraMains[i] = extraParticles[i].main;
            }
            SetWorldSpeed(0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetWorldSpeed(float newSpeed)
    {
        worldSpeed = newSpeed;
        for (int i = 0; i < lerpers.Length; i++)
        {
            lerpers[i].SetWorldSpeed(worldSpeed);
        }

        // Covers calls that arrive before Start has built the array, using the same construction
        // as Start.
        if (extraMains == null)
        {
            extraMains = new ParticleSystem.MainModule[extraParticles.Length];
            if (extraMains.Length > 0)
            {
                for (int i = 0; i < extraMains.Length; i++)
                {
                    if (extraParticles[i] != null)
                        extraMains[i] = extraParticles[i].main;
                }
            }
        }
        for (int i = 0; i < extraMains.Length; i++)
        {
            if (extraParticles[i] != null)
                extraMains[i].simulationSpeed = worldSpeed;
        }

        anim.SetFloat("speedParam", worldSpeed);
    }

    public void ShowFlowControl(bool isVisible)
    {
        if (isVisible)
        {
            // The 0.5 threshold shows play at speed 0 and stop at speed 1. At exactly 0.5 neither
            // button shows.
            btnPlay.SetActive(worldSpeed < .5);
            btnStop.SetActive(worldSpeed > .5);
        }
        else
        {
            btnPlay.SetActive(false);
            btnStop.SetActive(false);
        }
    }
}
