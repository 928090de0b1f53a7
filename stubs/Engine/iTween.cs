// Stand-in of iTween, the tweening plug-in (not on this machine), written for this project from
// its callers: ValueTo, MoveTo and ScaleTo with the Hash keys the scripts pass, the easings they
// name, Stop, StopByName, Pause and Resume. Each tween is an iTween component on its target that
// waits out its delay, then advances every frame in Update over Time.deltaTime, and calls its
// onupdate and oncomplete methods by name through SendMessage.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>The easings the scripts name, plus easeOutExpo, the curve a tween without an easetype runs.</summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutCubic, easeInExpo, easeOutExpo, easeOutBack }

    enum Kind { Value, Move, Scale }

    Kind kind;
    Hashtable args;
    string tweenName;
    float duration = 1f, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    bool begun, finished;
    float fromValue, toValue;
    Vector3 fromVector, toVector;

    /// <summary>Pairs the arguments up as key, value, key, value ...</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Tweens a number from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
    /// <summary>Moves the target to "position", or its "z" to the value given; local with "islocal".</summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
    /// <summary>Scales the target's localScale to "scale".</summary>
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

    /// <summary>Stops every tween.</summary>
    public static void Stop() { foreach (iTween t in All()) t.End(); }
    /// <summary>Stops the tweens that carry this "name".</summary>
    public static void StopByName(string name) { foreach (iTween t in All().Where(t => t.tweenName == name)) t.End(); }
    /// <summary>Holds the tweens of this object where they are, delay included.</summary>
    public static void Pause(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.enabled = false; }
    /// <summary>Lets the paused tweens of this object go on.</summary>
    public static void Resume(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.enabled = true; }

    static iTween[] All()
    {
        return Engine.SceneObjects().SelectMany(g => g.GetComponents<iTween>()).Where(t => !t.finished).ToArray();
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.tweenName = args["name"] as string;
        if (args.ContainsKey("time")) t.duration = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("easetype")) t.ease = (EaseType)args["easetype"];
        if (kind == Kind.Value)
        {
            t.fromValue = Convert.ToSingle(args["from"]);
            t.toValue = Convert.ToSingle(args["to"]);
        }
    }

    void Update()
    {
        if (finished) return;
        float dt = Time.deltaTime;
        if (!begun)
        {
            delay -= dt;
            if (delay > 0f) return;
            begun = true;
            Begin();
            elapsed = -delay;
        }
        else elapsed += dt;

        float p = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
        Apply(Ease(ease, p));
        if (finished) return;
        if (p >= 1f)
        {
            End();
            string complete = args["oncomplete"] as string;
            if (complete != null)
            {
                GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
                if (receiver != null) receiver.SendMessage(complete, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // The starting point of a move or scale is where the object is when the delay is over.
    void Begin()
    {
        bool local = args["islocal"] is bool b && b;
        if (kind == Kind.Move)
        {
            fromVector = local ? transform.localPosition : transform.position;
            toVector = args.ContainsKey("position") ? (Vector3)args["position"] : fromVector;
            if (args.ContainsKey("z")) toVector.z = Convert.ToSingle(args["z"]);
        }
        else if (kind == Kind.Scale)
        {
            fromVector = transform.localScale;
            toVector = (Vector3)args["scale"];
        }
    }

    void Apply(float e)
    {
        if (kind == Kind.Value)
        {
            string update = args["onupdate"] as string;
            GameObject receiver = args["onupdatetarget"] as GameObject ?? gameObject;
            if (update != null && receiver != null)
                receiver.SendMessage(update, fromValue + (toValue - fromValue) * e, SendMessageOptions.DontRequireReceiver);
            return;
        }
        Vector3 v = fromVector + (toVector - fromVector) * e;
        if (kind == Kind.Scale) transform.localScale = v;
        else if (args["islocal"] is bool b && b) transform.localPosition = v;
        else transform.position = v;
    }

    void End()
    {
        finished = true;
        Destroy(this);
    }

    // Each curve maps the share of time gone (0..1) to the share of the way gone, 0 at 0 and 1 at 1.
    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutBack:
                {
                    const float s = 1.70158f;
                    float u = t - 1f;
                    return 1f + (s + 1f) * u * u * u + s * u * u;
                }
            default: return t;
        }
    }
}
