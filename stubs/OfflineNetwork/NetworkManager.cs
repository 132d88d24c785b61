// Stand-in for the local-network plugin (namespace OfflineNetwork), not the plugin itself, written
// from its callers: a star network over loopback TCP. The host listens on 127.0.0.1 at the start's
// port; a client's message reaches the host and every other client, the host's reaches every client,
// and no one gets their own. Each message is a length-prefixed string; a client first sends its id
// and name. The callbacks are handed over on the main thread, in this object's Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace OfflineNetwork
{
    public enum ServerResponse
    {
        userConnected,
        userLeft,
        messageReceived
    }

    public enum ClientResponse
    {
        messageReceived,
        serverDisconnected
    }

    public class UserDetails
    {
        public string id;
        public string name;
        public string connectedServerId;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager current;
        public static bool isServer;
        public static bool isClient;
        public static UserDetails userDetails;
        public static string userName;
        public bool flipAlert;

        static Action<ServerResponse, int, string, string, string> serverCallback;
        static Action<ClientResponse, int, string, string, string, string> clientCallback;

        class Peer
        {
            public string id;
            public string name;
            public TcpClient socket;
            public BinaryWriter writer;
        }

        readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        readonly List<Peer> peers = new List<Peer>();
        TcpListener listener;

        public void Host(string playerName, int port)
        {
            Begin(playerName);
            isServer = true;
            userDetails.connectedServerId = userDetails.id;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Join(string playerName, int port)
        {
            Begin(playerName);
            isClient = true;
            userDetails.connectedServerId = "127.0.0.1:" + port;
            Peer server = Open(new TcpClient("127.0.0.1", port));
            server.writer.Write(userDetails.id);
            server.writer.Write(playerName);
            peers.Add(server);
            new Thread(() => Read(server)) { IsBackground = true }.Start();
        }

        void Begin(string playerName)
        {
            current = this;
            userName = playerName;
            userDetails = new UserDetails { id = Guid.NewGuid().ToString("N"), name = playerName };
        }

        static Peer Open(TcpClient socket)
        {
            return new Peer { socket = socket, writer = new BinaryWriter(socket.GetStream()) };
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Peer client = Open(listener.AcceptTcpClient());
                    new Thread(() => Read(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        void Read(Peer peer)
        {
            try
            {
                BinaryReader reader = new BinaryReader(peer.socket.GetStream());
                if (isServer)
                {
                    peer.id = reader.ReadString();
                    peer.name = reader.ReadString();
                    inbox.Enqueue(() =>
                    {
                        peers.Add(peer);
                        serverCallback?.Invoke(ServerResponse.userConnected, 0, peer.id, peer.name, null);
                    });
                }
                while (true)
                {
                    string message = reader.ReadString();
                    inbox.Enqueue(() => Received(peer, message));
                }
            }
            catch (Exception)
            {
                inbox.Enqueue(() =>
                {
                    if (!peers.Remove(peer)) return;
                    if (isServer) serverCallback?.Invoke(ServerResponse.userLeft, 0, peer.id, peer.name, null);
                    else clientCallback?.Invoke(ClientResponse.serverDisconnected, 0, null, null, null, null);
                });
            }
        }

        void Received(Peer from, string message)
        {
            if (isClient)
            {
                clientCallback?.Invoke(ClientResponse.messageReceived, 0, null, null, message, null);
                return;
            }
            foreach (Peer peer in peers.ToArray())
            {
                if (peer != from) Send(peer, message);
            }
            serverCallback?.Invoke(ServerResponse.messageReceived, 0, from.id, from.name, message);
        }

        static void Send(Peer peer, string message)
        {
            try
            {
                peer.writer.Write(message);
                peer.writer.Flush();
            }
            catch (Exception)
            {
                // The peer has gone; its reader reports it.
            }
        }

        public static void RegisterServerCallback(Action<ServerResponse, int, string, string, string> callback)
        {
            serverCallback = callback;
        }

        public static void RegisterClientCallback(Action<ClientResponse, int, string, string, string, string> callback)
        {
            clientCallback = callback;
        }

        public static void DeregisterCallbacks()
        {
            serverCallback = null;
            clientCallback = null;
        }

        // From the host: to every client. From a client: to the host, which passes it on to the others.
        public static void SendToAllClients(string message)
        {
            foreach (Peer peer in current.peers.ToArray()) Send(peer, message);
        }

        void Update()
        {
            while (inbox.TryDequeue(out Action callback)) callback();
        }

        void OnDestroy()
        {
            listener?.Stop();
            foreach (Peer peer in peers) peer.socket.Close();
            peers.Clear();
            if (current == this) current = null;
            isServer = isClient = false;
        }
    }
}
