/*
 * Caches the attached BoxCollider and creates an empty mesh and vertex list at start, and each
 * frame returns early while isBusy is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionTest : MonoBehaviour
{
    private BoxCollider myBox;
    private Mesh newMesh;
    private List<Vector3> verts;
    private bool isBusy;

    void Start()
    {
        myBox = GetComponent<BoxCollider>();
        newMesh = new Mesh();
        verts = new List<Vector3>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isBusy)
            return;
    }
}
