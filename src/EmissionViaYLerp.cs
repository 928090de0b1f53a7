/*
 * Ties a particle system to a target's local height. The target's y between yMin and yMax sets the
 * simulation speed from 0 to 1 and the _TintColor alpha from 0 to 0.5. Work is done only on frames
 * where the height changed.
 */
using UnityEngine;

public class EmissionViaYLerp : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] float yMin, yMax;
    ParticleSystem parts;
    ParticleSystem.MainModule main;

    float oldY, currentY, percent;

    Color c;
    ParticleSystemRenderer rend;
    Material mat;

    // Start is called before the first frame update
    void Start()
    {
        parts = GetComponent<ParticleSystem>();
        main = parts.main;

        rend = GetComponent<ParticleSystemRenderer>();
        // Renderer.material gives this renderer its own material instance, so tint changes do not
        // reach other renderers.
        mat = rend.material;
    }

    // Update is called once per frame
    void Update()
    {
        oldY = currentY;
        currentY = target.localPosition.y;

        // currentY starts at 0, so a target resting at 0 is not applied until it moves.
        if(oldY != currentY)
        {
            // With yMin 0, yMax 2 and y 1.5, the result is 0.75, giving speed 0.75 and alpha
            // 0.375. Heights outside the range clamp to 0 or 1.
            percent = Mathf.InverseLerp(yMin, yMax, target.localPosition.y);
            main.simulationSpeed = percent;
            c = mat.GetColor("_TintColor");
            c.a = percent / 2;
            mat.SetColor("_TintColor", c);
        }
    }
}
