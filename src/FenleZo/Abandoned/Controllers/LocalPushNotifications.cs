/*
 * Schedules two localized local notifications, 24 and 72 hours ahead, and schedules them again
 * every 60 seconds of fixed-update time, so each delay keeps moving forward while the game runs. A
 * stored flag ends this: once Ta1Finished sets it, scheduling stops and pending notifications are
 * cancelled.
 */
using System;
using Notifications;
using SmartLocalization;

namespace FenleZo.Abandoned.Controllers
{
    public class LocalPushNotifications : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// These are localization keys, not message text; they are looked up in the current
        /// language each time notifications are scheduled.
        /// </summary>
        public string key24 = "local_push_24";
        public string key72 = "local_push_72";
        
        private StorageValueBool ta1Finished;

        /// <summary>
        /// This is measured in seconds of fixed-update time, so a paused physics clock also pauses
        /// rescheduling.
        /// </summary>
        private const float rescheduleInterval = 60;
        private float currentInterval;

        /// <summary>
        /// Schedules once on start and again on each language change, so message text follows the
        /// current language.
        /// </summary>
        private void Start()
        {
            ta1Finished = new StorageValueBool("ta1Finished");
            var languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            ScheduleNotifications();
        }

        private void FixedUpdate()
        {
            currentInterval += UnityEngine.Time.fixedDeltaTime;
            if (currentInterval >= rescheduleInterval)
            {
                currentInterval = 0;
                ScheduleNotifications();
            }
        }

        private void ScheduleNotifications()
        {
            // This is checked on every reschedule, so a finished flag read from storage stops all
            // later scheduling.
            if (ta1Finished.value)
            {
                return;
            }
            ScheduleNotification(LanguageManager.Instance.GetTextValue(key24), 24);
            ScheduleNotification(LanguageManager.Instance.GetTextValue(key72), 72);
        }

        private void ScheduleNotification(string message, int interval)
        {
            LocalNotifications.Schedule(interval, string.Empty, message, TimeSpan.FromHours(interval));
        }

        private void CancelNotifications()
        {
            LocalNotifications.CancelAll();
        }

        /// <summary>
        /// Stores the finished flag and cancels pending notifications.
        /// </summary>
        public void Ta1Finished()
        {
            ta1Finished.value = true;
            CancelNotifications();
        }
    }
}
