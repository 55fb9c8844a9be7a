/*
 * Shows the avatar-track dialog for one blade slot, with one of three panels: unavailable, new
 * track or in progress. Enter picks the slot and panel, and Update watches the timers. When a
 * timer finishes, Update completes the track, saves, builds the local blade from the slot and
 * moves the game to the avatar-track results state. Exit closes both timers and the overlay.
 */
using System;
using UnityEngine;

public class AvatarTrackDialog : DialogController
{
	[SerializeField]
	private OverlayPanelController overlay;

	[SerializeField]
	private GameObject unavailablePanel;

	[SerializeField]
	private GameObject newTrackPanel;

	[SerializeField]
	private GameObject inProgressPanel;

	[SerializeField]
	private TimerDisplay newTrackTimer;

	[SerializeField]
	private TimerDisplay inProgressTimer;

	/// <summary>
	/// Set by Enter, and null when no slot could be resolved; Update dereferences it once a timer
	/// reports complete.
	/// </summary>
	private PlayerSaveDataManager.BladeSlot currentSlot;

	private const string STATE_UNAVAILABLE = "unavailable";

	private const string STATE_NEW_TRACK = "newTrack";

	private const string STATE_IN_PROGRESS = "inProgress";

	private string _state = string.Empty;

	/// <summary>
	/// Latches after the first completion so that Update advances the game state only once.
	/// </summary>
	private bool trackComplete;

	public bool SkipAutoAdvance
	{
		get;
		set;
	}

	public override void Enter()
	{
		base.Enter();
		_state = string.Empty;
		DateTime now = DateTime.Now;
		currentSlot = null;
		int count = PlayerSaveDataManager.Instance.mBladeSlots.Count;
		// Parameter is used as a slot index only when it is in range; otherwise the slot comes
		// from the choose-blades state, if that is current.
		if (base.Parameter >= 0 && base.Parameter < count)
		{
			currentSlot = PlayerSaveDataManager.Instance.GetBladeSlot(base.Parameter);
		}
		else if (GameStateManager.Instance.GetCurrentState() is ChooseBladesState)
		{
			int currentBladeSlotIndex = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetCurrentBladeSlotIndex();
			currentSlot = PlayerSaveDataManager.Instance.GetBladeSlot(currentBladeSlotIndex);
		}
		if (currentSlot != null)
		{
			if (currentSlot.mWasScanned)
			{
				if (currentSlot.mTrackActive)
				{
					// An active track whose end time has already passed gets no State assignment
					// here, so no panel is switched on.
					if (DateTime.Compare(now, currentSlot.mTrackEnd) <= 0)
					{
						State = "inProgress";
					}
				}
				else
				{
					State = "newTrack";
				}
			}
			else
			{
				State = "unavailable";
			}
		}
		overlay.Open();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		inProgressTimer.Close();
		newTrackTimer.Close();
		overlay.Close();
		Exited();
	}

	public void Update()
	{
		// Either timer can trigger completion, because only the one for the shown panel was
		// initialised with the track end.
		if (!trackComplete && !SkipAutoAdvance && (inProgressTimer.Complete || newTrackTimer.Complete))
		{
			currentSlot.CompleteAvatarTrack();
			PlayerSaveDataManager.Instance.SavePlayerData(immediate: true);
			BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(currentSlot.mIndex);
			SelroTor selroTor = BladeManager.Instance.CreateSelroTor(0, true, bladeDescription);
			BladeManager.Instance.SetLocalBlade(selroTor);
			GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.AVATARTRACKRESULTS, -1);
			trackComplete = true;
		}
	}

	private string State
	{
		get
		{
			return _state;
		}
		set
		{
			// All three panels are hidden first so that at most one is visible after the switch.
			unavailablePanel.SetActive(value: false);
			newTrackPanel.SetActive(value: false);
			inProgressPanel.SetActive(value: false);
			switch (value)
			{
			case "unavailable":
				unavailablePanel.SetActive(value: true);
				break;
			case "newTrack":
				// Opening the new-track panel starts the track and saves immediately, so a later
				// Enter for this slot finds it active.
				currentSlot.mTrackActive = true;
				PlayerSaveDataManager.Instance.SavePlayerData(immediate: true);
				newTrackTimer.Init(currentSlot.mTrackEnd);
				newTrackPanel.SetActive(value: true);
				break;
			case "inProgress":
				inProgressTimer.Init(currentSlot.mTrackEnd);
				inProgressPanel.SetActive(value: true);
				break;
			}
		}
	}

	public void OnBackPressed()
	{
		DialogManager.Instance.Hide("AvatarTrackDialog");
	}

	public void OnCheckClick()
	{
		DialogManager.Instance.Hide("AvatarTrackDialog");
	}
}
