// Stand-in for the LeanTween tween library (not served by any package registry), written for this
// project from how its scripts call it: value tweens of a float or a Vector3, eased, delayed and
// cancelled per game object, run on every frame of the engine's loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutCubic,
    easeInOutCubic
}

/// <summary>
/// One running tween; its setters return it, so that calls can be chained.
/// </summary>
public class LTDescr
{
    internal GameObject Target;
    internal Action<float> Update;
    internal float Time, Delay, Elapsed;
    internal LeanTweenType Ease;
    internal Action OnComplete;

    public LTDescr setEase(LeanTweenType ease)
    {
        Ease = ease;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        Delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Moves the tween on by the frame's time; true once it has ended.
    /// </summary>
    internal bool Step(float deltaTime)
    {
        if (Delay > 0)
        {
            Delay -= deltaTime;
            return false;
        }
        Elapsed += deltaTime;
        var t = Time <= 0 ? 1 : Mathf.Clamp01(Elapsed / Time);
        Update(t);
        if (t < 1)
            return false;
        if (OnComplete != null)
            OnComplete();
        return true;
    }

    internal float Eased(float t)
    {
        switch (Ease)
        {
            case LeanTweenType.easeOutCubic:
                return 1 - Mathf.Pow(1 - t, 3);
            default:
                return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> Tweens = new List<LTDescr>();
    static LeanTween _runner;

    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
    {
        var tween = Add(gameObject, time);
        tween.Update = t => callback(t >= 1 ? to : from + (to - from) * tween.Eased(t));
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> callback, Vector3 from, Vector3 to, float time)
    {
        var tween = Add(gameObject, time);
        tween.Update = t => callback(t >= 1 ? to : from + (to - from) * tween.Eased(t));
        return tween;
    }

    /// <summary>
    /// Drops the object's running tweens.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(t => t.Target == gameObject);
    }

    static LTDescr Add(GameObject gameObject, float time)
    {
        if (_runner == null)
        {
            var runner = new GameObject("~LeanTween");
            DontDestroyOnLoad(runner);
            _runner = runner.AddComponent<LeanTween>();
            Tweens.Clear();
        }
        var tween = new LTDescr { Target = gameObject, Time = time };
        Tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        foreach (var tween in Tweens.ToArray())
        {
            if (!Tweens.Contains(tween))
                continue;
            if (tween.Target == null || tween.Step(UnityEngine.Time.deltaTime))
                Tweens.Remove(tween);
        }
    }
}
