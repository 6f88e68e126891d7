// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): never signed in,
// callbacks answer false or invalid data.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }
    public enum LeaderboardCollection { Public = 1, Social = 2 }
    public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }

    public class LeaderboardScoreData
    {
        public bool Valid { get; }
        public IScore PlayerScore { get; }
        public IScore[] Scores { get; } = new IScore[0];
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SelectUIStatus { SavedGameSelected = 1, UserClosedUI = 2, InternalError = -1, TimeoutError = -2, AuthenticationError = -3, BadInputError = -4 }

    public interface ISavedGameMetadata { }

    public interface ISavedGameClient
    {
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISavedGameClient
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored; the instance is the same bare one that Instance creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance ??= new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => Instance;

        public ILocalUser localUser => Social.localUser;

        public ISavedGameClient SavedGame => this;

        public bool IsAuthenticated() => false;

        public void SignOut() => Debug.Log("[play games] not signed in");

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) => callback?.Invoke(false);

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) => callback?.Invoke(new LeaderboardScoreData());

        /// <summary>
        /// No selection screen is shown: the callback gets AuthenticationError and null metadata
        /// before this call returns.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback) => callback?.Invoke(SelectUIStatus.AuthenticationError, null);
    }
}
