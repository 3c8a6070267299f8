/*
 * Drives menu and loader scripts through scene loads. Loading a chapter scene is expected to show
 * the menu's loader view and keep its music until the chapter's first location is up, then hide
 * the view, stop the music and record the menu's chapter. The loader controller switches to a
 * named scene, and the permission requester asks for external-storage read access until it is
 * granted and then opens the Loader scene. The quit component asks the application to quit.
 */
using Example;
using FenleZo;
using FenleZo.Abandoned.Controllers;
using FenleZo.Abandoned.Model.Managers;
using FenleZo.Abandoned.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Permission = AndroidRuntimePermissions.Permission;

namespace Tests
{
    public class MenuTests : SceneTest
    {
        /// <summary>
        /// Permission name expected in each recorded request.
        /// </summary>
        private const string Read = "android.permission.READ_EXTERNAL_STORAGE";

        [Theory]
        [InlineData(true, 3)]
        [InlineData(false, 1)]
        public void ChapterLoadShowsTheLoaderStopsTheMenuMusicAndRecordsTheChapter(bool withMenu, int lastChapter)
        {
            MenuController menu = null;
            ChapterScene.Register(scene =>
            {
                // Without a menu, the stored last chapter is expected to come out as 1.
                if (!withMenu) return;
                menu = ChapterScene.Child(scene.Managers.transform, "Menu").AddComponent<MenuController>();
                menu.loaderView = ChapterScene.Child(menu.transform, "MenuLoader");
                menu.loaderView.SetActive(false);
                menu.menuMusic = menu.gameObject.AddComponent<AudioSource>();
                menu.menuMusic.clip = ChapterScene.Clip("menu");
                menu.menuMusic.loop = true;
                menu.CurrentChapter = lastChapter;
            });
            SceneManager.LoadScene(ChapterScene.Name);
            // Music starts after the load call but before the first frame, so that frame has both
            // the loader view and the music on.
            menu?.menuMusic.Play();
            Host.Frame();
            Assert.Equal(withMenu, menu != null && menu.loaderView.activeSelf);
            Assert.Equal(withMenu, menu != null && menu.menuMusic.isPlaying);

            // Two seconds of run time let the chapter load into its first location.
            Host.Run(2f);

            Assert.Equal("Hall", ChapterScene.Current.Map.LocationName);
            Assert.False(menu != null && (menu.loaderView.activeSelf || menu.menuMusic.isPlaying));
            Assert.Equal(lastChapter, new StorageValueInt("lastChapter").value);
            Assert.Equal(lastChapter, SavesManager.Instance.LastChapter);
        }

        [Fact]
        public void LoaderControllerLoadsTheNamedScene()
        {
            ChapterScene.Register();
            new GameObject("Play").AddComponent<LoaderController>().LoadScene(ChapterScene.Name);
            Host.Run(0.5f);

            Assert.Equal(ChapterScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(ChapterScene.Current.Rooms[0].gameObject.activeSelf);
        }

        [Theory]
        [InlineData(Permission.Granted, null, 0)]
        [InlineData(Permission.ShouldAsk, Permission.Granted, 1)]
        public void ReadAccessLoadsTheLoaderScene(Permission answer, Permission? choice, int asked)
        {
            StartPermissions(answer, choice);
            // The scene has not switched at 0.45 s but has by 0.55 s; a Granted answer needs no
            // request, and a ShouldAsk answer needs one request, answered Granted.
            Host.Run(0.45f);
            Assert.Equal("Untitled", SceneManager.GetActiveScene().name);

            Host.Run(0.1f);

            Assert.Equal("Loader", SceneManager.GetActiveScene().name);
            Assert.Equal(asked, AndroidRuntimePermissions.Requested.Count);
        }

        [Fact]
        public void ARefusalAsksAgainEveryHalfSecondUntilGranted()
        {
            StartPermissions(Permission.ShouldAsk, Permission.Denied);
            // Each refusal brings another request half a second later: three within 1.6 s, with
            // the scene unchanged.
            Host.Run(1.6f);
            Assert.Equal(new[] { Read, Read, Read }, AndroidRuntimePermissions.Requested);
            Assert.Equal("Untitled", SceneManager.GetActiveScene().name);

            // Once the answer becomes Granted, one more request succeeds and the Loader scene
            // opens.
            AndroidRuntimePermissions.Choice = Permission.Granted;
            Host.Run(0.5f);

            Assert.Equal(4, AndroidRuntimePermissions.Requested.Count);
            Assert.Equal("Loader", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CloseGameQuits()
        {
            new GameObject("Quit").AddComponent<CloseGame>().Invoke();

            Assert.True(Application.QuitCalled);
        }

        private static void StartPermissions(Permission answer, Permission? choice)
        {
            // The Loader scene here is only an empty Menu object; the tests check only the active
            // scene's name.
            SceneManager.Register("Loader", () => new GameObject("Menu"));
            AndroidRuntimePermissions.Answer = answer;
            AndroidRuntimePermissions.Choice = choice;
            new GameObject("Permissions").AddComponent<RequestPermissions>();
        }
    }
}
