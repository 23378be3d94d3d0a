/*
 * Fetches the current time from an NTP server on a background thread and hands it back through
 * numbered tickets. DiscoverNetworkTime bumps a static counter and starts a thread that sends a
 * 48-byte request and decodes the reply. It returns the ticket at once, and the thread later
 * stores its result in a static dictionary under that dictionary's lock. GetNetworkTime polls the
 * dictionary. It returns false until the result arrives, and keeps returning false if the request
 * threw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
public class RemoteDate
{
    static Dictionary<int, DateTime> remoteDateTimes = new Dictionary<int, DateTime>();
    static int index;

    public RemoteDate()
    {

    }

    public static int DiscoverNetworkTime()
    {
        index++;

        byte[] ntpData = new byte[48];
        ntpData[0] = 0x1B;

        // The ticket is copied into a local so the thread keys its result by this call's value,
        // even if a later call increments index first.
        int localIndex = index;

        Thread thread = new Thread(() =>
            {
                try
                {
                    var addresses = Dns.GetHostEntry("pool.ntp.org").AddressList;
                    var ipEndPoint = new IPEndPoint(addresses[0], 123);
                    using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    socket.ReceiveTimeout = 5000;
                    socket.SendTimeout = 5000;

                    socket.Connect(ipEndPoint);

                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                    socket.Close();

                    // Bytes 40 to 47 of the reply hold the transmit timestamp as big-endian 32-bit
                    // whole seconds and a 32-bit fraction, counted from 1900.
                    ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
                    ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

                    // The fraction is scaled to milliseconds by dividing by 2^32; for example, a
                    // fraction of 0x80000000 adds 500 ms to the whole seconds times 1000.
                    var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    DateTime networkTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

                    // Written from the worker thread into the shared Dictionary under its lock; Add
                    // throws on a duplicate key, and any error only leaves the ticket without a
                    // result.
                    lock (remoteDateTimes) remoteDateTimes.Add(localIndex, networkTime);
                }
                catch (System.Exception)
                {
                    return;
                }
            });
        thread.Start();
        return localIndex;
    }

    public bool GetNetworkTime(int index, out System.DateTime datatime)
    {
        var result = false;
        // The read takes the same lock the worker thread uses for Add, so a lookup never races
        // with a write.
        lock (remoteDateTimes) result = remoteDateTimes.TryGetValue(index, out datatime);
        return result;
    }
}
