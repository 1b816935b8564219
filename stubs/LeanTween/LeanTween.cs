// Stand-in for the LeanTween library: each tween moves its value from the start to the end over
// its time in the engine stand-in's simulated loop, with the easing it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only linear and easeInOutSine exist in this stub, and Advance gives a curve only to
/// easeInOutSine; LeanTween's own LeanTweenType has many more easings, such as easeOutQuad and
/// easeInOutQuad.
/// </summary>
public enum LeanTweenType { linear, easeInOutSine }

public class LTDescr
{
    internal float time, elapsed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> apply;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal UnityEngine.Object owner;
    internal float from, to = 1;
    public int id { get; internal set; }

    public LTDescr setEaseInOutSine() { ease = LeanTweenType.easeInOutSine; return this; }
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }

    /// <summary>Advances by dt; true once finished.</summary>
    internal bool Advance(float dt)
    {
        if (owner is object && !owner) return true;
        elapsed = Math.Min(time, elapsed + dt);
        float t = time <= 0 ? 1 : elapsed / time;
        if (ease == LeanTweenType.easeInOutSine) t = -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
        apply?.Invoke(t);
        onUpdate?.Invoke(Mathf.LerpUnclamped(from, to, t));
        if (elapsed < time) return false;
        onComplete?.Invoke();
        return true;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int _ids;

    static LeanTween()
    {
        Engine.frameHooks.Add(() =>
        {
            foreach (LTDescr d in tweens.ToList())
                if (d.Advance(Time.deltaTime)) tweens.Remove(d);
        });
        Engine.resetHooks.Add(tweens.Clear);
    }

    private static LTDescr Add(UnityEngine.Object owner, float time, Action<float> apply)
    {
        var d = new LTDescr { owner = owner, time = time, apply = apply, id = ++_ids };
        tweens.Add(d);
        return d;
    }

    public static bool isTweening(GameObject go) => tweens.Any(t => ReferenceEquals(t.owner, go) || (t.owner as Component)?.gameObject == go);
    public static void cancel(GameObject go) => tweens.RemoveAll(t => ReferenceEquals(t.owner, go) || (t.owner as Component)?.gameObject == go);

    /// <summary>The onUpdate callback gets the value between from and to.</summary>
    public static LTDescr value(float from, float to, float time)
    {
        LTDescr d = Add(null, time, null);
        d.from = from;
        d.to = to;
        return d;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time) => go.transform.LeanScale(to, time);

    public static LTDescr size(RectTransform rect, Vector2 to, float time)
    {
        Vector2 from = rect.sizeDelta;
        return Add(rect, time, t => rect.sizeDelta = Vector2.Lerp(from, to, t));
    }

    internal static LTDescr Tween(Transform tr, float time, Action<float> apply) => Add(tr, time, apply);
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanScale(this Transform tr, Vector3 to, float time)
    {
        Vector3 from = tr.localScale;
        return LeanTween.Tween(tr, time, t => tr.localScale = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr LeanScaleX(this Transform tr, float to, float time)
    {
        float from = tr.localScale.x;
        return LeanTween.Tween(tr, time, t => tr.localScale = new Vector3(Mathf.LerpUnclamped(from, to, t), tr.localScale.y, tr.localScale.z));
    }

    public static LTDescr LeanMove(this Transform tr, Vector3 to, float time)
    {
        Vector3 from = tr.position;
        return LeanTween.Tween(tr, time, t => tr.position = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr LeanRotate(this Transform tr, Vector3 to, float time)
    {
        Quaternion from = tr.rotation, end = Quaternion.Euler(to);
        return LeanTween.Tween(tr, time, t => tr.rotation = Quaternion.SlerpUnclamped(from, end, t));
    }
}
