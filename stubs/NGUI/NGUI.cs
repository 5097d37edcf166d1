// Stand-in for the NGUI user-interface library: labels, sprites and textures hold their values (nothing is
// drawn), UICamera's touch state, UICenterOnChild centring a grid's child, and TweenScale/TweenPosition that
// really play from/to over their duration.
using UnityEngine;

public class UILabel : MonoBehaviour { public string text = ""; }

public class UISprite : MonoBehaviour
{
    public string spriteName;
    public Color color = Color.white;
}

public class UITexture : MonoBehaviour { public Texture2D mainTexture; }

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch { }
    public static bool isOverUI;
    public static MouseOrTouch currentTouch;
}

/// <summary>On the content (a grid) whose children are the items; its parent, the panel, has the centre at its origin.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;

    public void CenterOn(Transform target)
    {
        var p = transform.localPosition;
        p.x = -target.localPosition.x * transform.localScale.x;
        transform.localPosition = p;
        if (onCenter != null) onCenter(target.gameObject);
    }
}

/// <summary>Plays a factor 0..1 forward or back while enabled, and disables itself at the end.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public float factor;
    bool forward = true;

    public void ResetToBeginning()
    {
        factor = forward ? 0 : 1;
        Apply(factor);
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    void Play(bool isForward)
    {
        forward = isForward;
        enabled = true;
    }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float step = duration > 0 ? delta / duration : 1;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        Apply(factor);
        if (forward ? factor >= 1 : factor <= 0) enabled = false;
    }

    protected abstract void Apply(float f);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}
