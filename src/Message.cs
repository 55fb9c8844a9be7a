/// <summary>
/// The message ids under the name SlingShockArena uses (Message.StartAI); the list lives in
/// NetworkMessageType.
/// </summary>
public class Message : NetworkMessageType { }
