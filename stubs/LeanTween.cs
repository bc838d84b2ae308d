// Replacement for the LeanTween tween library (the calls src/DG and src/ make): each tween moves its value
// from where it was when created to its target over its time, frame by frame on scaled time, with the
// easing, ping-pong and completion asked for. A tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutCubic
}

public class LTDescr
{
    internal Object target;
    internal Vector3 from;
    internal Vector3 to;
    internal Action<Vector3> apply;
    internal float time;
    internal float passed;
    internal int legs = 1;
    internal int leg;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    /// <summary>
    /// Each loop goes to the target and back, each leg taking the tween's time.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        legs = loops * 2;
        return this;
    }

    internal bool Tick(float deltaTime)
    {
        if (target == null) return false;
        passed += deltaTime;
        float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float eased = ease == LeanTweenType.easeInQuad ? t * t
            : ease == LeanTweenType.easeOutCubic ? 1f - (1f - t) * (1f - t) * (1f - t)
            : t;
        apply(leg % 2 == 0 ? Vector3.Lerp(from, to, eased) : Vector3.Lerp(to, from, eased));
        if (t < 1f) return true;
        leg++;
        passed = Math.Max(0f, passed - time);
        if (leg < legs) return true;
        onComplete?.Invoke();
        return false;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    private static LTDescr Add(Object target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        var tween = new LTDescr { target = target, from = from, to = to, time = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup, new Vector3(canvasGroup.alpha, 0f, 0f), new Vector3(to, 0f, 0f), time, v => canvasGroup.alpha = v.x);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, gameObject.transform.localScale, to, time, v => gameObject.transform.localScale = v);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, gameObject.transform.position, to, time, v => gameObject.transform.position = v);

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) =>
        Add(rectTrans, rectTrans.anchoredPosition, to, time, v => rectTrans.anchoredPosition = v);

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, gameObject.transform.localPosition, to, time, v => gameObject.transform.localPosition = v);

    /// <summary>
    /// Turns the local Euler angles, so a target past 360 spins whole turns on the way.
    /// </summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, gameObject.transform.localEulerAngles, to, time, v => gameObject.transform.localEulerAngles = v);

    /// <summary>
    /// Drops the tweens on the object or its components; their completions never run.
    /// </summary>
    public static void cancel(GameObject gameObject) =>
        tweens.RemoveAll(t => t.target == gameObject || t.target is Component c && c.gameObject == gameObject);

    internal static void Update(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && !tween.Tick(deltaTime)) tweens.Remove(tween);
        }
    }
}
