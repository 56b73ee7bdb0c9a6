// Stand-in for UFE (Universal Fighting Engine): the base of network back-ends (connection calls, events and their raisers).
using UnityEngine;

public enum NetworkState
{
    Disconnected,
    Client,
    Server
}

public abstract class MultiplayerAPI : MonoBehaviour
{
    public delegate void PlayerConnectionHandler(NetworkPlayer player);
    public delegate void ConnectionHandler();
    public delegate void ConnectionErrorHandler(NetworkConnectionError error);
    public delegate void MessageReceivedHandler(byte[] bytes, NetworkMessageInfo info);

    public event PlayerConnectionHandler OnPlayerConnectedToServer;
    public event ConnectionHandler OnServerConnectionSuccess;
    public event ConnectionHandler OnServerStarted;
    public event ConnectionErrorHandler OnServerInitializationError;
    public event ConnectionErrorHandler OnLanGamesDiscoveryError;
    public event MessageReceivedHandler OnMessageReceived;

    public abstract int Connections { get; }
    public abstract NetworkPlayer NetworkPlayer { get; }
    public abstract float SendRate { get; set; }

    public abstract void Connect(string ip, int port);
    public abstract bool Disconnect();
    public abstract int GetLastPing();
    public abstract void FindLanGames();
    public abstract NetworkState GetConnectionState();
    public abstract void StartServer(int maxConnections, int listenPort, bool useNat);
    public abstract bool StopServer();
    protected abstract bool SendNetworkMessage(byte[] bytes);

    public void Connect()
    {
        Connect(null, 0);
    }

    /// <summary>Sends a message in its serialized form (first byte = message type).</summary>
    public bool SendNetworkMessage<T>(NetworkMessage<T> message)
    {
        return SendNetworkMessage(message.Serialize());
    }

    protected void RaiseOnPlayerConnectedToServer(NetworkPlayer player)
    {
        if (OnPlayerConnectedToServer != null)
            OnPlayerConnectedToServer(player);
    }

    protected void RaiseOnServerConnectionSuccess()
    {
        if (OnServerConnectionSuccess != null)
            OnServerConnectionSuccess();
    }

    protected void RaiseOnServerStarted()
    {
        if (OnServerStarted != null)
            OnServerStarted();
    }

    protected void RaiseOnServerInitializationError(NetworkConnectionError error)
    {
        if (OnServerInitializationError != null)
            OnServerInitializationError(error);
    }

    protected void RaiseOnLanGamesDiscoveryError(NetworkConnectionError error)
    {
        if (OnLanGamesDiscoveryError != null)
            OnLanGamesDiscoveryError(error);
    }

    protected void RaiseOnMessageReceived(byte[] bytes, NetworkMessageInfo info)
    {
        if (OnMessageReceived != null)
            OnMessageReceived(bytes, info);
    }
}
