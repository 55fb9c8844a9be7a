/*
 * Static helpers that move a blade slot's avatar track through its start and its completion.
 * Completing makes the slot the current, saved blade, rebuilds it as the local blade and moves the
 * game to the results state. Starting may schedule a local notification, then saves.
 */
using System;
using UnityEngine;

public static class AvatarTrackUtils
{
	public static void ProcessAvatarTrackComplete(PlayerSaveDataManager.BladeSlot bladeSlot)
	{
		bladeSlot.CompleteAvatarTrack();
		// The slot becomes the current blade and is saved before its description is read to build
		// the local blade.
		PlayerSaveDataManager.Instance.CurrentBlade = bladeSlot.mIndex;
		PlayerSaveDataManager.Instance.SavePlayerData(true);
		BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(bladeSlot.mIndex);
		SelroTor current = BladeManager.Instance.CreateSelroTor(0, true, bladeDescription);
		BladeManager.Instance.SetLocalBlade(current);
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.AVATARTRACKRESULTS, -1);
	}
	
	public static void ProcessAvatarTrackStart(PlayerSaveDataManager.BladeSlot bladeSlot)
	{
		bladeSlot.BeginAvatarTrack(false);
		string message = Translator.Instance.Token("avatar_track_complete_notification");
		BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(bladeSlot.mIndex);
		string text = BladeManager.Instance.GetTopPartName(bladeDescription.Top.ObjectName).ToUpper();
		// The token text gets the upper-cased top part name in place of #blade_name.
		message = message.Replace("#blade_name", text);
		
		if (PlayerSaveDataManager.Instance.PushNotificationsEnabled)
		{
			// The fire time is now plus mAvatarTrackDuration seconds, so 3600 fires one hour after
			// the track begins.
			DateTime fireDate = DateTime.Now + new TimeSpan(0, 0, bladeSlot.mAvatarTrackDuration);
			NotificationManager.Instance.SendLocalNotification(message, fireDate);
		}
		
		// Saves whether or not a notification was scheduled.
		PlayerSaveDataManager.Instance.SavePlayerData(true);
	}
}
