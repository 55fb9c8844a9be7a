using UnityEngine;

/// <summary>
/// Shared state of the blade room: whether the player is choosing a blade ("chooseBlade") or
/// modifying one ("modifyBlade"), and the blade on show. Events: "change" when State changes,
/// "bladeChange" on every ChangeBlade, and "bladeTopVariantChange" / "bladeMiddleVariantChange" /
/// "bladeBottomVariantChange" when ChangeBlade finds the same part in another colour variant.
/// </summary>
public class BladeRoomModel : EventDispatcher
{
    public const string STATE_CHOOSE_BLADE = "chooseBlade";
    public const string STATE_MODIFY_BLADE = "modifyBlade";

    /// <summary>
    /// The blade on show in the blade room: its three parts and their summed stats.
    /// </summary>
    public class BladeRoomBlade
    {
        public BladeLayer top;
        public BladeDisk middle;
        public BladeDriver bottom;
        public BladeManager.BladeStats stats = new BladeManager.BladeStats();
    }

    private static BladeRoomModel s_Instance;
    public static BladeRoomModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeRoomModel();
            }
            return s_Instance;
        }
    }

    private string mState = string.Empty;
    private BladeRoomBlade mCurrentBlade = new BladeRoomBlade();

    // Part and variant seen by the last ChangeBlade, to tell a variant change from a part change.
    private BladePart mLastTop;
    private BladePart mLastMiddle;
    private BladePart mLastBottom;
    private int mLastTopVariant = -1;
    private int mLastMiddleVariant = -1;
    private int mLastBottomVariant = -1;

    public string State
    {
        get
        {
            return mState;
        }
        set
        {
            if (mState == value)
            {
                return;
            }
            mState = value;
            DispatchEvent(CHANGE);
        }
    }

    public BladeRoomBlade CurrentBlade
    {
        get
        {
            return mCurrentBlade;
        }
    }

    /// <summary>
    /// Reads the blade on show from the current ChooseBlade and tells the listeners. Does nothing
    /// outside the blade room states.
    /// </summary>
    public void ChangeBlade()
    {
        ChooseBlade chooseBlade = GetChooseBlade();
        if (chooseBlade == null)
        {
            return;
        }

        mCurrentBlade.top = chooseBlade.GetCurrentTop();
        mCurrentBlade.middle = chooseBlade.GetCurrentMiddle();
        mCurrentBlade.bottom = chooseBlade.GetCurrentBottom();
        chooseBlade.GetCurrentStats(mCurrentBlade.stats);

        bool topVariant = VariantChanged(mCurrentBlade.top, mLastTop, mLastTopVariant);
        bool middleVariant = VariantChanged(mCurrentBlade.middle, mLastMiddle, mLastMiddleVariant);
        bool bottomVariant = VariantChanged(mCurrentBlade.bottom, mLastBottom, mLastBottomVariant);

        mLastTop = mCurrentBlade.top;
        mLastMiddle = mCurrentBlade.middle;
        mLastBottom = mCurrentBlade.bottom;
        mLastTopVariant = mLastTop != null ? mLastTop.GetCurrentVariant() : -1;
        mLastMiddleVariant = mLastMiddle != null ? mLastMiddle.GetCurrentVariant() : -1;
        mLastBottomVariant = mLastBottom != null ? mLastBottom.GetCurrentVariant() : -1;

        DispatchEvent("bladeChange");

        if (topVariant)
        {
            DispatchEvent("bladeTopVariantChange");
        }
        if (middleVariant)
        {
            DispatchEvent("bladeMiddleVariantChange");
        }
        if (bottomVariant)
        {
            DispatchEvent("bladeBottomVariantChange");
        }
    }

    /// <summary>
    /// Forgets the state and the blade when the blade room is left. Listeners stay subscribed.
    /// </summary>
    public void Reset()
    {
        mState = string.Empty;
        mCurrentBlade = new BladeRoomBlade();
        mLastTop = null;
        mLastMiddle = null;
        mLastBottom = null;
        mLastTopVariant = -1;
        mLastMiddleVariant = -1;
        mLastBottomVariant = -1;
    }

    private static bool VariantChanged(BladePart part, BladePart lastPart, int lastVariant)
    {
        return part != null && part == lastPart && part.GetCurrentVariant() != lastVariant;
    }

    private static ChooseBlade GetChooseBlade()
    {
        if (GameStateManager.Instance == null)
        {
            return null;
        }
        ChooseBladesState state = GameStateManager.Instance.GetCurrentState() as ChooseBladesState;
        if (state == null)
        {
            return null;
        }
        return state.GetChooseBlade();
    }
}
