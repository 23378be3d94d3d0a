// Stand-in for UNET's matchmaker (UnityEngine.Networking.Match, .Types): NetworkMatch keeps a static
// in-memory list of matches in this process and answers Create/List/Join on the next frame.
// Written from the game's calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { }

    public class NetworkAccessToken { }
}

namespace UnityEngine.Networking.Match
{
    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        internal MatchInfo(NetworkID networkId, NetworkAccessToken accessToken)
        {
            this.networkId = networkId;
            this.accessToken = accessToken;
        }

        public NetworkID networkId { get; private set; }
        public NetworkAccessToken accessToken { get; private set; }
    }

    /// <summary>
    /// Only the id is carried here; UNET's MatchInfoSnapshot also reports the match name, current
    /// and maximum size, and whether the match is private.
    /// </summary>
    public class MatchInfoSnapshot
    {
        internal MatchInfoSnapshot(NetworkID networkId) { this.networkId = networkId; }

        public NetworkID networkId { get; private set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        class Listed
        {
            public NetworkID id;
            public string name;
            public bool advertise;
            public string password;
            public NetworkAccessToken token;
        }

        static readonly List<Listed> matches = new List<Listed>();
        static ulong lastId;

        /// <summary>
        /// UNET's matchmaker limits a match to matchSize players, but this stub ignores matchSize,
        /// the Elo score, the request domain and both addresses, so a join never fails for a full
        /// match.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Listed match = new Listed { id = (NetworkID)(++lastId), name = matchName ?? "", advertise = matchAdvertise, password = matchPassword ?? "", token = new NetworkAccessToken() };
            matches.Add(match);
            Loopback.Later(() => callback(true, "", new MatchInfo(match.id, match.token)));
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> found = matches
                .Where(m => m.advertise && (string.IsNullOrEmpty(matchNameFilter) || m.name.Contains(matchNameFilter)))
                .Where(m => !filterOutPrivateMatchesFromResults || m.password == "")
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize)
                .Select(m => new MatchInfoSnapshot(m.id)).ToList();
            Loopback.Later(() => callback(true, "", found));
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Listed match = matches.FirstOrDefault(m => m.id == netId);
            if (match == null) Loopback.Later(() => callback(false, "Match not found", null));
            else if (match.password != (matchPassword ?? "")) Loopback.Later(() => callback(false, "Wrong password", null));
            else Loopback.Later(() => callback(true, "", new MatchInfo(match.id, match.token)));
        }

        /// <summary>Called when the server that hosted the match shuts down.</summary>
        internal static void Unlist(NetworkID id) { matches.RemoveAll(m => m.id == id); }
    }
}
