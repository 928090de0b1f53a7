/*
 * Holds two materials and a physic material assigned in the inspector.
 */
using UnityEngine;

public class ObjectHelper : MonoBehaviour
{
    [SerializeField] Material replaceAllWithMaterial;
    [SerializeField] Material selectionMaterial;
    [SerializeField] PhysicMaterial physMaterial;
}
