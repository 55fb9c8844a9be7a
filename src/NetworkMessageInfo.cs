/// <summary>
/// What NetworkMessageManager keeps for one message id: the registered prototype (it creates the
/// instance each received message is read into), the handler, and the optional validation the
/// server runs on a client's message before handling and relaying it. eType names the message
/// ids (the list lives in NetworkMessageType).
/// </summary>
public class NetworkMessageInfo
{
    public class eType : NetworkMessageType { }

    public int mId;
    public NetworkMessageBase mPrototype;
    public NetworkMessageBase.MessageHandlerDelegate mHandler;
    public NetworkMessageBase.MessageValidationDelegate mValidator;

    public NetworkMessageInfo(int id, NetworkMessageBase prototype, NetworkMessageBase.MessageHandlerDelegate handler, NetworkMessageBase.MessageValidationDelegate validator)
    {
        mId = id;
        mPrototype = prototype;
        mHandler = handler;
        mValidator = validator;
    }
}
