using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The newer snappy button: a CustomButton (id, "click" listeners with the id, audio cues, enable
/// and disable) that also shrinks while pressed and springs back past its size when released.
/// </summary>
public class SnappyButton2 : CustomButton
{
    private const float k_PressedScale = 0.9f;
    private const float k_OvershootScale = 1.1f;
    private const float k_SnapTime = 0.15f;

    private float _scale = 1f;
    private Coroutine _snap;

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (_pressed)
            SnapTo(k_PressedScale, false);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        bool wasPressed = _pressed;
        base.OnPointerUp(eventData);
        if (wasPressed && !_pressed)
            SnapTo(k_OvershootScale, true);
    }

    private void SnapTo(float scale, bool settle)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (_snap != null)
            StopCoroutine(_snap);
        _snap = StartCoroutine(Snap(scale, settle));
    }

    /// <summary>
    /// Eases the scale to target; with settle it then eases back to 1.
    /// </summary>
    private IEnumerator Snap(float target, bool settle)
    {
        Transform scaled = container != null ? container.transform : transform;

        float from = _scale;
        float time = 0f;
        while (time < k_SnapTime)
        {
            time += Time.deltaTime;
            _scale = Ease.QuadEaseOut(Mathf.Clamp01(time / k_SnapTime), from, target - from, 1f);
            scaled.localScale = new Vector3(_scale, _scale, 1f);
            yield return null;
        }

        if (settle)
        {
            from = _scale;
            time = 0f;
            while (time < k_SnapTime)
            {
                time += Time.deltaTime;
                _scale = Ease.QuadEaseOut(Mathf.Clamp01(time / k_SnapTime), from, 1f - from, 1f);
                scaled.localScale = new Vector3(_scale, _scale, 1f);
                yield return null;
            }
        }

        _snap = null;
    }
}
