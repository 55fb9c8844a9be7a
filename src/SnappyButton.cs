/*
 * Pointer handlers start eased 0.15 s scale snaps that Update plays. A press snaps to 0.9.
 * Release, or leaving while pressed, snaps to 1.1, and reaching 1.1 chains a snap back to 1.
 * Clicks reach OnClick only while enabled. Tint multiplies Init's images by tintColor and restores
 * the colours it stored, and the label's tint is handed to SnappyButtonText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that snaps: pressed it shrinks, released it springs back past its size and settles.
/// A click calls OnClick, which dispatches "click" on dispatch. Disabled it ignores the pointer and
/// may tint its images and label grey. Init must run before use (subclasses add their extra images
/// to tintableImages there).
/// </summary>
public class SnappyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
    private const float k_PressedScale = 0.9f;
    private const float k_OvershootScale = 1.1f;
    private const float k_SnapTime = 0.15f;

    [SerializeField]
    protected Image backing;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Text label;
    [SerializeField]
    protected Color tintColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    [SerializeField]
    protected string audioCue = "Button_Small";

    /// <summary>
    /// Init fills this list, and Tint calls Init itself if the list is still null.
    /// </summary>
    protected List<Image> tintableImages;

    private EventDispatcher _dispatch;
    /// <summary>
    /// Holds one untinted colour per tintable image. Init sets it to null, so Tint reads the
    /// colours again.
    /// </summary>
    private List<Color> _imageColors;
    private SnappyButtonText _labelTint;
    private bool _enabled = true;
    private bool _pressed;
    /// <summary>
    /// A value of k_SnapTime or more means no snap is running; SnapTo resets it to 0.
    /// </summary>
    private float _snapTime = k_SnapTime;
    private float _snapFrom = 1f;
    private float _snapTo = 1f;
    private Vector3 _scale = Vector3.one;

    /// <summary>
    /// "click" is dispatched on every click while enabled.
    /// </summary>
    public EventDispatcher dispatch
    {
        get
        {
            if (_dispatch == null)
                _dispatch = new EventDispatcher();
            return _dispatch;
        }
    }

    /// <summary>
    /// The scale the snap animation is at (1 at rest).
    /// </summary>
    public Vector3 Scale
    {
        get { return _scale; }
    }

    public virtual void Init()
    {
        tintableImages = new List<Image>();
        if (backing != null)
            tintableImages.Add(backing);
        if (icon != null)
            tintableImages.Add(icon);

        _imageColors = null;
        if (label != null)
            _labelTint = new SnappyButtonText(label, label.color, tintColor, label.GetComponent<Outline>());

        _enabled = true;
        _pressed = false;
        SetScale(1f);
        _snapFrom = _snapTo = 1f;
        _snapTime = k_SnapTime;
    }

    public void Disable(bool tint = true)
    {
        _enabled = false;
        // Dropping the press means a pointer up after disabling starts no overshoot.
        _pressed = false;
        if (tint)
            Tint(true);
    }

    public void Enable()
    {
        _enabled = true;
        Tint(false);
    }

    public virtual void OnClick()
    {
        dispatch.DispatchEvent(EventDispatcher.CLICK);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_enabled)
            return;

        _pressed = true;
        // The snap starts from the live scale, so a press during an overshoot at 1.05 eases from
        // 1.05 down to 0.9.
        SnapTo(k_PressedScale);
        if (!string.IsNullOrEmpty(audioCue))
            AudioManager.Instance.PlayCue("Audio/Cues/" + audioCue);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_pressed)
            return;

        _pressed = false;
        SnapTo(k_OvershootScale);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving while held counts as a release, so the button springs back.
        if (_pressed)
            OnPointerUp(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_enabled)
            return;

        OnClick();
    }

    void Update()
    {
        if (_snapTime >= k_SnapTime)
            return;

        _snapTime += Time.deltaTime;
        // For example, 0.075 s into a 0.9-to-1.1 snap gives t=0.5.
        float t = Mathf.Clamp01(_snapTime / k_SnapTime);
        SetScale(Ease.QuadEaseOut(t, _snapFrom, _snapTo - _snapFrom, 1f));

        // After the overshoot the button settles back to its own size.
        if (t >= 1f && _snapTo == k_OvershootScale)
            SnapTo(1f);
    }

    private void SnapTo(float scale)
    {
        // Starting from the current scale lets an interrupted snap continue without a jump.
        _snapFrom = _scale.x;
        _snapTo = scale;
        _snapTime = 0f;
    }

    private void SetScale(float scale)
    {
        _scale = new Vector3(scale, scale, 1f);
        transform.localScale = _scale;
    }

    private void Tint(bool tint)
    {
        if (tintableImages == null)
            Init();

        // Colours are captured on the first tint or when the number of images has changed since
        // the last capture, and are reused otherwise.
        if (_imageColors == null || _imageColors.Count != tintableImages.Count)
        {
            _imageColors = new List<Color>();
            for (int i = 0; i < tintableImages.Count; i++)
                _imageColors.Add(tintableImages[i] != null ? tintableImages[i].color : Color.white);
        }

        for (int i = 0; i < tintableImages.Count; i++)
        {
            if (tintableImages[i] != null)
                tintableImages[i].color = tint ? _imageColors[i] * tintColor : _imageColors[i];
        }

        if (_labelTint != null)
            _labelTint.Tint(tint);
    }
}
