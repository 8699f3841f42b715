// Stand-in for the GameSparks SDK (no registry serves it): each answer, with the fields the game
// reads from it.
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        public bool HasErrors => Errors != null;

        public GSData Errors => Payload.GetGSData("error");

        public GSData ScriptData => Payload.GetGSData("scriptData") ?? new GSData();

        public string JSONString => Payload.JSON;

        protected internal GSData Payload { get; internal set; } = new GSData();

        public override string ToString() => JSONString;
    }
}

namespace GameSparks.Api.Responses
{
    public class AccountDetailsResponse : GSTypedResponse
    {
        public string DisplayName => Payload.GetString("displayName");

        public int? Currency1 => Payload.GetInt("currency1");

        public int? Currency6 => Payload.GetInt("currency6");

        public _Location Location => new _Location { Country = Payload.GetGSData("location")?.GetString("country") };

        public GSData VirtualGoods => Payload.GetGSData("virtualGoods");

        public class _Location
        {
            public string Country;
        }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string DisplayName => Payload.GetString("displayName");

        public string UserId => Payload.GetString("userId");

        public bool? NewPlayer => Payload.GetBoolean("newPlayer");
    }

    public class RegistrationResponse : AuthenticationResponse
    {
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
    }

    public class LogEventResponse : GSTypedResponse
    {
    }

    public class CreateChallengeResponse : GSTypedResponse
    {
        public string ChallengeInstanceId => Payload.GetString("challengeInstanceId");
    }

    public class WithdrawChallengeResponse : GSTypedResponse
    {
    }

    public class JoinChallengeResponse : GSTypedResponse
    {
        public bool? Joined => Payload.GetBoolean("joined");
    }

    public class MatchDetailsResponse : GSTypedResponse
    {
        public string MatchId => Payload.GetString("matchId");
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public GSEnumerable<_Player> Friends => new GSEnumerable<_Player>(Payload.GetGSDataList("friends").Select(x => new _Player(x)));

        public class _Player : GSData
        {
            public _Player(GSData data)
                : base(data.BaseData)
            {
            }

            public string Id => GetString("id");

            public string DisplayName => GetString("displayName");

            public bool? Online => GetBoolean("online");
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public GSEnumerable<_LeaderboardData> Data => new GSEnumerable<_LeaderboardData>(Payload.GetGSDataList("data").Select(x => new _LeaderboardData(x)));

        public class _LeaderboardData : GSData
        {
            public _LeaderboardData(GSData data)
                : base(data.BaseData)
            {
            }

            public int? Rank => GetInt("rank");

            public string UserName => GetString("userName");

            public string Country => GetString("country");

            public string UserId => GetString("userId");

            public int? GetNumberValue(string name) => GetInt(name);

            public string GetStringValue(string name) => GetString(name);
        }
    }

    public class AroundMeLeaderboardResponse : LeaderboardDataResponse
    {
    }
}
