// Stand-in for Unity's old networking types used by UFE (removed from current Unity): player, message info, errors.

public enum NetworkConnectionError
{
    ConnectionFailed = 15
}

public struct NetworkPlayer
{
}

public struct NetworkMessageInfo
{
}

public static class Network
{
    /// <summary>The local player.</summary>
    public static NetworkPlayer player
    {
        get { return new NetworkPlayer(); }
    }
}
