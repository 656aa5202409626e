// Stand-in for the engine's Social API: it hands every call on to the active platform, which
// PlayGamesPlatform.Activate sets.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active;

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
