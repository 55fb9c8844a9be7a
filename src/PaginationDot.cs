/*
 * Holds one pagination indicator that shows or hides its active-dot child and records its index
 * and active state.
 */
using UnityEngine;

public class PaginationDot : MonoBehaviour
{
    [SerializeField]
    private GameObject activeDot;

    [SerializeField]
    private GameObject inactiveDot;

    private int _index;
    private bool _isActive;

    public void Init( int index)
    {
        _index = index;
    }

    public float Width
    {
        // Reads the inactive dot's sizeDelta on every call, so the value follows any later resize
        // of that dot.
        get { return inactiveDot.GetComponent<RectTransform>().sizeDelta.x; }
    }

    public int Index
    {
        get { return _index; }
    }

    public void Activate()
    {
        activeDot.SetActive(true);
        _isActive = true;
    }

    public void Deactivate()
    {
        activeDot.SetActive(false);
        _isActive = false;
    }

    public bool IsActive
    {
        get { return _isActive; }
    }
}
