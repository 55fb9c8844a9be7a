using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends game messages and hands received ones to the handler registered for their id, one
/// handler an id. Messages are written with their own WriteData and read back into a fresh
/// instance of the registered prototype, on the main thread (NetworkConnectionManager.Update).
///
/// The server decides: a message a client sends goes to the server, which runs the validation
/// of its id (it may fill in or reject the message), handles it, and, when loopback is asked for,
/// sends it back to the client, which handles it only then. The server's own messages (and every
/// message of a game without a network) are handled here at once when loopback is asked for,
/// and go to the clients.
/// </summary>
public class NetworkMessageManager
{
    /// <summary>
    /// An unreliable message is dropped instead of waiting when the connection cannot take it
    /// at once (per-frame state such as the network variables); a reliable one always goes.
    /// </summary>
    public const int kChannelUnreliable = 0;
    public const int kChannelReliable = 1;

    private NetworkConnectionManager mConnection;
    private Dictionary<int, NetworkMessageInfo> mMessageInfos = new Dictionary<int, NetworkMessageInfo>();

    public NetworkMessageManager(NetworkConnectionManager connection)
    {
        mConnection = connection;
    }

    /// <summary>
    /// The message manager of NetworkConnectionManager.Instance: each connection manager has its
    /// own, so two of them in one process never mix their handlers.
    /// </summary>
    public static NetworkMessageManager Instance
    {
        get
        {
            return NetworkConnectionManager.Instance.GetMessageManager();
        }
    }

    /// <summary>
    /// A second registration for the same id replaces the first.
    /// </summary>
    public void RegisterMessageHandler(int messageId, NetworkMessageBase prototype, NetworkMessageBase.MessageHandlerDelegate handler, NetworkMessageBase.MessageValidationDelegate validator = null)
    {
        mMessageInfos[messageId] = new NetworkMessageInfo(messageId, prototype, handler, validator);
    }

    public void UnregisterMessageHandler(int messageId)
    {
        mMessageInfos.Remove(messageId);
    }

    public void SendMessage(int messageId, NetworkMessageBase message, bool loopback = true, int channel = kChannelReliable)
    {
        byte[] payload = Serialize(message);
        if (payload == null)
        {
            return;
        }

        if (mConnection.IsClient())
        {
            // Comes back from the server, validated, when loopback is asked for.
            mConnection.SendGameMessage(messageId, payload, loopback, channel);
        }
        else
        {
            mConnection.SendGameMessage(messageId, payload, false, channel);
            if (loopback)
            {
                Dispatch(messageId, payload);
            }
        }
    }

    /// <summary>
    /// Reads a message from the server (fromClient false) or, on the server, from a client into
    /// message (null when no handler is registered for the id). Returns the bytes the server sends
    /// on: validated and rewritten when the id has a validation, the received ones otherwise, or
    /// null when the message was rejected or cannot be read. HandleMessage then handles it, after
    /// the server has sent it on, so the peers see messages in the order they happened.
    /// </summary>
    public byte[] ReadMessage(int messageId, byte[] payload, bool fromClient, out NetworkMessageBase message)
    {
        message = null;
        NetworkMessageInfo info;
        if (!mMessageInfos.TryGetValue(messageId, out info))
        {
            return payload;
        }

        message = Deserialize(info, payload);
        if (message == null)
        {
            return null;
        }

        if (fromClient && info.mValidator != null)
        {
            if (!info.mValidator(message))
            {
                message = null;
                return null;
            }
            return Serialize(message);
        }
        return payload;
    }

    /// <summary>
    /// Hands a message read by ReadMessage to the handler of its id, if that is still registered.
    /// </summary>
    public void HandleMessage(int messageId, NetworkMessageBase message)
    {
        NetworkMessageInfo info;
        if (message != null && mMessageInfos.TryGetValue(messageId, out info))
        {
            info.mHandler(message);
        }
    }

    private void Dispatch(int messageId, byte[] payload)
    {
        NetworkMessageInfo info;
        if (mMessageInfos.TryGetValue(messageId, out info))
        {
            NetworkMessageBase message = Deserialize(info, payload);
            if (message != null)
            {
                info.mHandler(message);
            }
        }
    }

    private static byte[] Serialize(NetworkMessageBase message)
    {
        try
        {
            byte[] data = new byte[message.GetDataSize()];
            int offset = 0;
            message.WriteData(data, ref offset);
            return data;
        }
        catch (System.Exception e)
        {
            Debug.LogError("NetworkMessageManager: cannot write " + message.GetType().Name + ": " + e.Message);
            return null;
        }
    }

    private static NetworkMessageBase Deserialize(NetworkMessageInfo info, byte[] payload)
    {
        try
        {
            NetworkMessageBase message = info.mPrototype.CreateMessageInstance();
            int offset = 0;
            message.ReadData(payload, ref offset);
            return message;
        }
        catch (System.Exception e)
        {
            Debug.LogError("NetworkMessageManager: cannot read message " + info.mId + ": " + e.Message);
            return null;
        }
    }
}
