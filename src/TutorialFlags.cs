/*
 * Each tutorial step is one bit, so steps combine; for example, FirstBattle|RingMinigame is 9.
 */
using System;

[Flags]
public enum TutorialFlags
{
	FirstBattle = 1 << 0,
	ConfiguredBlade = 1 << 1,
	ContinueAfterBattle = 1 << 2,
	RingMinigame = 1 << 3,
	BarMinigame = 1 << 4,
	LeagueIntro = 1 << 5,
	LeagueManage = 1 << 6
}
