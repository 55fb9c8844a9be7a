/// <summary>
/// The message ids under the name HeadToHeadDialog uses; the list lives in NetworkMessageType.
/// </summary>
public class MSG_TYPES : NetworkMessageType { }
