// Stand-in for the mobile plugin's share dialog (UM_ShareUtility): it reports the shared text.
using StandIns;

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string text)
    {
        Report.Say("share: " + text);
    }
}
