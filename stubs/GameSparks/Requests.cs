// Stand-in for the GameSparks SDK (no registry serves it): each request the game builds, with the
// setters it calls. A request is data; Send hands it to the server stand-in and calls back with
// its answer.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        private readonly GSData _request = new GSData();

        protected GSTypedRequest()
        {
            Set("kind", GetType().Name);
        }

        /// <summary>
        /// In this stub, Send calls back at once, before it returns. GameSparks sends the request
        /// over the network and calls back later.
        /// </summary>
        public void Send(Action<TResponse> callback) => callback(new TResponse { Payload = GameSparksServer.Handle(_request) });

        protected TRequest Set(string name, object value)
        {
            _request.BaseData[name] = value;
            return (TRequest)this;
        }
    }
}

namespace GameSparks.Api.Requests
{
    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        /// <summary>
        /// Here the flag is only stored. GameSparks keeps a durable request and resends it once the
        /// connection returns.
        /// </summary>
        public AccountDetailsRequest SetDurable(bool durable) => Set("durable", durable);
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest SetEntryCount(long entryCount) => Set("entryCount", entryCount);

        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) => Set("leaderboardShortCode", shortCode);
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest SetUserName(string userName) => Set("userName", userName);

        public AuthenticationRequest SetPassword(string password) => Set("password", password);

        public AuthenticationRequest SetScriptData(GSRequestData scriptData) => Set("scriptData", new GSData(scriptData.BaseData));
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) => Set("currencyType", currencyType);

        public BuyVirtualGoodsRequest SetQuantity(long quantity) => Set("quantity", quantity);

        public BuyVirtualGoodsRequest SetShortCode(string shortCode) => Set("shortCode", shortCode);
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest SetUserName(string userName) => Set("userName", userName);

        public ChangeUserDetailsRequest SetDisplayName(string displayName) => Set("displayName", displayName);

        public ChangeUserDetailsRequest SetOldPassword(string oldPassword) => Set("oldPassword", oldPassword);

        public ChangeUserDetailsRequest SetNewPassword(string newPassword) => Set("newPassword", newPassword);
    }

    public class CreateChallengeRequest : GSTypedRequest<CreateChallengeRequest, CreateChallengeResponse>
    {
        public CreateChallengeRequest SetAccessType(string accessType) => Set("accessType", accessType);

        public CreateChallengeRequest SetChallengeShortCode(string shortCode) => Set("challengeShortCode", shortCode);

        public CreateChallengeRequest SetMaxPlayers(long maxPlayers) => Set("maxPlayers", maxPlayers);

        public CreateChallengeRequest SetEndTime(DateTime endTime) => Set("endTime", endTime);
    }

    public class JoinChallengeRequest : GSTypedRequest<JoinChallengeRequest, JoinChallengeResponse>
    {
        public JoinChallengeRequest SetChallengeInstanceId(string challengeInstanceId) => Set("challengeInstanceId", challengeInstanceId);
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest SetEntryCount(long entryCount) => Set("entryCount", entryCount);

        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) => Set("leaderboardShortCode", shortCode);
    }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
    {
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) => Set("eventKey", eventKey);

        public LogEventRequest SetEventAttribute(string name, string value) => Set(name, value);

        public LogEventRequest SetEventAttribute(string name, long value) => Set(name, value);
    }

    public class MatchDetailsRequest : GSTypedRequest<MatchDetailsRequest, MatchDetailsResponse>
    {
        public MatchDetailsRequest SetMatchId(string matchId) => Set("matchId", matchId);

        public MatchDetailsRequest SetRealtimeEnabled(bool realtimeEnabled) => Set("realtimeEnabled", realtimeEnabled);
    }

    public class PSNConnectRequest : GSTypedRequest<PSNConnectRequest, AuthenticationResponse>
    {
        public PSNConnectRequest SetAuthorizationCode(string authorizationCode) => Set("authorizationCode", authorizationCode);
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest SetDisplayName(string displayName) => Set("displayName", displayName);

        public RegistrationRequest SetPassword(string password) => Set("password", password);

        public RegistrationRequest SetUserName(string userName) => Set("userName", userName);
    }

    public class SteamConnectRequest : GSTypedRequest<SteamConnectRequest, AuthenticationResponse>
    {
        public SteamConnectRequest SetSessionTicket(string sessionTicket) => Set("sessionTicket", sessionTicket);

        public SteamConnectRequest SetSyncDisplayName(bool syncDisplayName) => Set("syncDisplayName", syncDisplayName);

        public SteamConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink) => Set("doNotLinkToCurrentPlayer", doNotLink);
    }

    public class WithdrawChallengeRequest : GSTypedRequest<WithdrawChallengeRequest, WithdrawChallengeResponse>
    {
        public WithdrawChallengeRequest SetChallengeInstanceId(string challengeInstanceId) => Set("challengeInstanceId", challengeInstanceId);
    }
}

namespace GameSparks.Api.Messages
{
    // Imported by GamesparksManager, which uses nothing of it.
    public class GSMessage
    {
    }
}
