/*
 * Makes a grid cell forward pointer down and up to its owning ScrollGrid, so presses on a cell
 * drive scrolling, and send its button's clicks to the grid's OnCellClicked. The grid sets Grid,
 * Index and Focused; Grid must be set, as AddCell does, before any pointer event or click arrives.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ScrollGridCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public SnappyButton2 Button;

    RectTransform mCellRect;
    ScrollGrid mContainerGrid;

    bool mFocused = false;

    /// <summary>
    /// Stays -1 until AddCell gives the cell its position in the row.
    /// </summary>
    int mIndex = -1;

    public ScrollGrid Grid
    {
        get
        {
            return mContainerGrid;
        }
        set
        {
            mContainerGrid = value;
        }
    }

    public int Index
    {
        get
        {
            return mIndex;
        }
        set
        {
            mIndex = value;
        }
    }

    public bool Focused
    {
        set
        {
            mFocused = value;
        }

        get
        {
            return mFocused;
        }
    }


    public RectTransform CellRect
    {
        get
        {
            if (mCellRect == null)
            {
                mCellRect = GetComponent<RectTransform>();
            }
            return mCellRect;
        }
    }

    public void AddClickListener()
    {
        Button.AddEventListener(SnappyButtonEvent.CLICK, OnButtonClick);
    }

    public void RemoveClickListener()
    {
        Button.RemoveEventListener(SnappyButtonEvent.CLICK, OnButtonClick);
    }

    void RemoveAnimations()
    {
        AnimateScale anim = gameObject.GetComponent<AnimateScale>();
        if (anim != null) DestroyImmediate(anim);
    }

    /// <summary>
    /// sizeDelta matches the real width only when the horizontal anchors coincide.
    /// </summary>
    public float Width
    {
        get
        {
            return CellRect.sizeDelta.x;
        }
    }

    public float Height
    {
        get
        {
            return CellRect.sizeDelta.y;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        Grid.OnPointerDown(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        Grid.OnPointerUp(data);
    }

    void OnButtonClick(string id)
    {
        Grid.OnCellClicked(this);
    }

    /// <summary>
    /// Sends a pointer exit with null event data, clearing hover or press display while the grid
    /// scrolls.
    /// </summary>
    public void OnGridScroll()
    {
        if (Button)
        {
            Button.OnPointerExit(null);
        }
    }
}
