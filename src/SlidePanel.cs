using UnityEngine;

/// <summary>
/// Slides its object between an open and a closed local position (set by Init) with an eased
/// tween, after an optional delay. Open and Close take the delay and the slide time (0 for the
/// default); SnapClose and Close without animation jump straight to the closed position.
/// </summary>
public class SlidePanel : MonoBehaviour
{
    private const float k_DefaultTime = 0.35f;

    private Vector2 mOpenPosition;
    private Vector2 mClosedPosition;
    private bool mOpen;
    private bool mMoving;
    private float mDelay;
    private float mTime;
    private float mDuration;
    private Vector2 mFrom;
    private Vector2 mTo;

    public bool IsOpen
    {
        get { return mOpen; }
    }

    public void Init(float openX, float closedX, float openY, float closedY)
    {
        mOpenPosition = new Vector2(openX, openY);
        mClosedPosition = new Vector2(closedX, closedY);
        mMoving = false;
        mOpen = true;
    }

    public void Open(float delay = 0f, float time = 0f)
    {
        mOpen = true;
        SlideTo(mOpenPosition, delay, time);
    }

    public void Close(float delay = 0f, float time = 0f, bool animate = true)
    {
        mOpen = false;
        if (animate)
            SlideTo(mClosedPosition, delay, time);
        else
            SnapClose();
    }

    public void SnapClose()
    {
        mOpen = false;
        mMoving = false;
        SetPosition(mClosedPosition);
    }

    /// <summary>
    /// Stops any slide where it is (the panel is being torn down).
    /// </summary>
    public void Exit()
    {
        mMoving = false;
    }

    void Update()
    {
        if (!mMoving)
            return;

        if (mDelay > 0f)
        {
            mDelay -= Time.deltaTime;
            return;
        }

        mTime += Time.deltaTime;
        float t = Mathf.Clamp01(mTime / mDuration);
        SetPosition(new Vector2(Ease.ExpoEaseOut(t, mFrom.x, mTo.x - mFrom.x, 1f),
                                Ease.ExpoEaseOut(t, mFrom.y, mTo.y - mFrom.y, 1f)));

        if (t >= 1f)
            mMoving = false;
    }

    private void SlideTo(Vector2 target, float delay, float time)
    {
        Vector3 position = transform.localPosition;
        mFrom = new Vector2(position.x, position.y);
        mTo = target;
        mDelay = delay;
        mDuration = time > 0f ? time : k_DefaultTime;
        mTime = 0f;
        mMoving = true;
    }

    private void SetPosition(Vector2 position)
    {
        transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    }
}
