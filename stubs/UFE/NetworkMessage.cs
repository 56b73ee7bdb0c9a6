// Stand-in for UFE (Universal Fighting Engine): network messages as bytes (type, player, frame, then the payload).
using System.IO;

public enum NetworkMessageType : byte
{
    HitData = 1,
    RandomSeedSynchronization = 2,
    RandomSeedSynchronized = 3
}

public abstract class NetworkMessage<T>
{
    private T _data;
    private byte[] _payload;

    protected NetworkMessage(NetworkMessageType type, int playerIndex, long currentFrame, T data)
    {
        MessageType = type;
        PlayerIndex = playerIndex;
        CurrentFrame = currentFrame;
        _data = data;
    }

    /// <summary>
    /// Decodes the header at once, so a derived constructor can check MessageType; the payload is
    /// read with ReadFromStream on first access to Data.
    /// </summary>
    protected NetworkMessage(byte[] serializedNetworkMessage)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(serializedNetworkMessage)))
        {
            MessageType = (NetworkMessageType)reader.ReadByte();
            PlayerIndex = reader.ReadInt32();
            CurrentFrame = reader.ReadInt64();
            _payload = reader.ReadBytes(serializedNetworkMessage.Length - (int)reader.BaseStream.Position);
        }
    }

    public NetworkMessageType MessageType { get; private set; }
    public int PlayerIndex { get; private set; }
    public long CurrentFrame { get; private set; }

    public T Data
    {
        get
        {
            if (_payload != null)
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(_payload)))
                {
                    _data = ReadFromStream(reader);
                }
                _payload = null;
            }
            return _data;
        }
    }

    public byte[] Serialize()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)MessageType);
                writer.Write(PlayerIndex);
                writer.Write(CurrentFrame);
                AddToStream(writer, Data);
            }
            return stream.ToArray();
        }
    }

    protected abstract void AddToStream(BinaryWriter writer, T data);
    protected abstract T ReadFromStream(BinaryReader reader);
}
