/// <summary>
/// Battle history toggle.
/// </summary>
public class BattleHistoryToggle : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Local x positions of the knob for the two sides; Init expects one of these, and dragging
    /// snaps the selection to one of them.
    /// </summary>
    public static float MY_BATTLES_X = -44.0f;
    public static float SPIRIT_BATTLES_X = 44.0f;

    // ref
    public BattleHistoryDialog battleHistory;

    // inner
    private bool _dragging = false;
    private float xPos = 0.0f;
    private float lastSelectX = 0.0f;
    private float targetX = 0.0f;

    // public methods

    /// <summary>
    /// Init with the specified defaultHistory.
    /// </summary>
    /// <param name="defaultHistory">Default history.</param>
    public void Init(float defaultHistory)
    {
        // Setting the selection, the target and the current position together places the knob at
        // once, so no easing plays on the first frame.
        lastSelectX = defaultHistory;
        targetX = lastSelectX;
        xPos = targetX;
        transform.localPosition = new UnityEngine.Vector3(xPos, 0.0f);
    }

    private void Update()
    {
        var rectTrans = transform.parent.GetComponent<UnityEngine.RectTransform>();
        UnityEngine.Vector2 dragPos;
        // The target is reset every frame, so when not dragging the knob eases back to the last
        // selected side.
        targetX = lastSelectX;
        if (_dragging)
        {
            // Converts the mouse position into the parent rectangle's local space through the UI
            // camera; the sign of the local x picks the side, and exactly zero changes nothing.
            UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y), UIManager.Instance.UICamera, out dragPos);

            if (dragPos.x > 0.0f)
            {
                lastSelectX = SPIRIT_BATTLES_X;
                battleHistory.ShowSpiritBattles();
            }

            if (dragPos.x < 0.0f)
            {
                lastSelectX = MY_BATTLES_X;
                battleHistory.ShowMyBattles();
            }

            targetX = lastSelectX;
        }
        // Moves 30% of the remaining gap each frame: easing from -44 toward 44, the first step
        // covers 26.4 and reaches -17.6.
        xPos += (targetX - transform.localPosition.x) * 0.3f;
        transform.localPosition = new UnityEngine.Vector3(xPos, 0.0f, 0.0f);
    }

    /// <summary>
    /// While pressed, every frame follows the pointer and may call ShowSpiritBattles or
    /// ShowMyBattles again each frame; OnRelease stops this.
    /// </summary>
    public void OnPress()
    {
        _dragging = true;
    }

    public void OnRelease()
    {
        _dragging = false;
    }
}
