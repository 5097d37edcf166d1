// Stand-in for the iTween tweening library: MoveTo, ScaleTo and RotateTo driven by a hashtable of options,
// Stop and StopByName. Each running tween is an iTween component on the tweened object, advanced with scaled
// time in Update; at its end it removes itself and then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub has only five ease types, while iTween defines many more. A name outside these
    /// fails to parse in Launch here.
    /// </summary>
    public enum EaseType
    {
        linear, easeOutQuad, easeInExpo, easeOutExpo, easeOutElastic
    }

    enum Kind { Move, Scale, Rotate }

    Kind kind;
    string tweenName, onComplete;
    GameObject onCompleteTarget;
    float time = 1f, delay, elapsed;
    /// <summary>
    /// Without "easetype" this stub eases linearly. iTween itself defaults to easeOutExpo.
    /// </summary>
    EaseType ease = EaseType.linear;
    bool isLocal, begun;
    readonly float?[] goal = new float?[3];
    Vector3 from, to;

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, "position"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, "scale"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, "rotation"); }

    /// <summary>Removes every tween on the object.</summary>
    public static void Stop(GameObject target)
    {
        if (!target) return;
        foreach (var t in target.GetComponents<iTween>()) Destroy(t);
    }

    /// <summary>Removes the tweens with this "name" on any object.</summary>
    public static void StopByName(string name)
    {
        foreach (var go in EngineHost.allObjects)
            foreach (var t in go.GetComponents<iTween>())
                if (t.tweenName == name) Destroy(t);
    }

    // The options are read now: callers reuse and change their tables after the call.
    static void Launch(GameObject target, Hashtable args, Kind kind, string vectorKey)
    {
        if (!target) return;
        foreach (var old in target.GetComponents<iTween>())
            if (old.kind == kind) Destroy(old);
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        if (args.ContainsKey(vectorKey))
        {
            var v = (Vector3)args[vectorKey];
            t.goal[0] = v.x; t.goal[1] = v.y; t.goal[2] = v.z;
        }
        string[] axes = { "x", "y", "z" };
        for (int i = 0; i < 3; i++)
            if (args.ContainsKey(axes[i])) t.goal[i] = Convert.ToSingle(args[axes[i]]);
        if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("islocal")) t.isLocal = Convert.ToBoolean(args["islocal"]);
        if (args.ContainsKey("name")) t.tweenName = (string)args["name"];
        if (args.ContainsKey("oncomplete")) t.onComplete = (string)args["oncomplete"];
        t.onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
        if (args.ContainsKey("easetype"))
        {
            object e = args["easetype"];
            t.ease = e is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)e, true) : (EaseType)e;
        }
    }

    Vector3 Value
    {
        get
        {
            if (kind == Kind.Scale) return transform.localScale;
            if (kind == Kind.Move) return isLocal ? transform.localPosition : transform.position;
            return isLocal ? transform.localEulerAngles : transform.eulerAngles;
        }
        set
        {
            if (kind == Kind.Scale) transform.localScale = value;
            else if (kind == Kind.Move)
            {
                if (isLocal) transform.localPosition = value; else transform.position = value;
            }
            else if (isLocal) transform.localEulerAngles = value;
            else transform.rotation = Quaternion.Euler(value);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            from = to = Value;
            if (goal[0].HasValue) to.x = goal[0].Value;
            if (goal[1].HasValue) to.y = goal[1].Value;
            if (goal[2].HasValue) to.z = goal[2].Value;
        }
        float p = time <= 0 ? 1 : (elapsed - delay) / time;
        if (p < 1)
        {
            Value = from + (to - from) * Ease(ease, p);
            return;
        }
        Value = to;
        Destroy(this);
        if (onComplete != null && onCompleteTarget) onCompleteTarget.SendMessage(onComplete);
    }

    /// <summary>Eased progress for t in 0..1 (0 at the start, 1 at the end; elastic overshoots).</summary>
    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutQuad: return t * (2 - t);
            case EaseType.easeInExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return 1 - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutElastic:
                const float period = 0.3f;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * 2 * Math.PI / period) + 1);
            default: return t;
        }
    }
}
