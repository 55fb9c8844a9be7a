/*
 * Scrolls a horizontal row of cells by dragging, throwing with momentum or quick swipes, and keeps
 * the cell nearest the container origin in focus. AddCell lays cells out left to right and records
 * the scroll range. Pointer down and up, received here or forwarded by cells, start and end a
 * drag. Update then moves the container by the pointer's per-frame delta, decays a throw, or plays
 * a settle tween, and finally refreshes the focus. Swipes and clicks on unfocused cells step one
 * cell from the cell focused at pointer down.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections.Generic;

public class ScrollGrid : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform ContainerRect;

    public float Spacing = 10f;

    public event System.Action OnFocusCellChange;

    /// <summary>
    /// Multiplier applied to throw speed once per frame after release: at 0.9 a speed of 20 becomes
    /// 18, then 16.2, until it drops under 0.1.
    /// </summary>
    public float Momentum = 0.9f;

    /// <summary>
    /// Used as a range, not a point: x is the upper and y the lower bound on absolute drag distance
    /// for a release to count as a swipe.
    /// </summary>
    public Vector2 SwipeDistanceThreshold = new Vector2(400f, 2f);
    /// <summary>
    /// The drag must also end within this many seconds, summed from Time.deltaTime while dragging.
    /// </summary>
    public float SwipeTimeThreshold = 0.2f;
    
    List <ScrollGridCell> mCells;

    bool mDragging = false;

    /// <summary>
    /// Anchored x of the last cell, so the container's scroll range runs from 0 down to minus this
    /// value.
    /// </summary>
    float mContainerWidth = 0f;

    /// <summary>
    /// Pointer movement in local x since the previous UpdatePointer call.
    /// </summary>
    float mPointerMoveX = 0f;    
    float mCurrPointerX;

    float mThrowSpeedX = 0f;
    bool mThrown = false;

    private RectTransform mRectTrans;
    BasicTween settleTween;

    private ScrollGridCell mFocusCell;

    float mDragDistance;
    float mDragTime;
    bool mSwipped = false;
    /// <summary>
    /// Cell focused when the pointer went down; swipes and cell clicks step from it rather than
    /// from the current focus.
    /// </summary>
    ScrollGridCell mBeginDragCell;

    public void AddCell(ScrollGridCell cell)
    {
        if (mCells == null)
        {
            mCells = new List<ScrollGridCell>();
        }
        // Each cell's Width is used for every slot, so differing widths would misplace cells.
        cell.CellRect.SetParent(ContainerRect);
        cell.transform.localPosition = Vector3.zero;
        cell.transform.localScale = new Vector3(1, 1, 1);
        // With width 200 and spacing 10, the third cell (count 2) lands at x 420.
        float dist = mCells.Count * cell.Width + mCells.Count * Spacing;
        cell.CellRect.anchoredPosition = new Vector2(dist, 0);
        cell.Grid = this;
        // Computed before the add, so this equals the new cell's own x, e.g. 420 for the third
        // cell above.
        mContainerWidth = mCells.Count * cell.Width + mCells.Count * Spacing;
        cell.Index = mCells.Count;
        cell.AddClickListener();
        mCells.Add(cell);
    }

    public void SetFocusCell()
    {
        ScrollGridCell newFocusCell = GetNearestCell();
        // Leaving early keeps OnFocusCellChange from firing unless the nearest cell actually
        // changed.
        if (mFocusCell == newFocusCell)
        {
            return;
        }
        mFocusCell = newFocusCell;
        if (mCells == null) return;
        for (int i = 0;i < mCells.Count; i++)
        {
            if (mCells[i] == mFocusCell)
            {
                mCells[i].Focused = true;
            }
            else mCells[i].Focused = false;
        }
        if (OnFocusCellChange != null)
        {
            OnFocusCellChange();
        }
    }

    public ScrollGridCell FocusCell
    {
        get
        {
            return mFocusCell;
        }
    }

    public void OnDestroy()
    {
        if (mCells == null) return;
        for (int i = 0; i < mCells.Count; i++)
        {
            mCells[i].RemoveClickListener();
        }
        mCells = null;
    }

    public void OnPointerDown(PointerEventData data)
    {
        mDragging = true;
        // A press cancels any settle tween and throw so the finger takes over at once.
        settleTween = null;
        mThrown = false;
        // Records the press position as the baseline, so the first drag frame's delta is measured
        // from here; the delta this call computes is cleared just below.
        UpdatePointer();
        mThrowSpeedX = 0;
        mPointerMoveX = 0;
        mDragTime = 0;
        mDragDistance = 0;
        mSwipped = false;
        mBeginDragCell = mFocusCell;
    }

    public void OnPointerUp(PointerEventData data)
    {
        mDragging = false;
        // Check for swipe.
        if (Mathf.Abs(mDragDistance) < SwipeDistanceThreshold.x &&
            Mathf.Abs(mDragDistance) > SwipeDistanceThreshold.y &&
            mDragTime < SwipeTimeThreshold)
        {
            if (mDragDistance < 0)
            {
                mSwipped = SwipeLeft();
            }
            else
            {
                mSwipped = SwipeRight();
            }
            if (mSwipped)
            {
                mThrown = false;
                mThrowSpeedX = 0;
                return;
            }
        }
        // Not a swipe: the last frame's pointer delta becomes the throw's starting speed.
        mThrowSpeedX = mPointerMoveX;
        mThrown = true;
    }

    bool SwipeLeft()
    {
        bool swipped = false;
        int nextIndex = mBeginDragCell.Index + 1;
        if (nextIndex < mCells.Count)
        {
            swipped = true;
            ScrollGridCell target = mCells[nextIndex];
            // Negating the cell's x moves the container so that cell sits at the origin.
            settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -target.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseOut);
        }
        else
        {
            swipped = false;
        }
        return swipped;
    }
    bool SwipeRight()
    {
        bool swipped = false;
        int prevIndex = mBeginDragCell.Index - 1;
        // Returns false at the first cell, so OnPointerUp falls through to a throw.
        if (prevIndex > -1)
        {
            swipped = true;
            ScrollGridCell target = mCells[prevIndex];
            settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -target.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseOut);
        }
        else
        {
            swipped = false;
        }
        return swipped;
    }

    public void Update()
    {
        if (mCells == null || mCells.Count == 0) return;

        if (mDragging)
        {
            UpdatePointer();
            float newPos = mPointerMoveX;
            // Past either end, movement further outward is cut to a quarter, so an 8-unit drag
            // moves 2 units.
            if (ContainerRect.anchoredPosition.x > 0 && newPos > 0)
            {
                newPos *= 0.25f;
            }
            if (ContainerRect.anchoredPosition.x < -mContainerWidth && newPos < 0)
            {
                newPos *= 0.25f;
            }
            ContainerRect.anchoredPosition = new Vector2(ContainerRect.anchoredPosition.x + newPos, ContainerRect.anchoredPosition.y);

            // Check for button highlight.
            if (Mathf.Abs(mPointerMoveX) > 2)
            {
                foreach (ScrollGridCell cell in mCells)
                {
                    cell.OnGridScroll();
                }
            }

            // The damped amount is summed, so drags past an edge count less toward the swipe
            // distance.
            mDragDistance += newPos;
            mDragTime += Time.deltaTime;
        }
        if (mThrown)
        {
            mThrowSpeedX *= Momentum;

            if (ContainerRect.anchoredPosition.x > 0 || ContainerRect.anchoredPosition.x < -mContainerWidth)
            {
                // Outside the range the speed is also halved each frame, so a throw past an end
                // stops quickly.
                mThrowSpeedX *= 0.5f;
            }

            ContainerRect.anchoredPosition = new Vector2(ContainerRect.anchoredPosition.x + mThrowSpeedX, ContainerRect.anchoredPosition.y);
            if (Mathf.Abs(mThrowSpeedX) < 0.1f)
            {
                mThrowSpeedX = 0;
                mThrown = false;
                SetFocusCell();
                // When the throw has slowed enough, the container eases to the focus cell picked
                // from its resting position.
                settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -mFocusCell.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseInOut);
            }
        }

        if (settleTween != null)
        {
            // The position is written from the tween's current value before advancing it; on
            // completion it snaps exactly to the target.
            ContainerRect.anchoredPosition = new Vector2(settleTween.value, ContainerRect.anchoredPosition.y);
            settleTween.Update();
            if (settleTween.IsComplete)
            {
                ContainerRect.anchoredPosition = new Vector2(settleTween.to, ContainerRect.anchoredPosition.y);
                settleTween = null;
            }
        }

        // Runs every frame, so focus follows the container during drags, throws and tweens.
        SetFocusCell();
    }

    void UpdatePointer()
    {
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTrans, mousePos, UIManager.Instance.UICamera, out localPos);
        // Mouse position is read directly and mapped into this grid's rectangle through the UI
        // camera.
        mPointerMoveX = localPos.x - mCurrPointerX;
        mCurrPointerX = localPos.x;
    }

    RectTransform RectTrans
    {
        get
        {
            if (mRectTrans == null)
            {
                mRectTrans = GetComponent<RectTransform>();
            }
            return mRectTrans;
        }
    }

    ScrollGridCell GetNearestCell()
    {
        if (mCells == null) return null;
        float containerX = ContainerRect.anchoredPosition.x;
        ScrollGridCell retCell = mCells[0];        
        // A cell's x plus the container's x is its offset from the origin: with the container at
        // -430, cells at 0, 210 and 420 give 430, 220 and 10, so the third wins.
        float cellDist = Mathf.Abs(retCell.CellRect.anchoredPosition.x + containerX);
        foreach (ScrollGridCell cell in mCells)
        {
            float dist = Mathf.Abs(cell.CellRect.anchoredPosition.x + containerX);
            // Strict comparison keeps the earliest cell on a tie.
            if (dist < cellDist)
            {
                cellDist = dist;
                retCell = cell;
            }
        }
        return retCell;
    }

    public void OnCellClicked(ScrollGridCell cell)
    {
        if (!cell.Focused)
        {
            // Moves only one cell toward the clicked cell, however far away it is; clicking the
            // focused cell does nothing.
            if (cell.Index < mBeginDragCell.Index)
            {
                mSwipped = SwipeRight();
            }
            else mSwipped = SwipeLeft();

            if (mSwipped)
            {
                mThrown = false;
                mThrowSpeedX = 0;
                return;
            }
        }
    }
}
