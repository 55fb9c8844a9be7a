using System;
using UnityEngine;

/// <summary>
/// Base of the spirit-attack mini-games (TimingBar, TimingCircles, TimingRing and the opponent's
/// PlaceholderMinigame). A mini-game raises Done once finished; GetScore is its result, 0 to 1.
/// </summary>
public class Minigame : MonoBehaviour
{
    public event EventHandler Done;

    /// <summary>
    /// Score the subclass has reached so far.
    /// </summary>
    protected float mScore;

    public virtual float GetScore()
    {
        return mScore;
    }

    /// <summary>
    /// True while the battle in progress is the tutorial battle.
    /// </summary>
    protected virtual bool IsInTutorial()
    {
        BaseState state = GameStateManager.Instance.GetCurrentState();
        if (state is BattleState)
        {
            return ((BattleState)state).IsInTutorial();
        }
        if (state is LaunchState)
        {
            return ((LaunchState)state).IsInTutorial();
        }
        return false;
    }

    protected void FireDone()
    {
        EventHandler handler = Done;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
