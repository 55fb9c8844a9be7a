/*
 * Tags a UI object with one or more dialog states and tests it against a given state by flag
 * overlap.
 */
using UnityEngine;

public class BattleLeagueItem: MonoBehaviour
{
	[SerializeField]
	[EnumFlags]
	private BattleLeagueDialog.State _state;

	public bool MatchesState(BattleLeagueDialog.State state)
	{
		return (_state & state) != 0;
	}
}
