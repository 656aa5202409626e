/*
 * Drives the card game's menus through the Play harness and checks what they do. Each test builds
 * a fresh Play from saved-settings text, runs typed commands ("press", "toggle", "type", "tap",
 * "rotate", "wait") and checks three outputs: the screen text from Show, the report lines, and
 * values read back from the saved-settings file. The helpers here turn those outputs into
 * assertions. Now gives whole seconds for comparing saved timestamps, Count, Has and Lacks search
 * text, and Dressed checks card sprites. Play resets the shared static game state, and the
 * assembly turns off parallel runs, so each test starts clean.
 */
using System;
using SoliterPack;
using StandIns;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Ticks are 100 ns units, so dividing by 1e7 gives whole seconds since DateTime.MinValue
        /// in local time. Saved timestamps are only compared with this value within a 60 s margin.
        /// </summary>
        static double Now()
        {
            return Math.Round(DateTime.Now.Ticks / 1e7);
        }

        // Saved a minute ago, so the login prompt waits.
        static string RecentLogin()
        {
            // With Now() at 1000 the line is "loginTime=940\n". The cast drops any fraction.
            return "loginTime=" + (long)(Now() - 60) + "\n";
        }

        // All that the stand-ins reported since the play started.
        static string Reported()
        {
            // Play clears Report.lines when it is built, so this text covers only the latest Play,
            // including the launch and any setup commands.
            return string.Join("\n", Report.lines) + "\n";
        }

        /// <summary>
        /// Splitting on part gives one piece more than its non-overlapping occurrences, so "a;b;c"
        /// split on ";" gives 3 pieces and a count of 2. Text without part counts 0.
        /// </summary>
        static int Count(string text, string part)
        {
            return text.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
        }

        // The card's face and back show the skin's pictures.
        static void Dressed(Card card, string skin)
        {
            // For skin "bicycle" and a card named "CK", the face must be
            // "textures/cards/bicycle/CK" and the back "textures/cards/backs/bicycle".
            Assert.Equal("textures/cards/" + skin + "/" + card.name, card.transform.FindChild("face").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("textures/cards/backs/" + skin, card.transform.FindChild("back").GetComponent<SpriteRenderer>().sprite.name);
        }

        /// <summary>
        /// Each part is asserted on its own, so a failure names the first part that is missing.
        /// </summary>
        static void Has(string text, params string[] parts)
        {
            foreach (string part in parts)
            {
                Assert.Contains(part, text);
            }
        }

        static void Lacks(string text, params string[] parts)
        {
            foreach (string part in parts)
            {
                Assert.DoesNotContain(part, text);
            }
        }

        /// <summary>
        /// A first launch with no loginTime saved sets launchTime to 1 and loginTime to about now.
        /// It shows no interstitial and opens the login prompt.
        /// </summary>
        [Fact]
        public void LaunchCountsSchedulesAndOpensTheLogin()
        {
            Play play = new Play("klondike_1_gamesQuantity=4\nklondike_1_winQuantity=1\nklondike_1_bestScore=120\n");
            string said = Reported();
            Assert.Equal("1", play.Saved("launchTime"));
            Assert.True(Math.Abs(double.Parse(play.Saved("loginTime")) - Now()) < 60);
            Lacks(said, "ad: interstitial");
            // "notification: " does not match the "notifications: cancelled all" line, because
            // that line has an "s" before the colon. The two counts stay separate.
            Assert.Equal(11, Count(said, "game center: registered "));
            Has(said, "game center: init, 11 achievements");
            Assert.Equal(4, Count(said, "notification: "));
            // Cancelling every notification must come before the first new one is scheduled, or
            // the new ones would be cancelled too.
            Assert.True(said.IndexOf("notifications: cancelled all") < said.IndexOf("notification: "));
            // These are 2 days and 28 days in seconds.
            Has(said, "in 172800 s", "in 2419200 s");
            Has(play.Show(), "confirmationCard/title: Login");

            play.Do("press confirmationCard/cancel");
            string games = play.Show();
            // Each game card prints one "/back/title: " line, so this counts 9 games. Saved wins 1
            // of 4 games shows as 25%.
            Assert.Equal(9, Count(games, "/back/title: "));
            Has(games, "screen: Games", "freecell/back/title: Free Cell", "klondike_1/back/text/scoreValue: 120",
                "klondike_1/back/text/victoriesValue: 25%");
        }

        [Fact]
        public void SavedSettingsRuleTheLaunch()
        {
            // launchTime 3 becomes 4 with no interstitial. In the next Play, 4 becomes 5 and one
            // is shown.
            Play play = new Play("launchTime=3\n" + RecentLogin());
            Lacks(Reported(), "ad: interstitial");
            Assert.Equal("4", play.Saved("launchTime"));
            Has(play.Show(), "screen: Games");

            play = new Play("launchTime=4\nmusic=0\nsound=0\nskin=bicycle\n");
            Has(Reported(), "ad: interstitial");
            Lacks(Reported(), "music: plays", "sound: ");
            Assert.Equal("5", play.Saved("launchTime"));
            // This Play has no recent login saved, so the prompt must be cancelled before the
            // games list can be reached.
            play.Do("press confirmationCard/cancel", "press games/cards/klondike_1");
            Dressed(UnityEngine.Object.FindObjectsOfType<Card>()[0], "bicycle");
        }

        [Fact]
        public void DrawerOpensOverTheOverlayAndClosesOnIt()
        {
            Play play = new Play(RecentLogin());
            play.Do("press topbar/menu");
            Has(play.Show(), "drawer: games stat");
            // An empty string means the press printed nothing and reported nothing. It closes the
            // drawer, and the overlay goes with it, so a second press is refused.
            Assert.Equal("", play.Do("press emptyPress"));
            Lacks(play.Show(), "drawer:");
            Assert.StartsWith("refused", play.Do("press emptyPress"));

            play.Do("press topbar/menu", "press drawer/buttons/stat");
            Has(play.Show(), "screen: Stat");
            Lacks(play.Show(), "drawer:");
        }

        [Fact]
        public void StatsShowPlayedWonLostAndPercentage()
        {
            Play play = new Play("klondike_1_gamesQuantity=4\nklondike_1_winQuantity=1\nspider_1_gamesQuantity=2\nspider_1_winQuantity=3\n" + RecentLogin());
            play.Do("press topbar/menu", "press drawer/buttons/stat");
            // Values are played / won / lost / percent, so klondike 4 games with 1 win gives 3
            // lost and 25. Spider's 3 wins over 2 games gives 0 lost, and its percent is left
            // unchecked. Tripeaks has nothing saved and shows all zeros.
            Has(play.Show(), "klondike_1/values: 4 / 1 / 3 / 25\n", "spider_1/values: 2 / 3 / 0 / ", "tripeaks/values: 0 / 0 / 0 / 0\n");
        }

        [Fact]
        public void SettingsActAtOnceAndAcceptSavesThem()
        {
            Play play = Play.Deal("klondike_1", 7);
            play.Do("press topbar/menu", "press drawer/buttons/settings");
            // Toggles act at once, but saving waits for accept. Sound is already silent for the
            // hint while the saved value is still "1".
            Has(play.Do("toggle settingsCard/values/music"), "music: stops");
            Has(play.Do("toggle settingsCard/values/music"), "music: plays");
            play.Do("toggle settingsCard/values/sound", "toggle settingsCard/values/autoComplete");
            Lacks(play.Do("press topbar/hint"), "sound: ");
            Assert.Equal("1", play.Saved("sound"));
            play.Do("press settingsCard/accept");
            Assert.Equal("0", play.Saved("sound"));
            // Music was toggled twice, so it saves "1". Sound and autoComplete were toggled once
            // each from on, so they save "0".
            Assert.Equal("0", play.Saved("autoComplete"));
            Assert.Equal("1", play.Saved("music"));
        }

        [Fact]
        public void SettingsCancelBringsBackTheSavedOnes()
        {
            Play play = new Play(RecentLogin());
            play.Do("press topbar/menu", "press drawer/buttons/settings",
                "toggle settingsCard/values/sound", "toggle settingsCard/values/music", "toggle settingsCard/values/autoComplete");
            // Cancel restores the saved settings at once. Music resumes, and sound is back on for
            // the new deal.
            Has(play.Do("press settingsCard/cancel"), "music: plays");
            Has(play.Do("press games/cards/klondike_1"), "sound: sounds/1_new_deal");

            play.Do("press topbar/menu", "press drawer/buttons/settings");
            Has(play.Show(), "values/sound: on", "values/autoComplete: on", "values/music: on");
        }

        [Fact]
        public void ChosenSkinDressesTheCards()
        {
            Play play = new Play(RecentLogin());
            play.Do("press topbar/menu", "press drawer/buttons/skins", "press skins/cards/bicycle", "press cardsPreview/accept",
                "press topbar/menu", "press drawer/buttons/games", "press games/cards/klondike_1");
            Card card = UnityEngine.Object.FindObjectsOfType<Card>()[0];
            Dressed(card, "bicycle");

            play.Do("press topbar/menu", "press drawer/buttons/skins", "press skins/cards/russian");
            // Picking a skin previews its picture cards and back before accept.
            Has(play.Show(), "king: picture textures/cards/russian/CK", "queen: picture textures/cards/russian/CQ",
                "jack: picture textures/cards/russian/CJ", "back: picture textures/cards/backs/russian");
            play.Do("press cardsPreview/accept");
            Has(play.Show(), "screen: Skins");
            // Accepting keeps the Skins screen, redresses the card already on the table and saves
            // the skin.
            Dressed(card, "russian");
            Assert.Equal("russian", play.Saved("skin"));

            // A skin picked and then cancelled changes neither the cards nor the saved skin.
            play.Do("press skins/cards/default", "press cardsPreview/cancel");
            Dressed(card, "russian");
        }

        [Fact]
        public void RulesShowTheRunningGamesPage()
        {
            Play play = Play.Deal("freecell", 7);
            play.Do("press topbar/menu", "press drawer/buttons/rules");
            string rules = play.Show();
            Has(rules, "screen: Rules", "rulesCard/content: Use four extra cells");
            Lacks(rules, "drawer:");

            // With no game running, the rules button leaves the games list showing, and the drawer
            // still closes.
            play = new Play(RecentLogin());
            play.Do("press topbar/menu", "press drawer/buttons/rules");
            rules = play.Show();
            Has(rules, "screen: Games");
            Lacks(rules, "drawer:");
        }

        [Fact]
        public void DrawNumberDealsThatDraw()
        {
            Play play = new Play(RecentLogin());
            play.Do("press topbar/menu", "press drawer/buttons/shuffle", "type shuffleCard/content 42", "press shuffleCard/deal");
            Has(play.Show(), "screen: Games");
            play.Do("press games/cards/klondike_3");
            string first = play.Show();
            Has(first, "table (klondike_3, draw #42)");

            // After the deck is tapped, dealing draw 42 again must rebuild exactly the first table
            // text from "table" onward.
            play.Do("tap deck", "press topbar/menu", "press drawer/buttons/shuffle", "type shuffleCard/content 42", "press shuffleCard/deal");
            string again = play.Show();
            Assert.Equal(first.Substring(first.IndexOf("table")), again.Substring(again.IndexOf("table")));

            // An empty draw number deals draw #1.
            play.Do("press topbar/menu", "press drawer/buttons/shuffle", "type shuffleCard/content ", "press shuffleCard/deal");
            Has(play.Show(), "table (klondike_3, draw #1)");
        }

        [Fact]
        public void SignInOpensAchievementsLeaderboardAndQuests()
        {
            Play play = new Play("launchTime=10\n" + RecentLogin());
            string[] buttons = { "achievements", "leaderboard", "quests" };
            foreach (string button in buttons)
            {
                // Before sign-in, each of the three buttons opens the login prompt instead of its
                // own screen and closes the drawer.
                Lacks(play.Do("press topbar/menu", "press drawer/buttons/" + button), " shown");
                string screen = play.Show();
                Has(screen, "confirmationCard/title: Login");
                Lacks(screen, "drawer:");
                play.Do("press confirmationCard/cancel");
            }
            play.Do("press topbar/menu", "press drawer/buttons/quests");
            Has(play.Do("press confirmationCard/accept"), "sign-in: signed in");
            // After sign-in is accepted, the drawer buttons are pressed with no new "press
            // topbar/menu".
            Has(play.Do("press drawer/buttons/achievements"), "achievements: shown");
            Has(play.Do("press drawer/buttons/leaderboard"), "leaderboard: shown");

            Has(play.Do("press drawer/buttons/quests"), "quests: claim m_three_wins of q_three_wins");
            double off = double.Parse(play.Saved("adsDisableTime"));
            // Claiming the quest saves an ads-off time about 3 days (259200 s) ahead and turns ads
            // off at once.
            Assert.True(Math.Abs(off - Now() - 3 * 86400) < 60);
            Assert.False(GlobalStat.adsEnabled);
            Has(play.Do("press drawer/buttons/quests"), "quests: accept q_first_spider");
            play.Do("wait 4");
            // The off time is still ahead, so waiting 4 s leaves it unchanged.
            Assert.Equal(off.ToString(), play.Saved("adsDisableTime"));
        }

        [Fact]
        public void AdsComeBackWhenTheirTimeIsOut()
        {
            // The ads-off time ended 10 s ago. No interstitial shows at launch, and after a 4 s
            // wait the time is reset to "0" and ads come back.
            Play play = new Play("launchTime=10\nadsDisableTime=" + (long)(Now() - 10) + "\n" + RecentLogin());
            Lacks(Reported(), "ad: interstitial");
            play.Do("wait 4");
            Assert.Equal("0", play.Saved("adsDisableTime"));
            Assert.True(GlobalStat.adsEnabled);
        }

        [Fact]
        public void StoreAnswersUnpaidAndThePromoComesEveryThirdAd()
        {
            // The promo shows when the raised count is a multiple of three: 2→3, 5→6 and 8→9 show
            // it, while 3→4 does not.
            Play play = new Play("launchTime=4\ntimesShownAd=2\n" + RecentLogin());
            Assert.Equal("3", play.Saved("timesShownAd"));
            Has(play.Show(), "promoPortrait/panel/title: Tired of ads?");
            Has(play.Do("press promoPortrait/panel/accept"), "store: purchase no_ads failed (unpaid)");
            Has(play.Show(), "screen: Games");
            Has(play.Do("press topbar/menu", "press drawer/buttons/disableAds"), "store: purchase no_ads failed (unpaid)");
            // After an unpaid answer, the disableAds button stays in the drawer and adsPurchased
            // stays "0".
            Has(play.Show(), " disableAds\n");
            Assert.Equal("0", play.Saved("adsPurchased"));

            play = new Play("launchTime=4\ntimesShownAd=5\n" + RecentLogin());
            Has(play.Show(), "screen: Promo");
            Lacks(play.Do("press promoPortrait/panel/cancel"), "store:");
            Has(play.Show(), "screen: Games");
            // Play's constructor sets the store back to unpaid, so this paid answer lasts only
            // until the next Play.
            Billing.BillingStore.AnswerPaidForTests(true);
            play.Do("press topbar/menu", "press drawer/buttons/disableAds");
            Lacks(play.Show(), "disableAds");
            Assert.Equal("1", play.Saved("adsPurchased"));

            play = new Play("launchTime=4\ntimesShownAd=3\n" + RecentLogin());
            Assert.Equal("4", play.Saved("timesShownAd"));
            Has(play.Show(), "screen: Games");

            // A promo due at a launch that asks to sign in opens once the prompt is closed.
            play = new Play("launchTime=4\ntimesShownAd=8\n");
            // With no recent login, the prompt comes first and the promo due at launch waits
            // behind it.
            Has(play.Show(), "screen: Confirmation");
            play.Do("press confirmationCard/cancel");
            Has(play.Show(), "screen: Promo");
        }

        [Fact]
        public void TurningTheDeviceRelaysUiAndTable()
        {
            Play play = new Play("launchTime=4\ntimesShownAd=2\n" + RecentLogin());
            // Turning the device swaps the screen to 1280x768 and switches the promo to its
            // landscape panel. The table piles are laid out again at new positions.
            play.Do("rotate landscape");
            string turned = play.Show();
            Has(turned, "layout: 1280x768, background camera 6.14, drawer buttons from 0.04", "promoLandscape/panel/title");
            Lacks(turned, "promoPortrait");

            play.Do("press promoLandscape/panel/cancel", "press games/cards/klondike_1");
            Has(play.Show(), "waste (-9.00, 2.60):", "column1 (-4.05, 5.00):");

            play.Do("rotate portrait");
            Has(play.Show(), "layout: 768x1280, background camera 7.68, drawer buttons from 0.15", "waste (-2.70, 6.00):");
        }

        [Fact]
        public void LanguageFollowsTheMachine()
        {
            // LC_ALL is saved here and restored in finally, so later tests keep the machine's own
            // language.
            string before = Environment.GetEnvironmentVariable("LC_ALL");
            try
            {
                Environment.SetEnvironmentVariable("LC_ALL", "ru_RU.UTF-8");
                Play play = new Play();
                Has(play.Show(), "confirmationCard/title: Логин");
                play.Do("press confirmationCard/cancel");
                Has(play.Show(), "top: Игры", "klondike_1/back/title: Клондайк");

                // A German locale falls back to the English texts.
                Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
                play = new Play();
                play.Do("press confirmationCard/cancel");
                Has(play.Show(), "top: Games");
            }
            finally
            {
                Environment.SetEnvironmentVariable("LC_ALL", before);
            }
        }

        [Fact]
        public void EverySoundIsReportedWhileSoundIsOn()
        {
            string[] moves = { "tap deck", "press topbar/hint", "press topbar/undo", "press topbar/newshuffle" };
            Play play = Play.Deal("klondike_1", 7);
            // Reported() includes Deal's setup commands, so the new-deal and alert sounds from
            // reaching the table show here.
            Has(Reported(), "sounds/12_alert", "sounds/1_new_deal");
            Has(play.Do(moves), "sounds/5_sroll_deck (1)", "sounds/13_open_card", "sounds/8_hint", "sounds/9_cancel_turn", "sounds/12_alert");

            // With sound saved as "0", neither the deal nor any of the same moves reports a sound.
            play = new Play("sound=0\n" + RecentLogin());
            play.Do("press games/cards/klondike_1");
            Lacks(Reported(), "sound: ");
            Lacks(play.Do(moves), "sound: ");
        }
    }
}
