// Stand-in for UNET's transport (UnityEngine.Networking): NetworkServer, NetworkClient,
// NetworkConnection, ClientScene and Utility run in-process. A connection's Send writes the message
// with NetworkWriter; the bytes are queued and, on the next frame, read back on the other side and
// handed to the handler registered there for that message id. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers;
        internal NetworkConnection peer;
        internal bool open = true;

        internal NetworkConnection(int id, Dictionary<short, NetworkMessageDelegate> handlers)
        {
            connectionId = id;
            this.handlers = handlers;
        }

        public int connectionId { get; private set; }

        internal bool Send(short msgType, MessageBase msg)
        {
            if (!open || peer == null) return false;
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            Loopback.Post(peer, msgType, writer.ToArray());
            return true;
        }

        internal void Close()
        {
            open = false;
            if (peer != null) peer.open = false;
        }
    }

    public static class NetworkServer
    {
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly List<NetworkConnection> clients = new List<NetworkConnection>();
        static NetworkID match;
        static int lastRemoteId;

        public static bool active { get; private set; }

        /// <summary>The server's side of each connected client.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections { get { return clients.AsReadOnly(); } }

        /// <summary>Serves the match: clients of this process that join it connect here.</summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            active = true;
            match = matchInfo.networkId;
            lastRemoteId = 0;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool sent = true;
            foreach (NetworkConnection c in clients.ToArray()) sent &= c.Send(msgType, msg);
            return sent;
        }

        /// <summary>Disconnects every client (each gets Disconnect), forgets the handlers and takes the match off the list.</summary>
        public static void Shutdown()
        {
            foreach (NetworkConnection c in clients.ToArray())
            {
                c.Close();
                Loopback.Post(c.peer, MsgType.Disconnect, new byte[0]);
            }
            clients.Clear();
            handlers.Clear();
            active = false;
            NetworkMatch.Unlist(match);
        }

        /// <summary>A pair of connections with one id (0 for the local client, then 1, 2 ...); both sides get Connect. Null when nothing listens there.</summary>
        internal static NetworkConnection Accept(Dictionary<short, NetworkMessageDelegate> clientHandlers, bool local, NetworkID matchId)
        {
            if (!active || (!local && matchId != match)) return null;
            int id = local ? 0 : ++lastRemoteId;
            NetworkConnection server = new NetworkConnection(id, handlers);
            NetworkConnection client = new NetworkConnection(id, clientHandlers);
            server.peer = client;
            client.peer = server;
            clients.Add(server);
            Loopback.Post(server, MsgType.Connect, new byte[0]);
            Loopback.Post(client, MsgType.Connect, new byte[0]);
            return client;
        }

        internal static void Drop(NetworkConnection server)
        {
            clients.Remove(server);
            server.Close();
            Loopback.Post(server, MsgType.Disconnect, new byte[0]);
        }
    }

    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkConnection connection { get; private set; }
        public bool isConnected { get { return connection != null && connection.open; } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        /// <summary>Connects to the server of this process that listens for the match; without one, the client gets Disconnect.</summary>
        public void Connect(MatchInfo matchInfo) { Attach(false, matchInfo.networkId); }

        internal void Attach(bool local, NetworkID matchId)
        {
            connection = NetworkServer.Accept(handlers, local, matchId);
            if (connection != null) return;
            Debug.LogError("No server in this process listens for match " + (ulong)matchId);
            connection = new NetworkConnection(0, handlers) { open = false };
            Loopback.Post(connection, MsgType.Disconnect, new byte[0]);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (connection == null)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return connection.Send(msgType, msg);
        }

        /// <summary>Leaves the server, which gets Disconnect; this client's own handlers hear nothing.</summary>
        public void Shutdown()
        {
            if (isConnected) NetworkServer.Drop(connection.peer);
        }
    }

    public static class ClientScene
    {
        /// <summary>The host's own client, on the server of this process.</summary>
        public static NetworkClient ConnectLocalServer()
        {
            NetworkClient client = new NetworkClient();
            client.Attach(true, default(NetworkID));
            return client;
        }
    }

    public static class Utility
    {
        public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken) { }
    }

    /// <summary>Not a UNET type: delivers, in the next frame, what was sent in this one.</summary>
    internal static class Loopback
    {
        internal static void Later(Action action) { Engine.NextFrame(action); }

        internal static void Post(NetworkConnection target, short msgType, byte[] bytes)
        {
            Later(() =>
            {
                if (!target.open && msgType != MsgType.Disconnect) return;
                NetworkMessageDelegate handler;
                if (target.handlers.TryGetValue(msgType, out handler))
                    handler(new NetworkMessage { msgType = msgType, conn = target, reader = new NetworkReader(bytes) });
                else if (msgType != MsgType.Connect && msgType != MsgType.Disconnect)
                    Debug.LogError("Unknown message ID " + msgType + " connId:" + target.connectionId);
            });
        }
    }
}
