/*
 * Exposes public handlers that log a string with the current Time.time, or enable or disable one
 * of two mesh renderers. Each handler acts only while TwoPostAnimHandler.instance reports
 * IsAnimatingGooLine and does nothing otherwise. Awake publishes this component through the static
 * instance field, so the last one to wake is the one that field holds.
 */
using UnityEngine;

public class AnimEventTest : MonoBehaviour
{
    public static AnimEventTest instance;

    [SerializeField]
    private MeshRenderer mesh;
    [SerializeField]
    private MeshRenderer mesh2;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PrintEvent(string s)
    {
        // TwoPostAnimHandler.instance is read without a null check, so it must exist before any of
        // these handlers runs.
        if (TwoPostAnimHandler.instance.IsAnimatingGooLine)
        {
            Debug.Log("PrintEvent: " + s + " called at: " + Time.time.ToString());
        }
    }

    public void EnableMesh()
    {
        if (TwoPostAnimHandler.instance.IsAnimatingGooLine)
        {
            mesh.enabled = true;
        }
    }

    public void DisableMesh()
    {
        if (TwoPostAnimHandler.instance.IsAnimatingGooLine)
        {
            mesh.enabled = false;
        }
    }

    public void EnableMesh2()
    {
        if (TwoPostAnimHandler.instance.IsAnimatingGooLine)
        {
            mesh2.enabled = true;
        }
    }

    public void DisableMesh2()
    {
        if (TwoPostAnimHandler.instance.IsAnimatingGooLine)
        {
            mesh2.enabled = false;
        }
    }
}
