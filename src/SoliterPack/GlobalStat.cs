/*
 * Holds app-wide state in static fields and stores it through PlayerPrefs in two groups.
 * SaveSettings and LoadSettings handle the settings: sound, music, auto-complete, launch count,
 * login time, ad flags and skin. Save and Load handle the statistics, where per-game counters are
 * keyed by currentGameId plus a suffix. The Get and Submit helpers read or write PlayerPrefs
 * directly for any game id, without touching the static fields. adsEnabled is derived from the ad
 * fields, and the three ad methods change those fields, save them and refresh UIController's
 * purchase button.
 */
using UnityEngine;
using System;

namespace SoliterPack
{
    public static class GlobalStat
    {
        public static class Consts {
            public readonly static double loginDelay = 259200;
        }

        public static string skinToSet;
        public static string gameToLoad;

        public static double loginTime = 0;

        public static int gameSeed;
        public static bool seedSet;
        public static int rulesPage;
        public static string[] rules;

        public static string cardSkin = "default";

        /// <summary>
        /// Acts as the key prefix for per-game counters. While it is empty, Save writes nothing,
        /// and Load reads the bare suffix keys such as "_gamesQuantity".
        /// </summary>
        public static string currentGameId = string.Empty;
        public static DeviceOrientation cashedOrientation = DeviceOrientation.Unknown;

        /// <summary>
        /// Keys beginning with an underscore are suffixes joined to a game id, so "spider_2" plus
        /// gamesQuantity gives "spider_2_gamesQuantity". The other keys are global. launchCount is
        /// stored under "launchTime".
        /// </summary>
        private static class SaveKeys {
            public readonly static string gamesQuantity = "_gamesQuantity";
            public readonly static string winQuantity = "_winQuantity";
            public readonly static string bestTime = "_bestTime";
            public readonly static string bestScore = "_bestScore";
            public readonly static string sound = "sound";
            public readonly static string music = "music";
            public readonly static string autoComplete = "autoComplete";
            public readonly static string launchTime = "launchTime";
            public readonly static string loginTime = "loginTime";
            public readonly static string skin = "skin";
            public readonly static string winsInARow = "winsInARow";
            public readonly static string winsWOUndo = "winsWOUndo";
            public readonly static string totalGames = "totalGames";
            public readonly static string adsPurchased = "adsPurchased";
            public readonly static string adsDisableTime = "adsDisableTime";
            public readonly static string timesShownAd = "timesShownAd";
        }


        public static int gamesQuantity = 0;
        public static int winQuantity = 0;
        public static int score= 0;
        public static bool victory = false;

        /// <summary>
        /// These counters are shared by all games, unlike gamesQuantity and winQuantity, which hold
        /// only the game loaded by Load.
        /// </summary>
        public static int totalGames = 0;
        public static int winsInARow = 0;
        public static int winsWithoutUndo = 0;
        public static bool undoUsed;

        public static bool sound = true;
        public static bool music = true;
        public static bool autoComplete = true;
        public static int launchCount = 0;

        /// <summary>
        /// Zero means no timed ad break. Any other value is the time until which DisableAds
        /// suppresses ads.
        /// </summary>
        public static double adDisabledTime = 0;
        public static bool adsPurchased = false;
        public static int timesShownAd = 0;

        public static GameDescriptor[] games = {
            new GameDescriptor("klondike_1", "klondike", "oneCard", Utils.HexToColor("3fa1de"), "Klondike", GameController.SolitaireType.Klondike_OneCard),
            new GameDescriptor("klondike_3", "klondike", "threeCards", Utils.HexToColor("167cbe"), "Klondike", GameController.SolitaireType.Klondike_ThreeCards),
            new GameDescriptor("spider_1", "spider",  "oneSuit", Utils.HexToColor("9BA103"), "Spider", GameController.SolitaireType.Spider_OneSuit),
            new GameDescriptor("spider_2", "spider", "twoSuits", Utils.HexToColor("9BA103"), "Spider", GameController.SolitaireType.Spider_TwoSuits),
            new GameDescriptor("spider_4", "spider", "fourSuits", Utils.HexToColor("9BA103"), "Spider", GameController.SolitaireType.Spider_FourSuits),
            new GameDescriptor("pyramid_1", "pyramid", "oneCard", Utils.HexToColor("FF6F42"), "Pyramid", GameController.SolitaireType.Pyramid_OneCard),
            new GameDescriptor("pyramid_3", "pyramid",  "threeCards", Utils.HexToColor("FF5823"), "Pyramid", GameController.SolitaireType.Pyramid_ThreeCards),
            new GameDescriptor("freecell", "freecell",  string.Empty, Utils.HexToColor("AF1F14"), "FreeCell", GameController.SolitaireType.FreeCell),
            new GameDescriptor("tripeaks", "tripeaks",  string.Empty, Utils.HexToColor("877A6A"), "TriPeaks", GameController.SolitaireType.TriPeaks)
        };

        public static string[] skins = { "default", "bicycle", "russian" };

        public class GameDescriptor {
            public string id;
            public string sceneName;
            public string iconName;
            public string picName;
            public Color color;
            public GameController.SolitaireType soliterType;

            /// <summary>
            /// The parameter order differs from the field order. For "klondike_1" the entry gives
            /// iconName "klondike", picName "oneCard" and sceneName "Klondike".
            /// </summary>
            public GameDescriptor(string _id, string _iconName, string _picName, Color _color, string _sceneName, GameController.SolitaireType _soliterType) {
                id = _id;
                iconName = _iconName;
                color = _color;
                sceneName = _sceneName;
                soliterType = _soliterType;
                picName = _picName;
            }
        }

        /// <summary>
        /// True only when ads were not bought, no timed break is set and launchCount exceeds 3.
        /// Example: the fourth launch gives launchCount 4, which enables ads if both other
        /// conditions hold.
        /// </summary>
        public static bool adsEnabled
        {
            get
            {
                return !adsPurchased && adDisabledTime == 0 && launchCount > 3;
            }
        }

        public static void DisableAdsPermanent()
        {
            adsPurchased = true;
            SaveSettings();

            UIController controller = GameObject.FindObjectOfType<UIController>();
            if (controller)
            {
                controller.InitPurchaseButton();
            }
        }

        /// <summary>
        /// The first call starts from Utils.GetTime(), and later calls add to the stored value.
        /// Example: DisableAds(100) at time T stores T+100, then DisableAds(50) stores T+150. Save
        /// writes the game statistics only when currentGameId is set. The button refresh runs only
        /// if a UIController exists in the scene.
        /// </summary>
        public static void DisableAds(double time)
        {
            if (adDisabledTime == 0)
            {
                adDisabledTime = Utils.GetTime();
            }
            adDisabledTime += time;

            SaveSettings();
            Save();

            UIController controller = GameObject.FindObjectOfType<UIController>();
            if (controller)
            {
                controller.InitPurchaseButton();
            }
        }

        /// <summary>
        /// Clearing adDisabledTime to zero is what adsEnabled checks, so ads resume if the other
        /// two conditions hold.
        /// </summary>
        public static void EnableAds()
        {
            adDisabledTime = 0;

            SaveSettings();
            Save();

            UIController controller = GameObject.FindObjectOfType<UIController>();
            if (controller)
            {
                controller.InitPurchaseButton();
            }
        }

        /// <summary>
        /// The per-game and global statistics are written together, so no game id means no
        /// statistics write at all.
        /// </summary>
        public static void Save()
        {
            if (currentGameId == string.Empty) return;

            PlayerPrefs.SetInt(currentGameId + SaveKeys.gamesQuantity, gamesQuantity);
            PlayerPrefs.SetInt(currentGameId + SaveKeys.winQuantity, winQuantity);
            PlayerPrefs.SetInt(SaveKeys.totalGames, totalGames);
            PlayerPrefs.SetInt(SaveKeys.winsInARow, winsInARow);
            PlayerPrefs.SetInt(SaveKeys.winsWOUndo, winsWithoutUndo);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Doubles are stored as strings via ToString, and LoadSettings parses them back with
        /// Utils.StringToTime.
        /// </summary>
        public static void SaveSettings()
        {
            PlayerPrefs.SetInt(SaveKeys.sound, sound ? 1 : 0);
            PlayerPrefs.SetInt(SaveKeys.music, music ? 1 : 0);
            PlayerPrefs.SetInt(SaveKeys.autoComplete, autoComplete ? 1 : 0);
            PlayerPrefs.SetInt(SaveKeys.launchTime, launchCount);
            PlayerPrefs.SetString(SaveKeys.loginTime, loginTime.ToString());
            PlayerPrefs.SetInt(SaveKeys.adsPurchased, adsPurchased ? 1 : 0);
            PlayerPrefs.SetString(SaveKeys.adsDisableTime, adDisabledTime.ToString());
            PlayerPrefs.SetInt(SaveKeys.timesShownAd, timesShownAd);
            PlayerPrefs.SetString(SaveKeys.skin, cardSkin);
            PlayerPrefs.Save();
        }

        public static void Load()
        {
            gamesQuantity = PlayerPrefs.GetInt(currentGameId + SaveKeys.gamesQuantity, 0);
            winQuantity = PlayerPrefs.GetInt(currentGameId + SaveKeys.winQuantity, 0);

            totalGames = PlayerPrefs.GetInt(SaveKeys.totalGames, 0);
            winsInARow = PlayerPrefs.GetInt(SaveKeys.winsInARow, 0);
            winsWithoutUndo = PlayerPrefs.GetInt(SaveKeys.winsWOUndo, 0);
        }

        /// <summary>
        /// The defaults make a first launch have sound, music and auto-complete on, launchCount 0,
        /// no ad break and the "default" skin.
        /// </summary>
        public static void LoadSettings()
        {
            sound = PlayerPrefs.GetInt(SaveKeys.sound, 1) == 1;
            music = PlayerPrefs.GetInt(SaveKeys.music, 1) == 1;
            launchCount= PlayerPrefs.GetInt(SaveKeys.launchTime, 0);
            autoComplete = PlayerPrefs.GetInt(SaveKeys.autoComplete, 1) == 1;
            loginTime = Utils.StringToTime(PlayerPrefs.GetString(SaveKeys.loginTime, "0"));
            adsPurchased = PlayerPrefs.GetInt(SaveKeys.adsPurchased, 0) == 1;
            adDisabledTime = Utils.StringToTime(PlayerPrefs.GetString(SaveKeys.adsDisableTime, "0"));
            timesShownAd = PlayerPrefs.GetInt(SaveKeys.timesShownAd, 0);
            cardSkin = PlayerPrefs.GetString(SaveKeys.skin, "default");
        }

        public static int GetGamesQuantity(string gameId)
        {
            return PlayerPrefs.GetInt(gameId + SaveKeys.gamesQuantity, 0);
        }

        public static int GetWinQuantity(string gameId)
        {
            return PlayerPrefs.GetInt(gameId + SaveKeys.winQuantity, 0);
        }

        public static float GetBestTime(string gameId)
        {
            return PlayerPrefs.GetFloat(gameId + SaveKeys.bestTime, 0);
        }

        /// <summary>
        /// Writes only when the new score is strictly higher than the stored one (0 if none). There
        /// is no PlayerPrefs.Save here, so the value goes to disk with the next save call.
        /// </summary>
        public static void SubmitBestScore(string gameId, float _score)
        {
            if (GetBestScore(gameId) < _score )
            {
                PlayerPrefs.SetFloat(gameId + SaveKeys.bestScore, _score);
            }
        }

        public static float GetBestScore(string gameId)
        {
            return PlayerPrefs.GetFloat(gameId + SaveKeys.bestScore, 0);
        }

        /// <summary>
        /// Example: 3 wins in 7 games gives 3/7×100 = 42.857…, rounded to one decimal as 42.9. Zero
        /// games returns 0 instead of dividing by zero.
        /// </summary>
        public static float GetWinPercentage(string gameId)
        {
            int winQ = GetWinQuantity(gameId);
            int gamesQ = GetGamesQuantity(gameId);
            return gamesQ > 0 ? (float)System.Math.Round(((float)winQ / gamesQ) *100, 1) : 0;
        }

        /// <summary>
        /// Overwrites the stored time without comparing it to the old one.
        /// </summary>
        public static void SetBestTime(string gameId, float time)
        {
            PlayerPrefs.SetFloat(gameId + SaveKeys.bestTime, time);
        }

        /// <summary>
        /// Returns null for an id that is not in games.
        /// </summary>
        public static string GetSceneName(string gameId)
        {
            foreach (GameDescriptor descr in games)
            {
                if (descr.id.Equals(gameId))
                {
                    return descr.sceneName;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown id falls back to Klondike_OneCard instead of failing.
        /// </summary>
        public static GameController.SolitaireType GetSoliterType(string gameId)
        {
            foreach (GameDescriptor descr in games)
            {
                if (descr.id.Equals(gameId))
                {
                    return descr.soliterType;
                }
            }
            return GameController.SolitaireType.Klondike_OneCard;
        }


    }
}
