using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Example;
using GooglePlayGames;
using SoliterPack;
using StandIns;
using UnityEngine;
using Xunit;

// The game's state is static, as in the engine: one case at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the example host afresh, as the start command does, with a saved-settings file and
    /// a quests file of its own, and plays typed commands on it.
    /// </summary>
    public class Play
    {
        public Game game;
        public string prefsFile;

        public Play() : this("")
        {
        }

        // prefs: saved settings to start from, one key=value a line.
        public Play(string prefs)
        {
            Host.Reset();
            prefsFile = Path.GetTempFileName();
            File.WriteAllText(prefsFile, prefs);
            PlayerPrefs.filePath = prefsFile;
            string quests = Path.GetTempFileName();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "quests.txt"), quests, true);
            QuestsClient.questsFile = quests;
            PlayGamesPlatform.Reset();
            Billing.BillingStore.AnswerPaidForTests(false);
            GlobalStat.currentGameId = string.Empty;
            GlobalStat.victory = false;
            GlobalStat.seedSet = false;
            GlobalStat.cardSkin = "default";
            GlobalStat.cashedOrientation = DeviceOrientation.Unknown;
            Input.buttonHeld = false;
            Input.deviceOrientation = DeviceOrientation.Portrait;
            Screen.width = 768;
            Screen.height = 1280;
            Report.lines.Clear();
            game = new Game();
            game.Start();
        }

        // Runs the commands; returns what they print and what the stand-ins report meanwhile.
        public string Do(params string[] commands)
        {
            StringBuilder s = new StringBuilder();
            foreach (string command in commands)
            {
                int from = Report.lines.Count;
                s.Append(game.Run(command));
                for (int i = from; i < Report.lines.Count; i++)
                {
                    s.Append(Report.lines[i]).Append("\n");
                }
            }
            return s.ToString();
        }

        public string Show()
        {
            return game.Show();
        }

        public string Saved(string key)
        {
            foreach (string line in File.ReadAllLines(prefsFile))
            {
                if (line.StartsWith(key + "="))
                {
                    return line.Substring(key.Length + 1);
                }
            }
            return null;
        }

        // Starts a deal of the game with the draw number, past the first login prompt.
        public static Play Deal(string gameId, int draw)
        {
            Play play = new Play();
            play.Do("press confirmationCard/cancel", "press topbar/menu", "press drawer/buttons/shuffle",
                "type shuffleCard/content " + draw, "press shuffleCard/deal", "press games/cards/" + gameId);
            return play;
        }
    }
}
