// Not a UNET type: stands in for the other phone of a multiplayer match. A second device in this
// process, a plain NetworkClient that finds the first listed match, joins it and, once connected, sends
// the hello its caller makes from its connection id; it keeps what it receives, read by the caller's
// reader, and sends what it is given. The host's commands and the tests use it.
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class OtherPhone
    {
        readonly NetworkClient client = new NetworkClient();

        /// <summary>The messages received, in order, as the reader read them.</summary>
        public readonly List<MessageBase> received = new List<MessageBase>();

        /// <summary>Joins the first listed match; keeps the messages with the kept ids, read with read.</summary>
        public OtherPhone(short helloType, Func<int, MessageBase> hello, Func<NetworkMessage, MessageBase> read, params short[] kept)
        {
            foreach (short msgType in kept) client.RegisterHandler(msgType, m => received.Add(read(m)));
            client.RegisterHandler(MsgType.Connect, m => Send(helloType, hello(id)));
            NetworkMatch match = new GameObject("OtherPhone").AddComponent<NetworkMatch>();
            match.ListMatches(0, 20, "", true, 0, 0, (ok, info, list) =>
            {
                if (list.Count == 0) Debug.LogError("OtherPhone: no match listed");
                else match.JoinMatch(list[0].networkId, "", "", "", 0, 0, (joined, joinInfo, matchInfo) => client.Connect(matchInfo));
            });
        }

        /// <summary>Its connection id on the match's server (its player id).</summary>
        public int id { get { return client.connection.connectionId; } }

        public void Send(short msgType, MessageBase message)
        {
            client.Send(msgType, message);
        }
    }
}
