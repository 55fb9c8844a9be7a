/*
 * Extension methods on GameObject that start one-shot tweens of transform, RectTransform, alpha
 * and color properties. Each method adds a new AnimateProperty subclass component to the target
 * and fills in its start, end, timing and easing fields. It then calls Play with a callback that
 * destroys that component when it finishes, in some methods after running the caller's onComplete.
 * The start value is read from the target's current state unless initialValue is given; in that
 * case initializeToStart makes Play apply it immediately. An earlier tween of the same property is
 * neither stopped nor replaced, because each call adds another component.
 */
using UnityEngine;
using UnityEngine.UI;

public static class AnimationExtensions
{
    #region Transform
    public static void AnimateScaleTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode = EaseMode.Out, EaseType easeType = EaseType.Quadratic, Vector3? initialValue = null, float delay = 0f, System.Action onComplete = null)
    {
        // Every field is set before Play, so its counter restart and initializeToStart use this
        // call's values rather than the component defaults.
        var pos = target.AddComponent<AnimateScale>();
        pos.start = initialValue.HasValue ? initialValue.Value : target.transform.localScale;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        // This is true only when initialValue is supplied, so omitting it starts from the current
        // scale without a visible jump.
        pos.initializeToStart = initialValue.HasValue;

        if (onComplete == null)
        {
            // Object.Destroy converts to Action<MonoBehaviour>, so the finished component removes
            // itself while the GameObject stays.
            pos.Play(Object.Destroy);
        }
        else
        {
            // The caller's onComplete runs first, and the animation component is destroyed
            // afterwards.
            pos.Play((monoBehaviour) =>
            {
                onComplete();
                Object.Destroy(monoBehaviour);
            });
        }
    }

    public static void AnimateRotationTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode, EaseType easeType, Vector3? initialValue = null, float delay = 0f)
    {
        var pos = target.AddComponent<AnimateRotation>();
        // The start comes from localEulerAngles, so endValue is expected as local Euler angles in
        // degrees.
        pos.start = initialValue.HasValue ? initialValue.Value : target.transform.localEulerAngles;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        pos.initializeToStart = initialValue.HasValue;

        pos.Play(Object.Destroy);
    }

    public static void AnimatePositionTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode, EaseType easeType, Vector3? initialValue = null, float delay = 0f, bool worldPosition = false)
    {
        var pos = target.AddComponent<AnimatePosition>();
        pos.worldPosition = worldPosition;
        // The start is read from position or localPosition according to worldPosition, which is
        // also stored on the component; endValue should be given in the same space.
        pos.start = initialValue.HasValue ? initialValue.Value : worldPosition ? target.transform.position : target.transform.localPosition;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        pos.initializeToStart = initialValue.HasValue;

        pos.Play(Object.Destroy);
    }
    #endregion

    #region Rect Tween
    /// <summary>
    /// Animates the sizeDelta of a GameObject, that is expected to have a RectTransform
    /// </summary>
    /// <param name="initialValue">If provided, will use initial value as starting place</param>
    public static void AnimateSizeTo(this GameObject target, Vector2 endValue, float time, EaseMode easeMode, EaseType easeType, Vector2? initialValue = null, float delay = 0f, System.Action onComplete = null)
    {
        var pos = target.AddComponent<AnimateSize>();
        // A RectTransform on target is required, because its sizeDelta supplies the default start.
        var rt = target.transform.GetComponent<RectTransform>();
        var initial = rt.sizeDelta;
        pos.start = initialValue.HasValue ? initialValue.Value : initial;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        pos.initializeToStart = initialValue.HasValue;
        
        if (onComplete == null)
        {
            pos.Play(Object.Destroy);
        }
        else
        {
            pos.Play((monoBehaviour) =>
            {
                onComplete();
                Object.Destroy(monoBehaviour);
            });
        }
    }

    public static void AnimateUIPositionTo(this GameObject target, Vector2 endValue, float time, EaseMode easeMode, EaseType easeType, Vector2? initialValue = null, float delay = 0f, System.Action onComplete = null)
    {
        var pos = target.AddComponent<AnimateAnchoredPosition>();
        var rt = target.GetComponent<RectTransform>();
        // anchoredPosition is measured relative to the anchors, so endValue is in that same
        // anchor-relative space.
        pos.start = initialValue.HasValue ? initialValue.Value : rt.anchoredPosition;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        pos.initializeToStart = initialValue.HasValue;

        if (onComplete == null)
        {
            pos.Play(Object.Destroy);
        }
        else
        {
            pos.Play((monoBehaviour) =>
            {
                onComplete();
                Object.Destroy(monoBehaviour);
            });
        }
    }

    public static void AnimateUISizeTo(this GameObject target, Vector2 endValue, float time, EaseMode easeMode, EaseType easeType, Vector2? initialValue = null, float delay = 0f, System.Action onComplete = null)
    {
        var pos = target.AddComponent<AnimateAnchoredSize>();
        var rt = target.GetComponent<RectTransform>();
        // Reads sizeDelta as AnimateSizeTo does, but hands it to an AnimateAnchoredSize component.
        pos.start = initialValue.HasValue ? initialValue.Value : rt.sizeDelta;
        pos.end = endValue;
        pos.delay = delay;
        pos.time = time;
        pos.easeMode = easeMode;
        pos.easeType = easeType;
        pos.initializeToStart = initialValue.HasValue;
        
        if (onComplete == null)
        {
            pos.Play(Object.Destroy);
        }
        else
        {
            pos.Play((monoBehaviour) =>
            {
                onComplete();
                Object.Destroy(monoBehaviour);
            });
        }
    }
    #endregion

    #region Color Tween
    public static void AnimateAlphaTo(this GameObject target, float endValue, float time, EaseMode easeMode = EaseMode.Out, EaseType easeType = EaseType.Quadratic, float? initialValue = null, float delay = 0f)
    {
        var alpha = target.AddComponent<AnimateAlpha>();
        
        // A CanvasGroup on target is required. A supplied initialValue is written to the group
        // right away, before any delay, so the element shows that alpha from this frame on.
        var canvasGroup = target.GetComponent<CanvasGroup>();
        canvasGroup.alpha = initialValue.HasValue ? initialValue.Value : canvasGroup.alpha;
        alpha.start = initialValue.HasValue ? initialValue.Value : canvasGroup.alpha;
        
        alpha.end = endValue;
        alpha.delay = delay;
        alpha.time = time;
        alpha.easeMode = easeMode;
        alpha.easeType = easeType;
        alpha.initializeToStart = initialValue.HasValue;
        
        alpha.Play(Object.Destroy);
    }

    public static void AnimateSpriteAlphaTo(this GameObject target, float endValue, float time, EaseMode easeMode, EaseType easeType, float? initialValue = null, float delay = 0f)
    {
        var alpha = target.AddComponent<AnimateSpriteAlpha>();
        
        // Color is a struct and SpriteRenderer.color returns a copy, so the alpha is changed on a
        // local copy and the whole color is written back.
        var type = target.GetComponent<SpriteRenderer>();
        var original = type.color;
        original.a = initialValue.HasValue ? initialValue.Value : original.a;
        type.color = original;
        alpha.start = initialValue.HasValue ? initialValue.Value : original.a;
        
        alpha.end = endValue;
        alpha.delay = delay;
        alpha.time = time;
        alpha.easeMode = easeMode;
        alpha.easeType = easeType;
        alpha.initializeToStart = initialValue.HasValue;
        
        alpha.Play(Object.Destroy);
    }

    public static void AnimateColorTo(
        this GameObject target, 
        Color endValue, 
        float time, 
        EaseMode easeMode, 
        EaseType easeType,
        Color? initialValue = null, 
        float delay = 0f
        )
    {
        var color = target.AddComponent<AnimateColor>();
        
        // Graphic is the base class of UI components such as Image and Text, so any of them works.
        // Writing orig back applies a supplied initialValue right away.
        var image = target.GetComponent<Graphic>();
        var orig = initialValue.HasValue ? initialValue.Value : image.color;
        image.color = orig;
        color.start = initialValue.HasValue ? initialValue.Value : orig;
        
        color.end = endValue;
        color.delay = delay;
        color.time = time;
        color.easeMode = easeMode;
        color.easeType = easeType;
        color.initializeToStart = initialValue.HasValue;
        
        color.Play(Object.Destroy);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Fades a CanvasGroup from its current alpha to 0. FadeIn below goes to 1 and defaults to
    /// ease-in instead of ease-out.
    /// </summary>
    public static void FadeOut(this GameObject target, float time = 0.33f, EaseMode easeMode = EaseMode.Out, EaseType easeType = EaseType.Quadratic, float delay = 0)
    {
        target.AnimateAlphaTo(0, time, easeMode, easeType, delay: delay);
    }

    public static void FadeIn(this GameObject target, float time = 0.33f, EaseMode easeMode = EaseMode.In, EaseType easeType = EaseType.Quadratic, float delay = 0)
    {
        target.AnimateAlphaTo(1, time, easeMode, easeType, delay: delay);
    }
    #endregion
}
