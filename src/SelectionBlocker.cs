/*
 * Tells a tap from a drag: a mouse release that ends more than maxTapDistance pixels from where the
 * press began (a camera drag) is an invalid touch, so the part under it is not selected.
 */
using UnityEngine;

public class SelectionBlocker : MonoBehaviour
{
    public static SelectionBlocker instance;

    [SerializeField]
    private float maxTapDistance = 10f;

    private Vector3 pressPosition;

    public bool IsInvalidTouch
    {
        get
        {
            return Vector3.Distance(pressPosition, Input.mousePosition) > maxTapDistance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
        }
    }
}
