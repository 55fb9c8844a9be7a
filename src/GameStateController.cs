/// <summary>
/// The older name of a game state, as seen by the state machine: GameStateManager.GetCurrentState
/// hands one out. Every state is a BaseState, which derives from this, so a GameStateController
/// can be cast to the concrete *State class.
/// </summary>
public abstract class GameStateController
{
}
