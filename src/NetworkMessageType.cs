/// <summary>
/// The ids of the network messages, one list. Callers of several versions name these same ids as
/// NetworkMessageType, NetworkMessageInfo.eType, MessageType, MSG_TYPES, NetMsgType, Message and
/// StateChangeNetworkMessage.MessageType: each of those other names is an empty class deriving
/// from this one, so all of them reach these constants. Ids are plain ints on the wire, which is
/// why callers may also pass the numbers themselves (100, 400, 1300 ...).
/// </summary>
public class NetworkMessageType
{
    // NetworkVariableMessage: every synced variable shares this id (NetworkVariableManager).
    public const int NETWORK_VARIABLE = -100;

    // CreateBladeMessage; slot 0 is the server's (or the local) blade, slot 1 the other one.
    public const int CREATE_BLADE = 100;
    // SwitchBladeMessage (SSTConfiguration).
    public const int SWITCH_BLADE = 101;

    // LaunchBladesMessage and the ready handshake of LaunchState (StateChangeMessage).
    public const int LAUNCH_BLADES = 200;
    public const int STATE_CHANGE = 201;
    // StateChangeMessage carrying the arena: the host starts the match. MODE_CHANGE is the same
    // message under the name BattleMenuState uses.
    public const int STARTMULTIPLAYERGAME = 202;
    public const int MODE_CHANGE = STARTMULTIPLAYERGAME;
    // StateChangeMessage (state, parameter): the host leaves the round results and the client
    // follows it there (GameStateManager).
    public const int GAME_STATE = 203;
    // StateChangeMessage (the winning blade's id, 1 for a burst): in a multiplayer match the host
    // judges each round and the client records this result (BattleState).
    public const int ROUND_RESULT = 204;

    // ActivateAbilityMessage (BattleDialog, TutorialDialog, ScanTutorialDialog).
    public const int ACTIVATE_ABILITY = 400;
    // GenericFloatMessage with the spirit minigame score (SpiritAbility).
    public const int SpiritFinished = 401;
    // BladeDamageMessage (SpiritAbility, BattleDialog).
    public const int BladeDamage = 500;
    // GenericIntMessage sent by the server once the blades launch; its value seeds
    // NetworkedRandom on every peer.
    public const int START_VFX = 600;
    // CreateProjectileMessage (ProjectileManager).
    public const int CREATE_PROJECTILE = 800;

    // PlayerInfoMessage swapped by the lounges.
    public const int PLAYER_INFO = 1300;

    // The clash minigame (GrindScene) and the arena scenarios (SlingShockArena).
    public const int CLASHUPDATE = 1400;
    public const int CLASHOVER = 1401;
    public const int StartAI = 1402;
    public const int SLINGSHOCK = 1403;

    protected NetworkMessageType() { }
}
