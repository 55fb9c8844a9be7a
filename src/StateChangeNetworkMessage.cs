/// <summary>
/// StateChangeMessage under the name another version used; its nested MessageType names the
/// message ids (the list lives in NetworkMessageType).
/// </summary>
public class StateChangeNetworkMessage : StateChangeMessage
{
    public class MessageType : NetworkMessageType { }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new StateChangeNetworkMessage();
    }
}
