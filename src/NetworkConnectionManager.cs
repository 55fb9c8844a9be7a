using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// The local multiplayer connection: one host (the server, which decides) and one client, over
/// TCP on the local address. A host advertises its game by UDP broadcast on the local network
/// (the loopback network in runs and tests); a player joins a friend's room, a random game, or an
/// address or short game id directly. Sockets are read on background threads; what they receive
/// is queued and handled on the main thread in Update, which the game calls once a frame.
///
/// TCP frames: int length of the rest, a kind byte, then the body (ints most significant byte
/// first, strings with a length byte, as NetworkMessageBase writes them).
///   HELLO   client to server: int magic, byte version, bool random, string room, string player
///   WELCOME server to client: int frame number (the client takes it on)
///   REJECT  server to client: the game is full or of another kind
///   MESSAGE int message id, bool loopback, then the message's own bytes
///   SYNC    server to client: int frame number (SyncPlayers)
///   PING / PONG int stamp (round trip time; a silent connection is lost after kConnectionTimeout)
/// UDP advertisement (to the broadcast address of the local network, port mDiscoveryPort): int
/// magic, byte version, int token, int game port, bool random, string room, string player.
/// A host advertises while it waits for its client.
///
/// A friend game is found by its room, or by the player: the invited side may search for the
/// inviter's name while the inviter hosts under the invited player's name (HeadToHeadDialog
/// passes ChatServer.BattleTarget, which names the other player on each side), so adverts and
/// HELLO carry each side's network user name too.
/// </summary>
public class NetworkConnectionManager
{
    public delegate void ConnectionLostDelegate();

    /// <summary>
    /// The port a host takes when it is free (else any free port, which its address and short
    /// game id then carry).
    /// </summary>
    public const int kDefaultGamePort = 47475;
    public const int kDefaultDiscoveryPort = 47474;

    private const int kMagic = 0x53544731;
    private const byte kProtocolVersion = 1;
    private const int kMaxClients = 1;
    private const int kMaxFrameSize = 1 << 20;

    private const float kAdvertiseInterval = 0.5f;
    private const float kGameListTimeout = 2.0f;
    private const float kRandomSearchTime = 1.0f;
    private const float kPingInterval = 1.0f;
    private const float kConnectionTimeout = 10.0f;

    private const byte kFrameHello = 1;
    private const byte kFrameWelcome = 2;
    private const byte kFrameReject = 3;
    private const byte kFrameMessage = 4;
    private const byte kFrameSync = 5;
    private const byte kFramePing = 6;
    private const byte kFramePong = 7;

    private enum Role
    {
        NONE,
        SEARCHING,
        SERVER,
        CLIENT
    }

    private enum EventKind
    {
        ACCEPTED,
        CONNECTED,
        CONNECT_FAILED,
        FRAME,
        CLOSED,
        ADVERT
    }

    private class Connection
    {
        public TcpClient mClient;
        public NetworkStream mStream;
        public readonly object mWriteLock = new object();
        // True once the handshake is done: the connection counts as active.
        public bool mActive;
        public bool mIsServerSide;
        public float mLastHeard;
        public float mLastPing;
    }

    private class NetEvent
    {
        public EventKind mKind;
        public int mSession;
        public Connection mConnection;
        public byte[] mData;
        public IPEndPoint mFrom;
    }

    /// <summary>
    /// The UDP port adverts go to; every instance on the machine must use the same one.
    /// </summary>
    public int mDiscoveryPort = kDefaultDiscoveryPort;

    // Singleton
    private static NetworkConnectionManager s_Instance;

    private NetworkMessageManager mMessageManager;
    private ConnectionLostDelegate mConnectionLostDelegate;

    private Role mRole = Role.NONE;
    private bool mIsRandom;
    private bool mMatchStarted;
    private int mFrameNumber;
    private float mLastDeltaTime = 0.02f;
    private float mRoundTripTime;

    // Bumped by Disconnect: events of an earlier session are dropped.
    private int mSession;
    private List<NetEvent> mEvents = new List<NetEvent>();
    private List<NetEvent> mEventsToHandle = new List<NetEvent>();
    private readonly System.Diagnostics.Stopwatch mClock = System.Diagnostics.Stopwatch.StartNew();
    private System.Random mRandom = new System.Random();

    // Hosting
    private TcpListener mListener;
    private int mGamePort;
    private string mRoom;
    // This side's network user name, taken when a session starts.
    private string mPlayerName = string.Empty;
    private int mToken;
    private float mNextAdvertTime;
    private UdpClient mAdvertSender;

    // Searching / joining
    private string mSearchRoom;
    private bool mSearchRandom;
    private bool mDirectJoin;
    private float mSearchEndTime;
    private Connection mServerConnection;

    private List<Connection> mConnections = new List<Connection>();
    private UdpClient mDiscoveryListener;
    private Dictionary<int, NetworkGameDesc> mGames = new Dictionary<int, NetworkGameDesc>();

    public NetworkConnectionManager()
    {
        mMessageManager = new NetworkMessageManager(this);
    }

    public static NetworkConnectionManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NetworkConnectionManager();
            }
            return s_Instance;
        }
    }

    public NetworkMessageManager GetMessageManager()
    {
        return mMessageManager;
    }

    #region State

    /// <summary>
    /// True while a multiplayer session is open: hosting, searching or joining, or joined.
    /// </summary>
    public bool IsMultiplayer()
    {
        return mRole != Role.NONE;
    }

    public bool IsServer()
    {
        return mRole == Role.SERVER;
    }

    /// <summary>
    /// True once this side has joined a host (the host welcomed it); while it is still searching
    /// or connecting it is neither server nor client.
    /// </summary>
    public bool IsClient()
    {
        return mRole == Role.CLIENT;
    }

    /// <summary>
    /// True for a session started by JoinRandomGame, whichever side it ends up on.
    /// </summary>
    public bool IsRandom()
    {
        return mIsRandom;
    }

    /// <summary>
    /// Counts Update calls; SyncPlayers makes the client's count match the server's.
    /// </summary>
    public int FrameNumber()
    {
        return mFrameNumber;
    }

    /// <summary>
    /// The local address this game is reached at; while hosting on a port other than the default
    /// one it ends with ":port".
    /// </summary>
    public string GetIPAddress()
    {
        string address = IPAddress.Loopback.ToString();
        if (mRole == Role.SERVER && mListener != null && mGamePort != kDefaultGamePort)
        {
            address += ":" + mGamePort;
        }
        return address;
    }

    /// <summary>
    /// Connections that finished the handshake: the server's clients, or the client's server.
    /// </summary>
    public int GetNumberActiveConnections()
    {
        int count = 0;
        for (int i = 0; i < mConnections.Count; i++)
        {
            if (mConnections[i].mActive)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Called from Update when an active connection is lost (not on Disconnect).
    /// </summary>
    public void SetConnectionLostDelegate(ConnectionLostDelegate connectionLostDelegate)
    {
        mConnectionLostDelegate = connectionLostDelegate;
    }

    #endregion

    #region Starting and ending sessions

    /// <summary>
    /// Opens a game the friend who has the same room joins with JoinFriendGame. A null or empty
    /// room opens a game anybody may join by address or short game id.
    /// </summary>
    public void HostFriendGame(string room)
    {
        StartSession();
        StartDiscoveryListener();
        StartHosting(room, false);
    }

    /// <summary>
    /// Searches the local network for the game a friend opened with HostFriendGame(room) and
    /// joins it, until it is found or Disconnect is called.
    /// </summary>
    public void JoinFriendGame(string room)
    {
        StartSession();
        mRole = Role.SEARCHING;
        mSearchRoom = room != null ? room : string.Empty;
        StartDiscoveryListener();
    }

    /// <summary>
    /// Joins a random game someone advertises; when there is none after a second or two, opens
    /// one. Two random hosts that hear each other settle on the one with the lower token: the
    /// other stops hosting and joins it.
    /// </summary>
    public void JoinRandomGame()
    {
        StartSession();
        mRole = Role.SEARCHING;
        mIsRandom = true;
        mSearchRandom = true;
        mSearchEndTime = Now() + kRandomSearchTime + (float)mRandom.NextDouble() * kRandomSearchTime;
        StartDiscoveryListener();
    }

    /// <summary>
    /// Listens for the games hosts advertise, joining none; GetHostList lists them.
    /// </summary>
    public void ListenForGames()
    {
        StartSession();
        mRole = Role.SEARCHING;
        StartDiscoveryListener();
    }

    /// <summary>
    /// The games heard advertised lately, the same instance for a host while it keeps advertising.
    /// </summary>
    public List<NetworkGameDesc> GetHostList()
    {
        return new List<NetworkGameDesc>(mGames.Values);
    }

    /// <summary>
    /// Joins the host at "a.b.c.d" or "a.b.c.d:port" (see NetworkUtility for short game ids). If
    /// the host cannot be reached or turns the client away, the session ends and the connection
    /// lost delegate is called.
    /// </summary>
    public void JoinGame(string address)
    {
        StartSession();
        IPAddress ip;
        int port;
        if (!NetworkUtility.TryParseAddress(address, out ip, out port))
        {
            Debug.LogWarning("NetworkConnectionManager: not an address: " + address);
            return;
        }
        mRole = Role.SEARCHING;
        mDirectJoin = true;
        Connect(new IPEndPoint(ip, port));
    }

    private void StartSession()
    {
        Disconnect();
        mPlayerName = PlayerSaveDataManager.Instance.NetworkUserName;
        if (mPlayerName == null)
        {
            mPlayerName = string.Empty;
        }
    }

    /// <summary>
    /// The server marks the match as started and tells its clients its frame number, which they
    /// take on (plus half the round trip, in frames). Losing the other side after this ends the
    /// session; before it, a host keeps waiting for the next client.
    /// </summary>
    public void SyncPlayers()
    {
        mMatchStarted = true;
        if (mRole != Role.SERVER)
        {
            return;
        }

        byte[] body = new byte[NetworkMessageBase.IntSize()];
        int offset = 0;
        NetworkMessageBase.WriteInt(mFrameNumber, body, ref offset);
        for (int i = mConnections.Count - 1; i >= 0; i--)
        {
            if (i < mConnections.Count && mConnections[i].mActive)
            {
                WriteFrame(mConnections[i], kFrameSync, body, NetworkMessageManager.kChannelReliable);
            }
        }
    }

    /// <summary>
    /// Ends the session: closes every socket, stops hosting and searching. The connection lost
    /// delegate is not called; the other side sees its connection lost.
    /// </summary>
    public void Disconnect()
    {
        mSession++;

        if (mListener != null)
        {
            try { mListener.Stop(); } catch (Exception) { }
            mListener = null;
        }
        for (int i = 0; i < mConnections.Count; i++)
        {
            CloseSocket(mConnections[i]);
        }
        mConnections.Clear();
        mServerConnection = null;

        if (mDiscoveryListener != null)
        {
            mDiscoveryListener.Close();
            mDiscoveryListener = null;
        }
        if (mAdvertSender != null)
        {
            mAdvertSender.Close();
            mAdvertSender = null;
        }
        mGames.Clear();

        lock (mEvents)
        {
            mEvents.Clear();
        }

        mRole = Role.NONE;
        mIsRandom = false;
        mMatchStarted = false;
        mSearchRoom = null;
        mSearchRandom = false;
        mDirectJoin = false;
        mRoom = null;
        mToken = 0;
        mGamePort = 0;
    }

    #endregion

    #region Update

    public void Update(float dTime)
    {
        mFrameNumber++;
        if (dTime > 0.0f)
        {
            mLastDeltaTime = dTime;
        }

        if (mRole == Role.NONE)
        {
            return;
        }

        HandleEvents();
        UpdateDiscovery();
        UpdateConnections();
    }

    private void HandleEvents()
    {
        mEventsToHandle.Clear();
        lock (mEvents)
        {
            mEventsToHandle.AddRange(mEvents);
            mEvents.Clear();
        }

        for (int i = 0; i < mEventsToHandle.Count; i++)
        {
            NetEvent netEvent = mEventsToHandle[i];
            // A handler may have ended or restarted the session.
            if (netEvent.mSession != mSession)
            {
                continue;
            }
            try
            {
                HandleEvent(netEvent);
            }
            catch (Exception e)
            {
                Debug.LogError("NetworkConnectionManager: " + e);
            }
        }
        mEventsToHandle.Clear();
    }

    private void HandleEvent(NetEvent netEvent)
    {
        Connection connection = netEvent.mConnection;
        switch (netEvent.mKind)
        {
            case EventKind.ACCEPTED:
                if (mRole == Role.SERVER)
                {
                    connection.mLastHeard = Now();
                    mConnections.Add(connection);
                }
                else
                {
                    CloseSocket(connection);
                }
                break;

            case EventKind.CONNECTED:
                if (connection == mServerConnection)
                {
                    connection.mLastHeard = Now();
                    mConnections.Add(connection);
                    SendHello(connection);
                }
                else
                {
                    CloseSocket(connection);
                }
                break;

            case EventKind.CONNECT_FAILED:
                if (connection == mServerConnection)
                {
                    JoinFailed();
                }
                break;

            case EventKind.CLOSED:
                if (mConnections.Contains(connection))
                {
                    ConnectionClosed(connection);
                }
                break;

            case EventKind.FRAME:
                if (mConnections.Contains(connection))
                {
                    connection.mLastHeard = Now();
                    HandleFrame(connection, netEvent.mData);
                }
                break;

            case EventKind.ADVERT:
                HandleAdvert(netEvent.mData, netEvent.mFrom);
                break;
        }
    }

    private void HandleFrame(Connection connection, byte[] frame)
    {
        int offset = 1;
        switch (frame[0])
        {
            case kFrameHello:
                if (connection.mIsServerSide && !connection.mActive)
                {
                    HandleHello(connection, frame, offset);
                }
                break;

            case kFrameWelcome:
                if (connection == mServerConnection && !connection.mActive)
                {
                    connection.mActive = true;
                    mFrameNumber = NetworkMessageBase.ReadInt(frame, ref offset);
                    mRole = Role.CLIENT;
                    mGames.Clear();
                }
                break;

            case kFrameReject:
                if (connection == mServerConnection && !connection.mActive)
                {
                    JoinFailed();
                }
                break;

            case kFrameMessage:
                if (connection.mActive)
                {
                    HandleMessageFrame(connection, frame, offset);
                }
                break;

            case kFrameSync:
                if (connection == mServerConnection && connection.mActive)
                {
                    int serverFrame = NetworkMessageBase.ReadInt(frame, ref offset);
                    mFrameNumber = serverFrame + Mathf.RoundToInt(mRoundTripTime * 0.5f / mLastDeltaTime);
                    mMatchStarted = true;
                }
                break;

            case kFramePing:
                WriteFrame(connection, kFramePong, CopyBody(frame, offset), NetworkMessageManager.kChannelReliable);
                break;

            case kFramePong:
                int stamp = NetworkMessageBase.ReadInt(frame, ref offset);
                mRoundTripTime = (ClockMilliseconds() - stamp) / 1000.0f;
                break;
        }
    }

    private void HandleHello(Connection connection, byte[] frame, int offset)
    {
        bool accept = false;
        if (frame.Length >= offset + NetworkMessageBase.IntSize() + 3 && NetworkMessageBase.ReadInt(frame, ref offset) == kMagic
            && NetworkMessageBase.ReadByte(frame, ref offset) == kProtocolVersion)
        {
            bool random = NetworkMessageBase.ReadBool(frame, ref offset);
            string room = NetworkMessageBase.ReadString(frame, ref offset);
            string player = NetworkMessageBase.ReadString(frame, ref offset);
            // A direct join (no room, not random) may join any game; otherwise the kinds match.
            bool direct = !random && room.Length == 0;
            bool sameGame = random ? mIsRandom : (!mIsRandom && IsFriendGame(mRoom, mPlayerName, room, player));
            accept = (direct || sameGame) && GetNumberActiveConnections() < kMaxClients;
        }

        if (!accept)
        {
            WriteFrame(connection, kFrameReject, new byte[0], NetworkMessageManager.kChannelReliable);
            RemoveConnection(connection);
            return;
        }

        connection.mActive = true;
        byte[] body = new byte[NetworkMessageBase.IntSize()];
        int bodyOffset = 0;
        NetworkMessageBase.WriteInt(mFrameNumber, body, ref bodyOffset);
        WriteFrame(connection, kFrameWelcome, body, NetworkMessageManager.kChannelReliable);
    }

    /// <summary>
    /// Whether a friend searching for room (its side being player) belongs in the game hosted as
    /// hostRoom by hostPlayer: the same room, or the one side's room naming the other player.
    /// </summary>
    private static bool IsFriendGame(string hostRoom, string hostPlayer, string room, string player)
    {
        if (string.IsNullOrEmpty(hostRoom) || string.IsNullOrEmpty(room))
        {
            return false;
        }
        return room == hostRoom || (room == hostPlayer && hostPlayer.Length > 0) || (player == hostRoom && player.Length > 0);
    }

    private void HandleMessageFrame(Connection connection, byte[] frame, int offset)
    {
        int messageId = NetworkMessageBase.ReadInt(frame, ref offset);
        bool loopback = NetworkMessageBase.ReadBool(frame, ref offset);
        byte[] payload = CopyBody(frame, offset);

        bool fromClient = mRole == Role.SERVER;
        NetworkMessageBase message;
        byte[] forward = mMessageManager.ReadMessage(messageId, payload, fromClient, out message);
        if (forward == null)
        {
            return;
        }

        if (fromClient)
        {
            // The server passes a client's message on to the other clients, and back to its sender
            // when loopback was asked for.
            byte[] body = MessageBody(messageId, false, forward);
            for (int i = mConnections.Count - 1; i >= 0; i--)
            {
                if (i < mConnections.Count && mConnections[i].mActive && (loopback || mConnections[i] != connection))
                {
                    WriteFrame(mConnections[i], kFrameMessage, body, NetworkMessageManager.kChannelReliable);
                }
            }
        }

        mMessageManager.HandleMessage(messageId, message);
    }

    private void UpdateConnections()
    {
        float now = Now();
        for (int i = mConnections.Count - 1; i >= 0; i--)
        {
            if (i >= mConnections.Count)
            {
                continue;
            }
            Connection connection = mConnections[i];
            if (now - connection.mLastHeard > kConnectionTimeout)
            {
                Debug.LogWarning("NetworkConnectionManager: connection timed out");
                CloseSocket(connection);
                ConnectionClosed(connection);
            }
            else if (connection.mActive && now - connection.mLastPing >= kPingInterval)
            {
                connection.mLastPing = now;
                byte[] body = new byte[NetworkMessageBase.IntSize()];
                int offset = 0;
                NetworkMessageBase.WriteInt(ClockMilliseconds(), body, ref offset);
                WriteFrame(connection, kFramePing, body, NetworkMessageManager.kChannelReliable);
            }
        }
    }

    /// <summary>
    /// An open connection was closed by the other side, failed or timed out.
    /// </summary>
    private void ConnectionClosed(Connection connection)
    {
        bool wasActive = connection.mActive;
        RemoveConnection(connection);

        if (connection == mServerConnection)
        {
            if (!wasActive)
            {
                JoinFailed();
                return;
            }
            // A client cannot go on without its server.
            Disconnect();
        }
        else if (!wasActive)
        {
            return;
        }
        else if (mMatchStarted)
        {
            Disconnect();
        }
        else
        {
            // Still in the lounge: the host keeps waiting for the next client.
            mNextAdvertTime = Now();
        }

        if (mConnectionLostDelegate != null)
        {
            mConnectionLostDelegate();
        }
    }

    /// <summary>
    /// The host could not be reached or turned this side away: a search goes on, a direct join
    /// ends.
    /// </summary>
    private void JoinFailed()
    {
        if (mServerConnection != null)
        {
            RemoveConnection(mServerConnection);
            mServerConnection = null;
        }

        if (mDirectJoin)
        {
            Disconnect();
            if (mConnectionLostDelegate != null)
            {
                mConnectionLostDelegate();
            }
        }
        else if (mSearchRandom)
        {
            mSearchEndTime = Now() + kRandomSearchTime + (float)mRandom.NextDouble() * kRandomSearchTime;
        }
    }

    #endregion

    #region Hosting and discovery

    private void StartHosting(string room, bool random)
    {
        try
        {
            mListener = StartListener(kDefaultGamePort);
            if (mListener == null)
            {
                mListener = StartListener(0);
            }
        }
        catch (SocketException e)
        {
            Debug.LogError("NetworkConnectionManager: cannot host: " + e.Message);
            Disconnect();
            return;
        }

        mGamePort = ((IPEndPoint)mListener.LocalEndpoint).Port;
        mRole = Role.SERVER;
        mRoom = room;
        mIsRandom = random;
        mToken = mRandom.Next(1, int.MaxValue);
        mNextAdvertTime = Now();
        mSearchRandom = false;

        TcpListener listener = mListener;
        int session = mSession;
        Thread thread = new Thread(() => AcceptLoop(listener, session));
        thread.IsBackground = true;
        thread.Name = "NetworkConnectionManager accept";
        thread.Start();
    }

    private static TcpListener StartListener(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        try
        {
            listener.Start();
        }
        catch (SocketException)
        {
            if (port == 0)
            {
                throw;
            }
            return null;
        }
        return listener;
    }

    private void StopHosting()
    {
        if (mListener != null)
        {
            try { mListener.Stop(); } catch (Exception) { }
            mListener = null;
        }
        for (int i = mConnections.Count - 1; i >= 0; i--)
        {
            RemoveConnection(mConnections[i]);
        }
        mRole = Role.SEARCHING;
        mRoom = null;
        mGamePort = 0;
    }

    private void StartDiscoveryListener()
    {
        try
        {
            UdpClient listener = new UdpClient(AddressFamily.InterNetwork);
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Client.Bind(new IPEndPoint(IPAddress.Any, mDiscoveryPort));
            mDiscoveryListener = listener;

            int session = mSession;
            Thread thread = new Thread(() => DiscoveryLoop(listener, session));
            thread.IsBackground = true;
            thread.Name = "NetworkConnectionManager discovery";
            thread.Start();
        }
        catch (SocketException e)
        {
            // Joining by address still works.
            Debug.LogWarning("NetworkConnectionManager: no game discovery: " + e.Message);
        }
    }

    private void UpdateDiscovery()
    {
        float now = Now();

        List<int> expired = null;
        foreach (KeyValuePair<int, NetworkGameDesc> game in mGames)
        {
            if (now - game.Value.mLastSeen > kGameListTimeout)
            {
                if (expired == null)
                {
                    expired = new List<int>();
                }
                expired.Add(game.Key);
            }
        }
        if (expired != null)
        {
            for (int i = 0; i < expired.Count; i++)
            {
                mGames.Remove(expired[i]);
            }
        }

        if (mRole == Role.SERVER && GetNumberActiveConnections() == 0)
        {
            if (mIsRandom)
            {
                NetworkGameDesc other = FindRandomGame(mToken);
                if (other != null)
                {
                    // The other random host keeps its game; this one joins it.
                    StopHosting();
                    mSearchRandom = true;
                    ConnectTo(other);
                    return;
                }
            }
            if (now >= mNextAdvertTime)
            {
                mNextAdvertTime = now + kAdvertiseInterval;
                SendAdvert();
            }
        }
        else if (mRole == Role.SEARCHING && mServerConnection == null)
        {
            if (mSearchRandom)
            {
                NetworkGameDesc game = FindRandomGame(int.MaxValue);
                if (game != null)
                {
                    ConnectTo(game);
                }
                else if (now >= mSearchEndTime)
                {
                    StartHosting(null, true);
                }
            }
            else if (mSearchRoom != null)
            {
                foreach (NetworkGameDesc game in mGames.Values)
                {
                    if (!game.mRandom && (IsFriendGame(game.mData, game.mName, mSearchRoom, string.Empty)))
                    {
                        ConnectTo(game);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The random game with the lowest token below maxToken, or null.
    /// </summary>
    private NetworkGameDesc FindRandomGame(int maxToken)
    {
        NetworkGameDesc best = null;
        foreach (NetworkGameDesc game in mGames.Values)
        {
            if (game.mRandom && game.mToken < maxToken && (best == null || game.mToken < best.mToken))
            {
                best = game;
            }
        }
        return best;
    }

    private void SendAdvert()
    {
        string room = mRoom != null ? mRoom : string.Empty;
        byte[] data = new byte[NetworkMessageBase.IntSize() * 3 + NetworkMessageBase.ByteSize() + NetworkMessageBase.BoolSize()
            + NetworkMessageBase.StringSize(room) + NetworkMessageBase.StringSize(mPlayerName)];
        int offset = 0;
        NetworkMessageBase.WriteInt(kMagic, data, ref offset);
        NetworkMessageBase.WriteByte(kProtocolVersion, data, ref offset);
        NetworkMessageBase.WriteInt(mToken, data, ref offset);
        NetworkMessageBase.WriteInt(mGamePort, data, ref offset);
        NetworkMessageBase.WriteBool(mIsRandom, data, ref offset);
        NetworkMessageBase.WriteString(room, data, ref offset);
        NetworkMessageBase.WriteString(mPlayerName, data, ref offset);

        try
        {
            if (mAdvertSender == null)
            {
                mAdvertSender = new UdpClient(AddressFamily.InterNetwork);
                mAdvertSender.EnableBroadcast = true;
            }
            mAdvertSender.Send(data, data.Length, new IPEndPoint(GetBroadcastAddress(), mDiscoveryPort));
        }
        catch (SocketException e)
        {
            Debug.LogWarning("NetworkConnectionManager: cannot advertise: " + e.Message);
        }
    }

    private void HandleAdvert(byte[] data, IPEndPoint from)
    {
        try
        {
            int offset = 0;
            if (NetworkMessageBase.ReadInt(data, ref offset) != kMagic || NetworkMessageBase.ReadByte(data, ref offset) != kProtocolVersion)
            {
                return;
            }
            int token = NetworkMessageBase.ReadInt(data, ref offset);
            int port = NetworkMessageBase.ReadInt(data, ref offset);
            bool random = NetworkMessageBase.ReadBool(data, ref offset);
            string room = NetworkMessageBase.ReadString(data, ref offset);
            string player = NetworkMessageBase.ReadString(data, ref offset);
            if (token == mToken)
            {
                // Our own advertisement.
                return;
            }

            NetworkGameDesc game;
            if (!mGames.TryGetValue(token, out game))
            {
                game = new NetworkGameDesc();
                mGames[token] = game;
            }
            game.mToken = token;
            game.mRandom = random;
            game.mName = player;
            game.mData = room;
            game.mAddress = from.Address + ":" + port;
            game.mId = NetworkUtility.GetShortGameId(game.mAddress);
            game.mLastSeen = Now();
        }
        catch (IndexOutOfRangeException)
        {
            // Not one of ours.
        }
    }

    /// <summary>
    /// The broadcast address of the network the local address is on (the loopback network's,
    /// 127.255.255.255, in runs and tests).
    /// </summary>
    private static IPAddress GetBroadcastAddress()
    {
        byte[] bytes = IPAddress.Loopback.GetAddressBytes();
        bytes[1] = 255;
        bytes[2] = 255;
        bytes[3] = 255;
        return new IPAddress(bytes);
    }

    #endregion

    #region Sockets

    private void ConnectTo(NetworkGameDesc game)
    {
        mGames.Remove(game.mToken);
        IPAddress ip;
        int port;
        if (NetworkUtility.TryParseAddress(game.mAddress, out ip, out port))
        {
            Connect(new IPEndPoint(ip, port));
        }
    }

    private void Connect(IPEndPoint endPoint)
    {
        Connection connection = new Connection();
        connection.mClient = new TcpClient(AddressFamily.InterNetwork);
        connection.mClient.NoDelay = true;
        mServerConnection = connection;

        int session = mSession;
        Thread thread = new Thread(() =>
        {
            try
            {
                connection.mClient.Connect(endPoint);
                connection.mStream = connection.mClient.GetStream();
            }
            catch (Exception)
            {
                PostEvent(EventKind.CONNECT_FAILED, session, connection, null, null);
                return;
            }
            PostEvent(EventKind.CONNECTED, session, connection, null, null);
            ReadLoop(connection, session);
        });
        thread.IsBackground = true;
        thread.Name = "NetworkConnectionManager connect";
        thread.Start();
    }

    private void SendHello(Connection connection)
    {
        string room = mSearchRoom != null ? mSearchRoom : string.Empty;
        byte[] body = new byte[NetworkMessageBase.IntSize() + NetworkMessageBase.ByteSize() + NetworkMessageBase.BoolSize()
            + NetworkMessageBase.StringSize(room) + NetworkMessageBase.StringSize(mPlayerName)];
        int offset = 0;
        NetworkMessageBase.WriteInt(kMagic, body, ref offset);
        NetworkMessageBase.WriteByte(kProtocolVersion, body, ref offset);
        NetworkMessageBase.WriteBool(mSearchRandom, body, ref offset);
        NetworkMessageBase.WriteString(room, body, ref offset);
        NetworkMessageBase.WriteString(mPlayerName, body, ref offset);
        WriteFrame(connection, kFrameHello, body, NetworkMessageManager.kChannelReliable);
    }

    /// <summary>
    /// Sends a game message to the other side: from a client to its server, from the server to
    /// every client. loopback asks the server to send a client's message back to it.
    /// </summary>
    public void SendGameMessage(int messageId, byte[] payload, bool loopback, int channel)
    {
        if (mRole != Role.SERVER && mRole != Role.CLIENT)
        {
            return;
        }

        byte[] body = MessageBody(messageId, loopback, payload);
        for (int i = mConnections.Count - 1; i >= 0; i--)
        {
            if (i < mConnections.Count && mConnections[i].mActive)
            {
                WriteFrame(mConnections[i], kFrameMessage, body, channel);
            }
        }
    }

    private static byte[] MessageBody(int messageId, bool loopback, byte[] payload)
    {
        byte[] body = new byte[NetworkMessageBase.IntSize() + NetworkMessageBase.BoolSize() + payload.Length];
        int offset = 0;
        NetworkMessageBase.WriteInt(messageId, body, ref offset);
        NetworkMessageBase.WriteBool(loopback, body, ref offset);
        Buffer.BlockCopy(payload, 0, body, offset, payload.Length);
        return body;
    }

    private void WriteFrame(Connection connection, byte kind, byte[] body, int channel)
    {
        if (connection.mStream == null)
        {
            return;
        }

        byte[] packet = new byte[NetworkMessageBase.IntSize() + 1 + body.Length];
        int offset = 0;
        NetworkMessageBase.WriteInt(1 + body.Length, packet, ref offset);
        NetworkMessageBase.WriteByte(kind, packet, ref offset);
        Buffer.BlockCopy(body, 0, packet, offset, body.Length);

        try
        {
            lock (connection.mWriteLock)
            {
                if (channel == NetworkMessageManager.kChannelUnreliable && !connection.mClient.Client.Poll(0, SelectMode.SelectWrite))
                {
                    return;
                }
                connection.mStream.Write(packet, 0, packet.Length);
            }
        }
        catch (Exception)
        {
            // Handled as a lost connection in the next Update.
            PostEvent(EventKind.CLOSED, mSession, connection, null, null);
        }
    }

    private void AcceptLoop(TcpListener listener, int session)
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                Connection connection = new Connection();
                connection.mClient = client;
                connection.mStream = client.GetStream();
                connection.mIsServerSide = true;
                PostEvent(EventKind.ACCEPTED, session, connection, null, null);

                Thread thread = new Thread(() => ReadLoop(connection, session));
                thread.IsBackground = true;
                thread.Name = "NetworkConnectionManager read";
                thread.Start();
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    private void ReadLoop(Connection connection, int session)
    {
        byte[] header = new byte[NetworkMessageBase.IntSize()];
        try
        {
            while (true)
            {
                if (!ReadFully(connection.mStream, header))
                {
                    break;
                }
                int offset = 0;
                int length = NetworkMessageBase.ReadInt(header, ref offset);
                if (length < 1 || length > kMaxFrameSize)
                {
                    break;
                }
                byte[] frame = new byte[length];
                if (!ReadFully(connection.mStream, frame))
                {
                    break;
                }
                PostEvent(EventKind.FRAME, session, connection, frame, null);
            }
        }
        catch (Exception)
        {
            // Closed or failed: reported below.
        }
        PostEvent(EventKind.CLOSED, session, connection, null, null);
    }

    private static bool ReadFully(NetworkStream stream, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int count = stream.Read(buffer, read, buffer.Length - read);
            if (count <= 0)
            {
                return false;
            }
            read += count;
        }
        return true;
    }

    private void DiscoveryLoop(UdpClient listener, int session)
    {
        try
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = listener.Receive(ref from);
                PostEvent(EventKind.ADVERT, session, null, data, from);
            }
        }
        catch (Exception)
        {
            // The listener was closed.
        }
    }

    private void PostEvent(EventKind kind, int session, Connection connection, byte[] data, IPEndPoint from)
    {
        NetEvent netEvent = new NetEvent();
        netEvent.mKind = kind;
        netEvent.mSession = session;
        netEvent.mConnection = connection;
        netEvent.mData = data;
        netEvent.mFrom = from;
        lock (mEvents)
        {
            mEvents.Add(netEvent);
        }
    }

    private void RemoveConnection(Connection connection)
    {
        mConnections.Remove(connection);
        CloseSocket(connection);
    }

    private static void CloseSocket(Connection connection)
    {
        try
        {
            connection.mClient.Close();
        }
        catch (Exception)
        {
        }
    }

    private static byte[] CopyBody(byte[] frame, int offset)
    {
        byte[] body = new byte[frame.Length - offset];
        Buffer.BlockCopy(frame, offset, body, 0, body.Length);
        return body;
    }

    private float Now()
    {
        return (float)mClock.Elapsed.TotalSeconds;
    }

    private int ClockMilliseconds()
    {
        return (int)mClock.ElapsedMilliseconds;
    }

    #endregion
}
