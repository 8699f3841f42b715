// Stand-in for the GameSparks server (the service no longer runs; a game's server is not rebuilt):
// plain and in memory. It keeps accounts, the signed-in player, bought virtual goods and
// challenges; its friends list, leaderboards, script data and availability are what its operator
// sets through the static calls below. It logs each request and answer as JSON.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    public static class GameSparksServer
    {
        private static readonly List<Account> _accounts = new List<Account>();
        private static readonly List<GSData> _friends = new List<GSData>();
        private static readonly Dictionary<string, List<GSData>> _leaderboards = new Dictionary<string, List<GSData>>();
        private static readonly Dictionary<string, GSData> _scriptData = new Dictionary<string, GSData>();
        private static readonly Dictionary<string, string> _challengeCreators = new Dictionary<string, string>();
        private static Account _player;
        private static bool _available = true;
        private static int _lastId;

        public static bool Authenticated => _player != null;

        /// <summary>Adds a friend to the friends list, or sets whether that friend is online.</summary>
        public static void SetFriend(string id, string displayName, bool online)
        {
            _friends.RemoveAll(x => x.GetString("id") == id);
            _friends.Add(Data("id", id, "displayName", displayName, "online", online));
        }

        public static void AddLeaderboardRow(string leaderboard, string userId, string userName, string country, int score)
        {
            _leaderboards.TryAdd(leaderboard, new List<GSData>());
            _leaderboards[leaderboard].Add(Data("userId", userId, "userName", userName, "country", country, "SCORER", score));
        }

        /// <summary>The script data of every answer to that event key, or to that kind of request.</summary>
        public static void SetScriptData(string eventKeyOrRequestKind, string json) =>
            _scriptData[eventKeyOrRequestKind] = JsonSerializer.Deserialize<GSData>(json);

        /// <summary>Sets the signed-in account's currencies and country.</summary>
        public static void SetAccount(int currency1, int currency6, string country)
        {
            _player.Currency1 = currency1;
            _player.Currency6 = currency6;
            _player.Country = country;
        }

        /// <summary>While unavailable, every request answers an error, as when the connection is lost.</summary>
        public static void SetAvailable(bool available) => _available = available;

        public static void Reset()
        {
            _accounts.Clear();
            _friends.Clear();
            _leaderboards.Clear();
            _scriptData.Clear();
            _challengeCreators.Clear();
            _player = null;
            _available = true;
            _lastId = 0;
        }

        internal static GSData Handle(GSData request)
        {
            Debug.Log("GameSparks request: " + request.JSON);
            string kind = request.GetString("kind");
            var answer = _available ? Answer(kind, request) : Error("connection", "UNAVAILABLE");
            if (!answer.BaseData.ContainsKey("error") && _scriptData.TryGetValue(request.GetString("eventKey") ?? kind, out var scriptData))
            {
                answer.BaseData["scriptData"] = scriptData;
            }
            Debug.Log("GameSparks answer: " + answer.JSON);
            return answer;
        }

        private static GSData Answer(string kind, GSData request)
        {
            string Get(string name) => request.GetString(name);
            switch (kind)
            {
                case "RegistrationRequest":
                    if (_accounts.Exists(x => x.UserName == Get("userName")))
                    {
                        return Error("USERNAME", "TAKEN");
                    }
                    _accounts.Add(new Account { UserName = Get("userName"), Password = Get("password"), DisplayName = Get("displayName"), UserId = NewId("player") });
                    return SignIn(_accounts[^1], true);
                case "AuthenticationRequest":
                    var account = _accounts.Find(x => x.UserName == Get("userName") && x.Password == Get("password"));
                    return account == null ? Error("DETAILS", "UNRECOGNISED") : SignIn(account, false);
                case "SteamConnectRequest":
                    return Connect("steam:", Get("sessionTicket"));
                case "PSNConnectRequest":
                    return Connect("psn:", Get("authorizationCode"));
                case "ListGameFriendsRequest":
                    return Data("friends", _friends.ToList());
                case "LeaderboardDataRequest":
                case "AroundMeLeaderboardRequest":
                    return Leaderboard(Get("leaderboardShortCode"), request.GetInt("entryCount") ?? 0, kind == "AroundMeLeaderboardRequest");
                case "CreateChallengeRequest":
                    string challengeId = NewId("challenge");
                    _challengeCreators[challengeId] = _player?.UserId;
                    return Data("challengeInstanceId", challengeId);
                // In this stub any id is joined, even one that was never created, where GameSparks
                // answers with an error for an unknown challenge.
                case "JoinChallengeRequest":
                    return Data("challengeInstanceId", Get("challengeInstanceId"), "joined", true);
                case "WithdrawChallengeRequest":
                    bool mine = _challengeCreators.TryGetValue(Get("challengeInstanceId"), out var creator) && creator == _player?.UserId;
                    return mine && _challengeCreators.Remove(Get("challengeInstanceId"))
                        ? Data("challengeInstanceId", Get("challengeInstanceId"))
                        : Error("challengeInstanceId", "NOT_YOURS");
                case "MatchDetailsRequest":
                    return Data("matchId", Get("matchId"));
                // This stub answers only empty data, plus any script data set for the eventKey.
                // GameSparks runs the event's Cloud Code instead.
                case "LogEventRequest":
                    return Data();
            }

            // The rest act on the signed-in account.
            if (_player == null)
            {
                return Error("authentication", "NOTAUTHORIZED");
            }
            switch (kind)
            {
                case "ChangeUserDetailsRequest":
                    if (Get("newPassword") != null)
                    {
                        if (Get("oldPassword") != _player.Password)
                        {
                            return Error("OLD_PASSWORD", "NOT_VALID");
                        }
                        _player.Password = Get("newPassword");
                    }
                    _player.UserName = Get("userName") ?? _player.UserName;
                    _player.DisplayName = Get("displayName") ?? _player.DisplayName;
                    return Data();
                case "AccountDetailsRequest":
                    return Data("displayName", _player.DisplayName, "userId", _player.UserId, "currency1", _player.Currency1, "currency6", _player.Currency6,
                        "location", Data("country", _player.Country), "virtualGoods", _player.VirtualGoods);
                case "BuyVirtualGoodsRequest":
                    string good = Get("shortCode");
                    // This stub ignores currencyType and never checks or charges a balance, unlike
                    // GameSparks, which deducts the good's cost from the player's currency.
                    _player.VirtualGoods.BaseData[good] = (_player.VirtualGoods.GetInt(good) ?? 0) + (request.GetInt("quantity") ?? 1);
                    return Data();
                default:
                    return Error("kind", "UNKNOWN");
            }
        }

        // A Steam ticket or PSN code stands for one account, made the first time it is seen.
        private static GSData Connect(string platform, string ticket)
        {
            if (string.IsNullOrEmpty(ticket))
            {
                return Error("ticket", "INVALID");
            }
            var account = _accounts.Find(x => x.Ticket == platform + ticket);
            if (account != null)
            {
                return SignIn(account, false);
            }
            _accounts.Add(new Account { Ticket = platform + ticket, DisplayName = ticket, UserId = NewId("player") });
            return SignIn(_accounts[^1], true);
        }

        private static GSData SignIn(Account account, bool isNew)
        {
            _player = account;
            return Data("displayName", account.DisplayName, "userId", account.UserId, "newPlayer", isNew);
        }

        // Rows by score, ranked from 1: the first entryCount, or around the signed-in player (from
        // the top when not on the board) entryCount above and below.
        private static GSData Leaderboard(string shortCode, int entryCount, bool aroundMe)
        {
            var rows = _leaderboards.GetValueOrDefault(shortCode, new List<GSData>()).OrderByDescending(x => x.GetInt("SCORER")).ToList();
            int me = aroundMe ? System.Math.Max(0, rows.FindIndex(x => x.GetString("userId") == _player?.UserId)) : 0;
            int first = aroundMe ? System.Math.Max(0, me - entryCount) : 0;
            int count = aroundMe ? me - first + entryCount + 1 : entryCount;
            return Data("data", rows.Skip(first).Take(count).Select((x, i) => new GSData(x.BaseData) { BaseData = { ["rank"] = first + i + 1 } }).ToList());
        }

        private static string NewId(string prefix) => prefix + ++_lastId;

        private static GSData Error(string name, string value) => Data("error", Data(name, value));

        private static GSData Data(params object[] namesAndValues)
        {
            var data = new GSData();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                data.BaseData[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return data;
        }

        private class Account
        {
            public string UserName;
            public string Password;
            public string DisplayName;
            public string UserId;
            public string Ticket;
            public string Country;
            public int Currency1;
            public int Currency6;
            public readonly GSData VirtualGoods = new GSData();
        }
    }
}
