/*
 * Lets two blade customizers either start a live match or run a simulated one. Launch builds both
 * blades, hands them to the blade manager as local and remote, then switches the game state to
 * LAUNCH. Simulate builds the same two blades and passes SimulationResults as its callback, which
 * writes win, burst-win and match-length figures into three text fields.
 */
using UnityEngine;

public class BladeSelectorDialog : DialogController
{
	public void Launch()
	{
		BladeManager.Instance.SetLocalBlade(this.Player1.BuildBlade(1));
		BladeManager.Instance.SetRemoteBlade(this.Player2.BuildBlade(2));
		GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
	}

	public void Simulate()
	{
		BattleSimulator.SimulationDoneDelegate sim_done = new BattleSimulator.SimulationDoneDelegate(this.SimulationResults);
		BattleSimulator.SimulationBlade l = this.Player1.BuildBlade(1);
		BattleSimulator.SimulationBlade r = this.Player2.BuildBlade(2);
		int rounds = GameTuningValues.Instance.SimulateRounds;
		int seed = -1;
		BattleSimulator.Instance.Simulate(sim_done, l, r, rounds, seed);
	}

	public override void Enter()
	{
		base.Enter();
		this.Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		this.Exited();
	}

	private void SimulationResults(BattleSimulator.SimulationResults results)
	{
		this.WinText.text = "Win: [" + results.mBlade0NumWins.ToString() + "% / " + results.mBlade1NumWins.ToString() + "%]";
		// Burst share is bursts over that blade's own wins, truncated to an int, so 3 bursts in 12
		// wins shows 25, and zero wins shows 0 instead of dividing by zero.
		this.BurstText.text = string.Concat(new string[]
		{
			"Win by Burst: [",
			((results.mBlade0NumWins == 0) ? 0 : (int)((float)results.mBlade0NumBursts / (float)results.mBlade0NumWins * 100f)).ToString(),
			"% / ",
			((results.mBlade1NumWins == 0) ? 0 : (int)((float)results.mBlade1NumBursts / (float)results.mBlade1NumWins * 100f)).ToString(),
			"%]"
		});
		this.MatchLength.text = "Average Match Length: " + ((int)results.mAveTime).ToString() + "s";
	}

	public BladeCustomizer Player1;

	public BladeCustomizer Player2;

	public UnityEngine.UI.Text WinText;

	public UnityEngine.UI.Text BurstText;

	public UnityEngine.UI.Text MatchLength;
}
