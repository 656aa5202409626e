// Stand-in for the game-services plugin's quests client (PlayGamesPlatform.Instance.Quests). The
// quests come from a plain text file, read afresh on every call; accepting a quest or claiming a
// milestone writes the changed state back to it. A missing file means no quests. Every call answers
// at once.
//
// The file holds one quest a line, its fields separated by '|' (or by tabs); blank lines and lines
// starting with '#' are skipped:
//   quest id | quest name | milestone id | state | reward text
// state is one of open, accepted, completed (the milestone is reached, not yet claimed) or claimed.
// The reward text, the rest of the line, is what claiming the milestone hands over (as UTF-8
// bytes), e.g. "daysWithoutAd: 3". For example:
//   q_winner | Win three games | m_winner | completed | daysWithoutAd: 3
//
// The quests screen picks, for the user, the first quest with a completed milestone (claiming it),
// else the first open quest (accepting it), else nothing and the user closes it (UserCanceled).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GooglePlayGames.BasicApi.Quests;
using StandIns;

namespace GooglePlayGames
{
    public class QuestsClient : IQuestsClient
    {
        /// <summary>
        /// The plugin's quests client fetches quests from the game service, but this stub reads a
        /// file instead. The path comes from the SOLITAIRE_QUESTS environment variable, else
        /// quests.txt in the application's base directory, and the field can be set to another
        /// path.
        /// </summary>
        public static string questsFile = DefaultQuestsFile();

        private static string DefaultQuestsFile()
        {
            string path = Environment.GetEnvironmentVariable("SOLITAIRE_QUESTS");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Path.Combine(AppContext.BaseDirectory, "quests.txt");
        }

        public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
        {
            if (!PlayGamesPlatform.SignedIn())
            {
                Report.Say("quests: not shown, not signed in");
                callback(QuestUiResult.NotAuthorized, null, null);
                return;
            }

            Report.Say("quests: shown");
            List<FileQuest> quests = Parse(ReadLines());
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].state == "completed")
                {
                    callback(QuestUiResult.UserRequestsMilestoneClaiming, quests[i], quests[i].milestone);
                    return;
                }
            }
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].state == "open")
                {
                    callback(QuestUiResult.UserRequestsQuestAcceptance, quests[i], quests[i].milestone);
                    return;
                }
            }
            Report.Say("quests: nothing to do");
            callback(QuestUiResult.UserCanceled, null, null);
        }

        /// <summary>
        /// Accepting only rewrites the quest's line in the file. Nothing in this stub moves an
        /// accepted quest to completed, as the service does once the quest's events reach their
        /// goal, so the file has to be edited for that.
        /// </summary>
        public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
        {
            if (!PlayGamesPlatform.SignedIn())
            {
                Report.Say("quests: accept " + quest.Id + " refused (not signed in)");
                callback(QuestAcceptStatus.NotAuthorized, quest);
                return;
            }

            List<string> lines = ReadLines();
            FileQuest found = Find(Parse(lines), quest.Id);
            if (found == null || found.state != "open")
            {
                Report.Say("quests: accept " + quest.Id + " refused (" + (found == null ? "not found" : found.state) + ")");
                callback(QuestAcceptStatus.QuestNoLongerAvailable, quest);
                return;
            }

            found.state = "accepted";
            lines[found.line] = found.Format();
            File.WriteAllLines(questsFile, lines.ToArray());
            Report.Say("quests: accept " + found.id);
            callback(QuestAcceptStatus.Success, found);
        }

        public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
        {
            if (!PlayGamesPlatform.SignedIn())
            {
                Report.Say("quests: claim " + milestone.Id + " of " + milestone.QuestId + " refused (not signed in)");
                callback(QuestClaimMilestoneStatus.NotAuthorized, null, milestone);
                return;
            }

            List<string> lines = ReadLines();
            FileQuest found = Find(Parse(lines), milestone.QuestId);
            if (found == null || found.milestone.id != milestone.Id || found.state != "completed")
            {
                string why = "not found";
                QuestClaimMilestoneStatus status = QuestClaimMilestoneStatus.MilestoneClaimFailed;
                if (found != null && found.milestone.id == milestone.Id)
                {
                    why = found.state;
                    if (found.state == "claimed")
                    {
                        status = QuestClaimMilestoneStatus.MilestoneAlreadyClaimed;
                    }
                }
                Report.Say("quests: claim " + milestone.Id + " of " + milestone.QuestId + " refused (" + why + ")");
                callback(status, found, milestone);
                return;
            }

            found.state = "claimed";
            lines[found.line] = found.Format();
            File.WriteAllLines(questsFile, lines.ToArray());
            Report.Say("quests: claim " + found.milestone.id + " of " + found.id);
            callback(QuestClaimMilestoneStatus.Success, found, found.milestone);
        }

        private static List<string> ReadLines()
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrEmpty(questsFile) && File.Exists(questsFile))
            {
                lines.AddRange(File.ReadAllLines(questsFile));
            }
            return lines;
        }

        private static List<FileQuest> Parse(List<string> lines)
        {
            List<FileQuest> quests = new List<FileQuest>();
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                char separator = line.IndexOf('\t') >= 0 ? '\t' : '|';
                string[] fields = line.Split(new char[] { separator }, 5);
                string state = fields.Length >= 4 ? fields[3].Trim() : "";
                switch (state)
                {
                    case "open":
                    case "accepted":
                    case "completed":
                    case "claimed":
                        break;
                    default:
                        Report.Say(string.Format("quests: skipped line {0} of {1}", i + 1, questsFile));
                        continue;
                }

                FileQuest quest = new FileQuest();
                quest.id = fields[0].Trim();
                quest.name = fields[1].Trim();
                quest.state = state;
                quest.line = i;
                quest.separator = separator;
                quest.milestone = new FileMilestone();
                quest.milestone.id = fields[2].Trim();
                quest.milestone.questId = quest.id;
                quest.milestone.reward = fields.Length == 5 ? fields[4].Trim() : "";
                quests.Add(quest);
            }
            return quests;
        }

        private static FileQuest Find(List<FileQuest> quests, string id)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].id == id)
                {
                    return quests[i];
                }
            }
            return null;
        }

        private class FileQuest : IQuest
        {
            public string id;
            public string name;
            public string state;
            public FileMilestone milestone;
            public int line;
            public char separator;

            public string Id
            {
                get { return id; }
            }

            public string Name
            {
                get { return name; }
            }

            public string Format()
            {
                string between = separator == '\t' ? "\t" : " | ";
                return id + between + name + between + milestone.id + between + state + between + milestone.reward;
            }
        }

        private class FileMilestone : IQuestMilestone
        {
            public string id;
            public string questId;
            public string reward;

            public string Id
            {
                get { return id; }
            }

            public string QuestId
            {
                get { return questId; }
            }

            public byte[] CompletionRewardData
            {
                get { return Encoding.UTF8.GetBytes(reward); }
            }
        }
    }
}
