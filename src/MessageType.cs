/// <summary>
/// The message ids under the name SpiritAbility uses; the list lives in NetworkMessageType.
/// </summary>
public class MessageType : NetworkMessageType { }
