/*
 * Wraps a hit report as one string inside a network message tagged HitData, with a player index
 * and frame. The two overrides write and read that string, and the byte constructor accepts only
 * HitData messages.
 */
using System;
using System.IO;
using UnityEngine;

public class HitDataMessage : NetworkMessage<HitDataMessage.RemoteHitData> {

    public class RemoteHitData {
        public string msg = string.Empty;
    }
    byte[] serializedMessage;

    public HitDataMessage(int playerIndex,long currentFrame, RemoteHitData hitData)
        : base(NetworkMessageType.HitData,playerIndex,currentFrame, hitData) {
    }
    public HitDataMessage(byte[] serializedNetworkMessage)
        : base(serializedNetworkMessage) {
        if (MessageType != NetworkMessageType.HitData) {
            throw new FormatException(string.Format("The message type was {0}, but it should have been {1}.", MessageType, NetworkMessageType.HitData));
        }
    }
    protected override void AddToStream(BinaryWriter writer, RemoteHitData data) {
        // BinaryWriter puts the string's length before its text, so ReadString in ReadFromStream
        // reads back exactly this string.
        writer.Write(data.msg);
    }
    protected override RemoteHitData ReadFromStream(BinaryReader reader) {
        return new RemoteHitData() {
            msg = reader.ReadString()
        };
    }

    string FormattedVector3(Vector3 v) {
        return string.Format("({0:#.###},{1:#.###},{2:#.###})", v.x, v.y, v.z);
    }
}
