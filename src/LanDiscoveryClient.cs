using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class LanDiscoveryClient : MonoBehaviour {
    protected UdpClient receiver;
    public int remotePort = 19784;

    public void StartReceivingIP() {
        try {
            // Repeat calls do nothing, so only one socket binds remotePort and only one receive
            // loop runs.
            if (receiver == null) {
                receiver = new UdpClient(remotePort);
                receiver.BeginReceive(ReceiveData, null);
            }
        }
        catch (SocketException ex) {
            // If binding fails, receiver stays null, so a later call can try again.
            Debug.Log(ex.Message);
        }
    }
    // Closing the socket frees remotePort for a later client. receiver is cleared first, so the
    // receive that the close ends stops at the check in ReceiveData.
    protected void OnDestroy() {
        UdpClient closing = receiver;
        receiver = null;
        if (closing != null) {
            closing.Close();
        }
    }
    protected void ReceiveData(IAsyncResult result) {
        if (receiver == null) {
            return;
        }
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        receiver.EndReceive(result, ref from);
        // Re-arms the receive so the next packet is also picked up.
        receiver.BeginReceive(ReceiveData, null);
    }
}
