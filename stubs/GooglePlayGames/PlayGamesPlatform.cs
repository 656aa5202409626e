// Stand-in for the game-services plugin's platform (PlayGamesPlatform): sign-in, the achievements
// and leaderboard screens and the quests client. A silent sign-in fails unless the user has already
// signed in during this run; an interactive one succeeds, and the user stays signed in until Reset.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.Quests;
using StandIns;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;

        private static PlayGamesPlatform instance;
        private static bool signedIn;

        private PlayGamesLocalUser user;
        private QuestsClient quests;

        private PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
            quests = new QuestsClient();
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        // Signs the user out again (tests start each case afresh).
        public static void Reset()
        {
            signedIn = false;
        }

        internal static bool SignedIn()
        {
            return signedIn;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public IQuestsClient Quests
        {
            get { return quests; }
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            bool success;
            if (signedIn)
            {
                Report.Say("sign-in: already signed in");
                success = true;
            }
            else if (silent)
            {
                Report.Say("sign-in: silent sign-in failed");
                success = false;
            }
            else
            {
                signedIn = true;
                Report.Say("sign-in: signed in");
                success = true;
            }

            if (callback != null)
            {
                callback(success);
            }
        }

        public void ShowAchievementsUI()
        {
            if (signedIn)
            {
                Report.Say("achievements: shown");
            }
            else
            {
                Report.Say("achievements: not shown, not signed in");
            }
        }

        public void ShowLeaderboardUI()
        {
            if (signedIn)
            {
                Report.Say("leaderboard: shown");
            }
            else
            {
                Report.Say("leaderboard: not shown, not signed in");
            }
        }
    }

    // The local user of Social.localUser; signing in through it is interactive.
    public class PlayGamesLocalUser : ILocalUser
    {
        private PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public bool authenticated
        {
            get { return PlayGamesPlatform.SignedIn(); }
        }

        public void Authenticate(Action<bool> callback)
        {
            platform.Authenticate(callback, false);
        }
    }
}
