using System.Linq;
using UnityEngine;

/// <summary>
/// Shows your user's <see cref="PlayerSaveDataManager.BladeSlot"/>s that were scanned.
/// </summary>
public class BattleTracksDialog : DialogController
{
    public BattleTrackItem TrackItemPrefab;
    public UnityEngine.UI.ScrollRect TracksScrollRect;
    public GameObject ScanButtonContainer;

    public override void Enter()
    {
        base.Enter();
        quickNavigation.MenuButtonEnabled = false;
        int scrollToSlotIndex = Parameter;
        InitTracks(scrollToSlotIndex);
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Makes one item per scanned slot, ordered by top name ignoring case, and scrolls to the slot
    /// whose index equals scrollToSlotIndex.
    /// </summary>
    private void InitTracks(int scrollToSlotIndex)
    {
        var bladeSlotsInDescendingOrderByBladeId =
            PlayerSaveDataManager.Instance.mBladeSlots
            .OrderBy(slot => BladeManager.Instance.GetBladeTop(slot.mTop).GetSortName(), System.StringComparer.OrdinalIgnoreCase)
            .ToList();

        BattleTrackItem selectedBladeSlotItem = null; // will be null if we don't need to scroll anywhere initially.
        foreach (PlayerSaveDataManager.BladeSlot bladeSlot in bladeSlotsInDescendingOrderByBladeId)
        {
            if (!bladeSlot.mWasScanned)
            {
                continue; 
            }

            // Items are added under the scroll content, so they follow the order of the sorted
            // list.
            BattleTrackItem itemInstance = Instantiate(TrackItemPrefab, TracksScrollRect.content);
            itemInstance.Init(bladeSlot);

            // handle scrolling to desired initial blade slot.
            if (bladeSlot.mIndex == scrollToSlotIndex)
                selectedBladeSlotItem = itemInstance;
        }

        // pre-scroll to selected item.
        if (selectedBladeSlotItem != null)
        {
            // internal scroll only applies once render layout is calculated.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(TracksScrollRect.content);
            // Requires the layout to be rebuilt first, as the line above does.
            ScrollToItem(selectedBladeSlotItem.gameObject);
        }

        // Render "Scan this Battle Blade" on top of BladeSlot
        ScanButtonContainer.transform.SetAsLastSibling();
    }


    public void ScrollToItem(GameObject item)
    {
        Vector2 localPosition = TracksScrollRect.viewport.transform.InverseTransformPoint(item.transform.TransformPoint(Vector3.zero));
        var newScrollPoint = (Vector2)TracksScrollRect.content.localPosition;
        // Places the item about 60% of the viewport height from the top of the view.
        newScrollPoint.y = -localPosition.y - (0.6f * TracksScrollRect.viewport.rect.height);
        TracksScrollRect.content.localPosition = newScrollPoint;
    }

    // navigate back to blade selection.
    protected override void OnBack()
    {
        // ACT_AS_RETURN tells blade selection that this is a return rather than a fresh entry.
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE, (int)BaseState.IntentFlags.ACT_AS_RETURN);
    }

    public void OnScanClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN);
    }
}
