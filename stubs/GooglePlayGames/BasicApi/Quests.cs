// Stand-in for the game-services plugin's quest types (GooglePlayGames.BasicApi.Quests): the quest,
// its milestone, the quests client and the answers its calls give.
using System;

namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestUiResult
    {
        UserRequestsQuestAcceptance,
        UserRequestsMilestoneClaiming,
        UserCanceled,
        NotAuthorized
    }

    public enum QuestAcceptStatus
    {
        Success,
        NotAuthorized,
        QuestNoLongerAvailable
    }

    public enum QuestClaimMilestoneStatus
    {
        Success,
        NotAuthorized,
        MilestoneAlreadyClaimed,
        MilestoneClaimFailed
    }

    /// <summary>
    /// The plugin's IQuest also gives the quest's description, state and milestone; this stub's
    /// gives only Id and Name.
    /// </summary>
    public interface IQuest
    {
        string Id { get; }
        string Name { get; }
    }

    public interface IQuestMilestone
    {
        string Id { get; }
        string QuestId { get; }
        byte[] CompletionRewardData { get; }
    }

    public interface IQuestsClient
    {
        void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback);
        void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback);
        void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback);
    }
}
