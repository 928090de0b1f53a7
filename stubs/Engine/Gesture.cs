// Stand-in of the Gesture plug-in's drag events (not on this machine), written for this project
// from its caller (LookViaMouseClick): static events for the start, each move and the end of a
// drag, raised from the stand-in's mouse input. The first subscriber makes one watcher object
// (kept across scene loads) whose Update follows the left mouse button.
using UnityEngine;

/// <summary>What a drag event tells: how far the pointer moved, in pixels, since the last event.</summary>
public class DragInfo
{
    public Vector2 delta { get; }
    public DragInfo(Vector2 delta) { this.delta = delta; }
}

public class Gesture : MonoBehaviour
{
    public delegate void DraggingHandler(DragInfo dragInfo);
    public delegate void DraggingStartHandler(DragInfo dragInfo);
    public delegate void DraggingEndHandler(DragInfo dragInfo);

    static DraggingHandler dragging;
    static DraggingStartHandler draggingStart;
    static DraggingEndHandler draggingEnd;
    static Gesture watcher;

    public static event DraggingHandler onDraggingE { add { Watch(); dragging += value; } remove { dragging -= value; } }
    public static event DraggingStartHandler onDraggingStartE { add { Watch(); draggingStart += value; } remove { draggingStart -= value; } }
    public static event DraggingEndHandler onDraggingEndE { add { Watch(); draggingEnd += value; } remove { draggingEnd -= value; } }

    static void Watch()
    {
        if (watcher != null) return;
        var go = new GameObject("Gesture");
        DontDestroyOnLoad(go);
        watcher = go.AddComponent<Gesture>();
    }

    bool pressed;
    Vector2 last;

    void Update()
    {
        Vector2 position = Input.mousePosition;
        if (!pressed)
        {
            if (!Input.GetMouseButton(0)) return;
            pressed = true;
            last = position;
            draggingStart?.Invoke(new DragInfo(Vector2.zero));
            return;
        }
        Vector2 delta = position - last;
        last = position;
        if (Input.GetMouseButton(0))
        {
            if (delta.x != 0f || delta.y != 0f) dragging?.Invoke(new DragInfo(delta));
            return;
        }
        pressed = false;
        draggingEnd?.Invoke(new DragInfo(delta));
    }
}
