using SmartLocalization;

namespace FenleZo.Abandoned.Controllers
{
    public class LocalPushNotifications : UnityEngine.MonoBehaviour
    {
        public string key24 = "local_push_24";
        public string key72 = "local_push_72";
        
        private StorageValueBool ta1Finished;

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
        }

        private void ScheduleNotifications()
        {
        }

        private void ScheduleNotification(string message, int interval)
        {
        }

        private void CancelNotifications()
        {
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
