/*
 * Achievements that each gain one point for every scanned blade, arena, launcher or accessory.
 * Each one declines to build at random unless something of its kind is still locked, so it is only
 * offered while an unlock remains possible.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScanAchievements
{

}

public class ScanBladeAchievement : BaseAchievement
{
	public override bool BuildRandom ()
	{
		// Gathers blade configurations that are still locked and that are either not time locked
		// or available because the player has time unlocks; only whether any exist decides the
		// result.
		BladeConfiguration[] bladeConfigs = BladeManager.Instance.GetBladeConfigurations();
		List<BladeConfiguration> possibleMatches = new List<BladeConfiguration>();
		for(int i = 0;i < bladeConfigs.Length;++i)
		{
			if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(bladeConfigs[i].Id) == false)
			{
				if(PlayerSaveDataManager.Instance.TimeUnlocked || bladeConfigs[i].TimeLocked == false)
				{
					possibleMatches.Add(bladeConfigs[i]);
				}

			}
		}

		if(possibleMatches.Count == 0) return false;

		return base.BuildRandom();
	}

	/// <summary>
	/// Every scanned blade counts, whatever its configuration.
	/// </summary>
	public override void ScanBlade (BladeConfiguration blade)
    {
		AddProgress(1);

	}

	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_scan_blade");
	}
}

public class ScanArenaAchievement : BaseAchievement
{
	public override bool BuildRandom ()
	{
		// Arenas, launchers and accessories only need a count of locked items, unlike blades,
		// which are filtered here.
		if(ArenaManager.Instance.GetNumLockedArenas() == 0) return false;

		return base.BuildRandom();
	}

	public override void ScanArena (ArenaDesc arena)
    {
		AddProgress(1);

	}

	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_scan_arena");
	}
}

public class ScanLauncherAchievement : BaseAchievement
{
	public override bool BuildRandom ()
	{
		if(LauncherManager.Instance.GetNumLockedLaunchers() == 0) return false;
		return base.BuildRandom();
	}
	
	public override void ScanLauncher (Launcher launcher)
    {
		AddProgress(1);

	}

	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_scan_launcher");
	}
}

public class ScanAccessoryAchievement : BaseAchievement
{
	public override bool BuildRandom ()
	{
		if(AccessoryManager.Instance.GetLockedAccessoryCount() == 0) return false;

		return base.BuildRandom();
	}

	public override void ScanAccessory (AccessoryDesc accessory)
    {
		AddProgress(1);

	}

	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_scan_accesory");
	}
}
