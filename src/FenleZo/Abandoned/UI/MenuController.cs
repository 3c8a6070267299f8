using DG.Tweening;
using UnityEngine;

namespace FenleZo.Abandoned.UI
{
    /// <summary>
    /// The menu around the chapters: the loader view shown while a chapter loads, the main-menu
    /// view, the menu music and the chapter being played.
    /// </summary>
    public class MenuController : Singleton<MenuController>
    {
        public GameObject loaderView;

        public GameObject mainMenuView;

        public AudioSource menuMusic;

        public int CurrentChapter { get; set; } = 1;

        public void ShowLoader()
        {
            loaderView.SetActive(true);
        }

        public void HideLoader()
        {
            loaderView.SetActive(false);
        }

        /// <summary>
        /// With fade the music fades out over a second before it stops.
        /// </summary>
        public void StopMenuMusic(bool fade)
        {
            if (menuMusic == null || !menuMusic.isPlaying)
            {
                return;
            }

            if (fade)
            {
                menuMusic.DOFade(0, 1).OnComplete(menuMusic.Stop);
            }
            else
            {
                menuMusic.Stop();
            }
        }

        public void ShowMainMenu()
        {
            mainMenuView.SetActive(true);
        }
    }
}
