// Stand-in for Photon (classic PUN game server and client): ExitGames.Client.Photon's Hashtable and the custom-type registry of PhotonPeer.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: like a Dictionary, but reading a missing key gives null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return key != null && TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        private static readonly Dictionary<Type, Tuple<byte, SerializeMethod, DeserializeMethod>> CustomTypes =
            new Dictionary<Type, Tuple<byte, SerializeMethod, DeserializeMethod>>();

        static PhotonPeer()
        {
            UnityEngine.Host.Resetting += CustomTypes.Clear;
        }

        /// <summary>False when the type or the code is already registered.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            foreach (var entry in CustomTypes)
            {
                if (entry.Key == customType || entry.Value.Item1 == code) return false;
            }
            CustomTypes[customType] = Tuple.Create(code, serializeMethod, constructor);
            return true;
        }

        /// <summary>What a receiver gets for sent content: a registered type goes through its serialize and deserialize methods.</summary>
        internal static object Transfer(object content)
        {
            Tuple<byte, SerializeMethod, DeserializeMethod> custom;
            if (content == null || !CustomTypes.TryGetValue(content.GetType(), out custom)) return content;
            return custom.Item3(custom.Item2(content));
        }
    }
}
