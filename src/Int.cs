/*
 * Achievement types with a randomly rolled requirement, plus a countdown display. BuildRandom
 * rolls the requirement and then calls the base BuildRandom. CompleteMatch checks each finished
 * match against that requirement and adds one progress when it passes. GetDescription fills a
 * translated template. SaveCustomData and LoadCustomData store the rolled requirement under fixed
 * field names so it survives a reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyAchievementUnlockConfigAndBurst : BaseAchievement {
    /// <summary>
    /// Only the id is persisted. requiredConfig is resolved again from it through SetConfig, both
    /// after rolling and after loading.
    /// </summary>
    private int requiredConfigId;
    private BladeConfiguration requiredConfig;

    public WeeklyAchievementUnlockConfigAndBurst() {
    }

    public override bool BuildRandom(){
		BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();
		List<BladeConfiguration> list = new List<BladeConfiguration>();
		// Candidates are configurations not yet unlocked, and also not time-locked unless the
		// player's TimeUnlocked flag is set.
		for (int i = 0; i < bladeConfigurations.Length; i++) {
			if (!PlayerSaveDataManager.Instance.IsConfigurationUnlocked(bladeConfigurations[i].Id)) {
				if (PlayerSaveDataManager.Instance.TimeUnlocked || !bladeConfigurations[i].TimeLocked) {
					list.Add(bladeConfigurations[i]);
				}
			}
		}

		bool result = false;
		// With no candidates this returns false without calling the base BuildRandom, and the
		// requirement fields stay unset.
		if (list.Count > 0) {
			int index = UnityEngine.Random.Range (0, list.Count);
			requiredConfigId = list [index].Id;
			SetConfig (requiredConfigId);
			result = base.BuildRandom ();
		}
		return result;
	}

	public override void CompleteMatch (SelroTor playerBlade, SelroTor enemyBlade, bool playerWin){
		// Needs at least one player 1 burst win in the match. The playerWin flag itself is not
		// checked.
		if (MatchManager.Instance.GetPlayer1BurstWins () < 1) {
			return;
		}
		BladeConfiguration currentConfiguration = playerBlade.GetMatchingConfiguration ();
		if (BladeManager.Instance.DoBladeConfigsMatch (currentConfiguration, requiredConfig)) {
			AddProgress (1);
		}
	}

	public override string GetDescription (){
		string text = Translator.Instance.Token ("achievement_unlock_blade_and_burst");
		text = text.Replace ("#blade", AchievementManager.Instance.GetBladeConfigString (requiredConfigId));
		return text;
	}

	protected override void SaveCustomData (SaveLoadManager.SaveLoadRecord record){
		record.GetSaveLoadField ("RequiredConfigId", true).Integer = requiredConfigId;
	}

	protected override void LoadCustomData (SaveLoadManager.SaveLoadRecord record){
		requiredConfigId = record.GetSaveLoadField ("RequiredConfigId", true).Integer;
		SetConfig (requiredConfigId);
	}

	/// <summary>
	/// Falls back to the first configuration when no id matches. The loop does not break, so the
	/// last entry with a matching id wins. An empty array throws at index 0.
	/// </summary>
	private void SetConfig (int id){
		BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();
		requiredConfig = bladeConfigurations [0];
		for (int i = 0; i < bladeConfigurations.Length; i++) {
			if (bladeConfigurations [i].Id == id) {
				requiredConfig = bladeConfigurations [i];
			}
		}
	}
}

public class WeeklyAchievementWinBattleWithPart : BaseAchievement {

	private BladePartId requiredEquipPart;

	private bool multiplayerRequired;

	private bool partIsRipFire;

	public WeeklyAchievementWinBattleWithPart() {
	}

	public override bool BuildRandom (){
		isWeekly = true;
		BladeDescription randomBlade = BladeManager.Instance.GetRandomBlade (1);
		// The roll picks a slot in rough thirds: below 0.33 top, up to 0.66 middle, otherwise
		// bottom. For example, 0.5 picks the middle. partIsRipFire is only ever set true here, and
		// only for the middle or bottom part.
		float partRoll = UnityEngine.Random.Range (0f, 1f);
		if (partRoll < 0.33f) {
			requiredEquipPart = randomBlade.Top;
		} else if (partRoll >= 0.33f && partRoll < 0.66f) {
			requiredEquipPart = randomBlade.Middle;
			if (BladeManager.Instance.GetBladeMiddle(requiredEquipPart).RipFire) {
				partIsRipFire = true;
			}
		} else {
			requiredEquipPart = randomBlade.Bottom;
			if (BladeManager.Instance.GetBladeBottom(requiredEquipPart).RipFire) {
				partIsRipFire = true;
			}
		}
		// Requires a multiplayer match in about half of the rolls.
		if (UnityEngine.Random.Range (0f, 1f) > 0.5f) {
			multiplayerRequired = true;
		}
		return base.BuildRandom ();
	}

	public override void CompleteMatch (SelroTor playerBlade, SelroTor enemyBlade, bool playerWin){
		if (!playerWin) {
			return;
		}
		// Matches by ObjectName against all three equipped slots, so a hit in any slot counts.
		bool flag = false;
		if (playerBlade.Top.GetBladePartId ().ObjectName == requiredEquipPart.ObjectName) {
			flag = true;
		}
		if (playerBlade.Middle.GetBladePartId ().ObjectName == requiredEquipPart.ObjectName) {
			flag = true;
		}
		if (playerBlade.Bottom.GetBladePartId ().ObjectName == requiredEquipPart.ObjectName) {
			flag = true;
		}
		if (!flag) {
			return;
		}
		if (multiplayerRequired) {
			if (!MatchManager.Instance.IsMultiplayer()) {
				return;
			}
		}
		AddProgress (1);
	}

	public override string GetDescription (){
		string text = Translator.Instance.Token ("achievement_win_battle_with_part");
		// The removed token includes its trailing space, and GetMultiplayerString supplies its own
		// space, so the spacing stays right when that string is empty. The part type token is
		// dropped because GetPartString already appends the type name.
		text = text.Replace ("#battle_type ", GetMultiplayerString());
		text = text.Replace ("#part_name", GetPartString());
		text = text.Replace (" #part_type", string.Empty);
		return text;
	}

	protected override void LoadCustomData (SaveLoadManager.SaveLoadRecord record){
		SaveLoadManager.SaveLoadField saveLoadField = record.GetSaveLoadField ("RequiredEquipPart", true);
		// The part id is stored as a binary stream. It must be read with the same layout that
		// BladePartId.Save writes in SaveCustomData.
		using (BinaryReader binaryReader = saveLoadField.BeginStreamRead()) {
			requiredEquipPart = new BladePartId (binaryReader);
		}
		multiplayerRequired = record.GetSaveLoadField ("MultiplayerRequired", true).Boolean;
		partIsRipFire = record.GetSaveLoadField ("PartIsRipFire", true).Boolean;
	}

	protected override void SaveCustomData (SaveLoadManager.SaveLoadRecord record){
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("RequiredEquipPart", true);
		BinaryWriter binaryWriter = field.BeginStreamWrite ();
		requiredEquipPart.Save (binaryWriter);
		field.EndStreamWrite (binaryWriter);
		record.GetSaveLoadField("MultiplayerRequired", true).Boolean = multiplayerRequired;
		record.GetSaveLoadField("PartIsRipFire", true).Boolean = partIsRipFire;
	}

	private string GetMultiplayerString(){
		if (multiplayerRequired) {
			return Translator.Instance.Token ("battle_select_multiplayer") + " ";
		}
		return string.Empty;
	}

	private string GetRipFireString(){
		if (partIsRipFire) {
			return Translator.Instance.Token ("common_ripfire") + " ";
		}
		return string.Empty;
	}

	private string GetPartString(){
		// Kept only if PartType matches none of the three types. The final text is upper-cased in
		// every case.
		string text = "Part Not Found";
		if (requiredEquipPart.PartType == BladeManager.BladePartType.TOP) {
			text = BladeManager.Instance.GetBladeTop(requiredEquipPart).PartName + " " + AchievementManager.Instance.GetPartTypeString (BladeManager.BladePartType.TOP);
		}
		if (requiredEquipPart.PartType == BladeManager.BladePartType.MIDDLE) {
			text = GetRipFireString() + BladeManager.Instance.GetBladeMiddle(requiredEquipPart).PartName + " " + AchievementManager.Instance.GetPartTypeString (BladeManager.BladePartType.MIDDLE);
		}
		if (requiredEquipPart.PartType == BladeManager.BladePartType.BOTTOM) {
			text = GetRipFireString() + BladeManager.Instance.GetBladeBottom(requiredEquipPart).PartName + " " + AchievementManager.Instance.GetPartTypeString(BladeManager.BladePartType.BOTTOM);
		}
		return text.ToUpper ();
	}
}

public class WeeklyAchievementTimer : MonoBehaviour {

	public Text daysNumberText;

	public Text hoursNumberText;

	public Text minutesNumberText;

	public Text secondsNumberText;

	/// <summary>
	/// If Init is never called, endDate keeps the default DateTime value. The span is then negative
	/// and every field shows "00".
	/// </summary>
	private DateTime endDate;

	public WeeklyAchievementTimer() {
	}

	public void Init (DateTime endDate){
		this.endDate = endDate;
	}

	private void Update(){
		// Recomputed every frame against the local clock.
		TimeSpan timeSpan = endDate.Subtract (DateTime.Now);
		SetTime (timeSpan);
	}

	private void SetTime (TimeSpan timeSpan){
		// Each unit subtracts the whole larger units already shown. For example, 2 d 5 h 3 m 7 s
		// gives TotalDays 2.21 → "02". TotalHours 53.05 → 53 − 48 = 5 → "05". TotalMinutes 3183.1
		// → 3183 − 3180 = 3 → "03". TotalSeconds 190987 → 190987 − 190980 = 7 → "07".
		int days = (int)timeSpan.TotalDays;
		// Zero or negative values show "00". Values above 9 are printed unpadded, so 100 days or
		// more shows three digits.
		if (days > 9) {
			daysNumberText.text = days.ToString ();
		} else if (days > 0) {
			daysNumberText.text = "0" + days.ToString ();
		} else {
			daysNumberText.text = "00";
		}
		int hours = (int)timeSpan.TotalHours - 24 * days;
		if (hours > 9) {
			hoursNumberText.text = hours.ToString ();
		} else if (hours > 0) {
			hoursNumberText.text = "0" + hours.ToString ();
		} else {
			hoursNumberText.text = "00";
		}
		int minutes = (int)timeSpan.TotalMinutes - (60 * 24 * days + 60 * hours);
		if (minutes > 9) {
			minutesNumberText.text = minutes.ToString ();
		} else if (minutes > 0) {
			minutesNumberText.text = "0" + minutes.ToString ();
		} else {
			minutesNumberText.text = "00";
		}
		int seconds = (int)timeSpan.TotalSeconds - (60 * 60 * 24 * days + 60 * 60 * hours + 60 * minutes);
		if (seconds > 9) {
			secondsNumberText.text = seconds.ToString ();
		} else if (seconds > 0) {
			secondsNumberText.text = "0" + seconds.ToString ();
		} else {
			secondsNumberText.text = "00";
		}
	}
}

public class WinBattleVSTypeAchievement : BaseAchievement {

	private Ability.AbilityType enemyTypeRequirement;

	public WinBattleVSTypeAchievement() {
	}

	public override void CompleteMatch (SelroTor playerBlade, SelroTor enemyBlade, bool playerWin){
		// Progress needs both a win and an enemy whose ability type equals the rolled requirement.
		Ability.AbilityType bladeAbility = enemyBlade.GetBladeAbility ();
		if (playerWin && bladeAbility == enemyTypeRequirement) {
			AddProgress (1);
		}
	}

	public override bool BuildRandom (){
		enemyTypeRequirement = GetRandomAbilityType ();
		return base.BuildRandom ();
	}

	public override string GetDescription (){
		string text = Translator.Instance.Token ("achievement_win_battle_vs_type");
		text = text.Replace ("#ability", AchievementManager.Instance.GetBladeAbilityString (enemyTypeRequirement));
		return text;
	}

	protected override void LoadCustomData (SaveLoadManager.SaveLoadRecord record){
		// The enum is stored as its integer value, so the numeric values of the enum members must
		// stay stable across saves.
		enemyTypeRequirement = (Ability.AbilityType)record.GetSaveLoadField ("EnemyTypeRequirement", true).Integer;
	}

	protected override void SaveCustomData (SaveLoadManager.SaveLoadRecord record){
		record.GetSaveLoadField ("EnemyTypeRequirement", true).Integer = (int)enemyTypeRequirement;
	}
}
