// Stand-in for the mobile plugin's Game Center manager (GameCenterManager): it keeps the
// registered achievement ids and reports the calls.
using System.Collections.Generic;
using StandIns;

public static class GameCenterManager
{
    public static List<string> achievements = new List<string>();

    public static void RegisterAchievement(string id)
    {
        if (!achievements.Contains(id))
        {
            achievements.Add(id);
        }
        Report.Say("game center: registered " + id);
    }

    public static void init()
    {
        Report.Say("game center: init, " + achievements.Count + " achievements");
    }
}
