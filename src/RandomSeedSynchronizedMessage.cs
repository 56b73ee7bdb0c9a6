/*
 * Confirms, with player index, frame and seed, that a client has seeded its random number
 * generator; the int payload travels as four bytes.
 */
using System;
using System.IO;

/// <summary>
/// Message for when a client has synchronized their random number generator.
/// </summary>
public class RandomSeedSynchronizedMessage : NetworkMessage<int>
{
    public RandomSeedSynchronizedMessage(int playerIndex, long currentFrame, int randomSeed) : base(NetworkMessageType.RandomSeedSynchronized, playerIndex, currentFrame, randomSeed) {}
    /// <summary>
    /// Rebuilding from bytes throws FormatException when the decoded type isn't
    /// RandomSeedSynchronized.
    /// </summary>
    public RandomSeedSynchronizedMessage(byte[] serializedNetworkMessage) : base(serializedNetworkMessage)
    {
        if (MessageType != NetworkMessageType.RandomSeedSynchronized) throw new FormatException($"The message type was {MessageType}, but it should have been {NetworkMessageType.RandomSeedSynchronized}.");
    }

    /// <summary>
    /// ReadFromStream reads back these same four bytes.
    /// </summary>
    protected override void AddToStream(BinaryWriter writer, int data)
    {
        writer.Write(data);
    }

    protected override int ReadFromStream(BinaryReader reader)
    {
        return reader.ReadInt32();
    }
}
