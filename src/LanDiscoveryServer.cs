using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class LanDiscoveryServer : MonoBehaviour {
    protected UdpClient sender;
    public float timeBetweenBroadcasts = 5;
    public int remotePort = 19784;
    // Where the packets go: the whole local network by default.
    public string address = IPAddress.Broadcast.ToString();
    protected int localPort = 1234;

    protected virtual void Start() {
        sender = new UdpClient(localPort, AddressFamily.InterNetwork);
        IPEndPoint remoteEnd = new IPEndPoint(IPAddress.Parse(address), remotePort);
        // Sets the endpoint as the default, so Send needs no address.
        sender.Connect(remoteEnd);

        // The first packet goes out at once, then one every timeBetweenBroadcasts seconds.
        InvokeRepeating("SendData", 0, timeBetweenBroadcasts);
    }

    // Closing the socket frees localPort, so a later server (after a scene reload, say) can bind it.
    protected virtual void OnDestroy() {
        if (sender != null) {
            sender.Close();
        }
    }

    protected virtual void SendData() {
        byte[] data = new byte[0];
        sender.Send(data, data.Length);
    }
}
