/// <summary>
/// The message ids under the name TutorialDialog uses; the list lives in NetworkMessageType.
/// </summary>
public class NetMsgType : NetworkMessageType { }
