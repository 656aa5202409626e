/*
 * Starts the shared services when this component's object loads. Awake restores saved settings.
 * Start then enables Google Play Games, sets the ad unit ids and initialises the ad manager,
 * registers achievement ids before GameCenterManager.init, bumps and saves the launch count, and
 * replaces pending local notifications with four reminders. Loading must come first: otherwise
 * launchCount would start at 0 and this Start would save 1 over the stored count.
 */
using UnityEngine;


namespace SoliterPack
{
    public class GameInitializer : MonoBehaviour
    {
        private void Awake() {
            // Settings load in Awake so that launchCount, sound and ad flags are read before any
            // Start, including the launch count and ad calls in GameInitializer.Start.
            GlobalStat.LoadSettings();
        }

        // Use this for initialization
        void Start ()
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.PlayGamesPlatform.Activate();

            // The unit ids are assigned before UM_AdManager.Init below, so that call sees them.
            GoogleMobileAdSettings.Instance.IOS_InterstisialsUnitId = "YOUR_IOS_INTERSTITIAL_UNIT_ID";
            GoogleMobileAdSettings.Instance.Android_InterstisialsUnitId = "YOUR_ANDROID_INTERSTITIAL_UNIT_ID";

            SA_Singleton<UM_AdManager>.instance.Init();
            AdController.ShowInterstitial();

            GameCenterManager.RegisterAchievement("Perfectionist");
            GameCenterManager.RegisterAchievement("Backtobackwins");
            GameCenterManager.RegisterAchievement("Fiveofakind");
            GameCenterManager.RegisterAchievement("Superman");
            GameCenterManager.RegisterAchievement("Firststep");
            GameCenterManager.RegisterAchievement("KlondikeCenturion");
            GameCenterManager.RegisterAchievement("ThreePeaksCenturion");
            GameCenterManager.RegisterAchievement("FreeCellCenturion");
            GameCenterManager.RegisterAchievement("PyramidCenturion");
            GameCenterManager.RegisterAchievement("SpiderCenturion");
            GameCenterManager.RegisterAchievement("Master");

            GameCenterManager.init();

            // Counting launches here feeds adsEnabled, which stays false until launchCount exceeds
            // 3, so the first launches show no ads.
            GlobalStat.launchCount++;
            // Saving at once keeps the incremented count even if the app closes before any later
            // save.
            GlobalStat.SaveSettings();
            // Cancelling first makes each launch replace the pending reminders instead of adding
            // four more. All four reminders use the text fetched now, in the current system
            // language.
            SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
            SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification("Diamond Solitaire", LocalizationManager.GetString("notificationText"), 172800);
            SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification("Diamond Solitaire", LocalizationManager.GetString("notificationText"), 604800);
            SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification("Diamond Solitaire", LocalizationManager.GetString("notificationText"), 1209600);
            SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification("Diamond Solitaire", LocalizationManager.GetString("notificationText"), 2419200);
        }
    }
}
