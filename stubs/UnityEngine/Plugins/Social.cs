// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the player is never signed in,
// so every callback answers false and nothing is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
    }

    // The device's user: never signed in.
    internal class LocalUserStandIn : ILocalUser
    {
        public string userName => "";

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("[social] sign-in not available");
            callback?.Invoke(false);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUserStandIn();

        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);

        /// <summary>
        /// This stub ignores userIDs and always hands the callback an empty array, unlike Unity,
        /// which loads the profiles for the IDs it is given.
        /// </summary>
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback?.Invoke(new IUserProfile[0]);

        public static void ShowAchievementsUI() => Debug.Log("[social] not signed in: no achievements to show");

        public static void ShowLeaderboardUI() => Debug.Log("[social] not signed in: no leaderboard to show");
    }
}
