/*
 * Covers the Steam achievement component and the local reminder notifications. An achievement is
 * set when its holder is enabled, and only while Steam is initialised. Reminders go out 24 and 72
 * hours ahead in the current language and are rebuilt on a language change and each minute. They
 * stop for good once Ta1Finished is called, also in a later session.
 */
using System.Collections.Generic;
using System.Linq;
using FenleZo.Abandoned.Controllers;
using FenleZo.Steam;
using Notifications;
using SmartLocalization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlatformTests : SceneTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RewardAchievementSetsItsAchievementOnEnableWhenSteamRuns(bool steamRuns)
        {
            SteamManager.Initialized = steamRuns;
            var holder = new GameObject("Reward");
            // Inactive while the achievement name is assigned, so enabling the holder is what sets
            // it.
            holder.SetActive(false);
            holder.AddComponent<RewardAchievement>().achievement = "ta1_finished";

            holder.SetActive(true);

            Assert.Equal(steamRuns ? new[] { "ta1_finished" } : new string[0], Steamworks.SteamUserStats.Achievements);
        }

        [Fact]
        public void RemindersAreScheduledIn24And72HoursInTheCurrentLanguage()
        {
            Texts("en", "Come back", "Lilit waits");
            Texts("fr", "Reviens", "Lilit attend");
            var push = new GameObject("Push").AddComponent<LocalPushNotifications>();
            Host.Frame();
            Assert.Equal(new[] { ("Come back", 24.0), ("Lilit waits", 72.0) }, Scheduled());

            LanguageManager.Instance.ChangeLanguage("fr");
            Assert.Equal(new[] { ("Reviens", 24.0), ("Lilit attend", 72.0) }, Scheduled());

            push.Ta1Finished();
            Assert.Empty(LocalNotifications.Scheduled);
        }

        [Fact]
        public void RemindersAreScheduledAgainEveryMinuteUntilTa1IsFinished()
        {
            Texts("en", "Come back", "Lilit waits");
            var push = new GameObject("Push").AddComponent<LocalPushNotifications>();
            Host.Frame();
            // Texts replaced after the first schedule show whether the periodic refresh rereads
            // them: still the old text at 58 s, the new ones by 60 s.
            Texts("en", "Still here?", "Lilit still waits");
            Host.Run(58, 1f);
            Assert.Equal("Come back", Scheduled()[0].Item1);
            Host.Run(2, 1f);
            Assert.Equal(new[] { ("Still here?", 24.0), ("Lilit still waits", 72.0) }, Scheduled());

            push.Ta1Finished();
            // A minute after Ta1Finished the refresh has not brought the reminders back.
            Host.Run(61, 1f);
            Assert.Empty(LocalNotifications.Scheduled);

            // A reset with the same data path is a new launch on the same device; the finished
            // state carries over, so no reminders appear.
            Host.Reset();
            Application.persistentDataPath = DataPath;
            Texts("en", "Come back", "Lilit waits");
            new GameObject("Push").AddComponent<LocalPushNotifications>();
            Host.Run(61, 1f);
            Assert.Empty(LocalNotifications.Scheduled);
        }

        private static void Texts(string language, string in24, string in72) =>
            LanguageManager.RegisterLanguage(language, new Dictionary<string, string> { ["local_push_24"] = in24, ["local_push_72"] = in72 });

        /// <summary>
        /// Reduces each scheduled reminder to its text and delay in hours.
        /// </summary>
        private static (string, double)[] Scheduled() => LocalNotifications.Scheduled.Select(n => (n.Text, n.Delay.TotalHours)).ToArray();
    }
}
