/*
 * Controls one cell of the background hex grid: it stores its grid row and column, tests whether
 * it is next to another cell by distance, and runs its own appear and disappear animation. Show
 * marks the cell as lit and starts a scale-up tween that also makes it visible. After the lit time
 * runs out, Update starts a shrink tween and then hides the cell again, and only then does
 * IsShowing turn false. The environment scene reads IsShowing to avoid reusing a lit cell.
 */
using UnityEngine;

public class RCHexController : MonoBehaviour
{
    public SpriteRenderer HexSprite;

    private bool mIsShowing = false;
    private bool mIsHiding = false;

    private int mRow;
    private int mColumn;

    private float mShowTime;

    private BasicTween mShowTween;
    private BasicTween mHideTween;

    private const float HEX_ALPHA = .25f;

    public void Init(int row, int column, Color color)
    {
        mRow = row;
        mColumn = column;

        Color hexColor = color;
        // Starts fully transparent; Update gives it HEX_ALPHA only when a show tween begins.
        hexColor.a = 0f;
        HexSprite.color = hexColor;

        mIsShowing = false;
        mIsHiding = false;
    }

    public float Width
    {
        get
        {
            return HexSprite.sprite.bounds.size.x;
        }
    }

    public float Height
    {
        get
        {
            return HexSprite.sprite.bounds.size.y;
        }
    }

    public float Radius
    {
        get
        {
            return this.Width / 2f;
        }
    }

    public Vector3 GetPosition()
    {
        return this.transform.localPosition;
    }

    public float GetDistance(RCHexController hex)
    {
        return Vector3.Distance(hex.GetPosition(), this.GetPosition());
    }

    public int Row
    {
        get
        {
            return mRow;
        }
    }

    public int Column
    {
        get
        {
            return mColumn;
        }
    }

    public bool IsAjacentTo(RCHexController hex)
    {
        // The threshold is the centre distance to a diagonal neighbour in the grid, 0.75 width
        // across and half a height down, plus 5% slack; for a 1×1 sprite this is about 0.947.
        float wSqr = (this.Width * .75f) * (this.Width * .75f);
        float hHalfSqr = (this.Height / 2f) * (this.Height / 2f);

        float dist = Mathf.Sqrt(wSqr + hHalfSqr) * 1.05f;

        if (this.GetDistance(hex) < dist)
        {
            return true;
        }

        return false;
    }

    public bool IsShowing
    {
        get
        {
            return mIsShowing;
        }
    }

    public void Show(float delay, float showTime)
    {
        mIsShowing = true;
        // The delay is added so the lit time is counted from when the cell appears, not from when
        // Show is called.
        mShowTime = showTime + delay;
        mShowTween = new BasicTween(.8f, 1f, HEX_ALPHA, Ease.ExpoEaseOut, delay);
    }

    private void Hide()
    {
        mIsHiding = true;
        mHideTween = new BasicTween(1f, .8f, HEX_ALPHA, Ease.QuintEaseIn, 0f);
    }

    public void Update()
    {
        if(mShowTween != null)
        {
            if(mShowTween.HasStarted)
            {
                // The cell becomes visible only once the delayed tween has started, so staggered
                // cells in a chain pop in one after another.
                Color color = HexSprite.color;
                color.a = HEX_ALPHA;
                HexSprite.color = color;
            }

            // Scale is taken from the tween before it advances, so the applied value trails the
            // tween by one frame.
            transform.localScale = new Vector3(mShowTween.value, mShowTween.value, 1);
            mShowTween.Update();

            if(mShowTween.IsComplete)
            {
                transform.localScale = new Vector3(mShowTween.to, mShowTween.to, 1);
                mShowTween = null;
            }
        }

        if(mHideTween != null)
        {
            transform.localScale = new Vector3(mHideTween.value, mHideTween.value, 1);
            mHideTween.Update();

            if(mHideTween.IsComplete)
            {
                transform.localScale = new Vector3(mHideTween.to, mHideTween.to, 1);

                Color color = HexSprite.color;
                color.a = 0f;
                HexSprite.color = color;

                // IsShowing stays true until the shrink ends, so a cell that is still hiding
                // cannot start a new chain.
                mIsShowing = false;
                mIsHiding = false;
                mHideTween = null;
            }
        }

        // The lit countdown runs only while showing and not yet hiding, so Hide is triggered once.
        if(mIsShowing && !mIsHiding)
        {
            mShowTime -= Time.deltaTime;

            if(mShowTime < 0f)
            {
                Hide();
            }
        }
    }
}
