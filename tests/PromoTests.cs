/*
 * Runs the promo manager through whole sessions: it downloads a YAML config and three images,
 * caches them under the data path, shows the front, promo and end banners, and opens the current
 * platform's store url on a click. Helpers write the served files, build the Loader scene with
 * saves manager, menu controller and three hidden banners, click through the UI and restart
 * sessions on the same data. Tests pin when the promo may show, and when the config is refreshed
 * after 120 s or retried after 300 s.
 */
using System.IO;
using System.Linq;
using Example;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using FenleZo.Abandoned.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The promo server is a folder of files that the test writes; the promo url is redirected to it.
    /// The "Loader" scene holds the saves, the menu and the promo banners (each image under its own hidden holder, clicked through its button).
    /// </summary>
    public class PromoTests : SceneTest
    {
        /// <summary>
        /// Requests to this url are redirected to the Server folder in StartLoader.
        /// </summary>
        private const string PromoUrl = "https://promo.example/app-promotion/through-abandoned/";

        private string Server => Path.Combine(DataPath, "server");
        /// <summary>
        /// Both set by the scene builder in StartLoader, and replaced each time a session loads the
        /// scene.
        /// </summary>
        private PromoManager promo;
        private MenuController menu;

        [Fact]
        public void FirstStartDownloadsTheConfigAndImagesAndShowsTheBanners()
        {
            Serve();
            StartLoader();

            Assert.True(promo.IsLoaded);
            // The config text is kept exactly as served.
            Assert.Equal(File.ReadAllText(Path.Combine(Server, "config.yaml")), new StorageValueString("storagePromoConfig").value);
            // Images are saved in the promo folder under the names the config gives them.
            Assert.All(new[] { "front.png", "promo.png", "end.png" }, f => Assert.True(File.Exists(Path.Combine(DataPath, "promo", f))));
            Assert.True(Shown(promo.frontImage));
            // The sprite size comes from the 300 by 200 served image, not from the 4 by 4 sprite
            // Banner sets.
            Assert.Equal(new Vector2(300, 200), promo.frontImage.overrideSprite.rect.size);

            // Clicking the front opens the start url; clicking the end banner then hides it, turns
            // on the main menu view and opens the end url.
            ClickUi(promo.frontImage);
            promo.EndShow();
            Assert.True(Shown(promo.endImage));
            Assert.Equal(800, promo.endImage.overrideSprite.texture.width);
            ClickUi(promo.endImage);

            Assert.False(Shown(promo.endImage));
            Assert.True(menu.mainMenuView.activeSelf);
            Assert.Equal(new[] { "https://apps.example/v1/start", "https://apps.example/v1/end" }, Application.OpenedUrls);
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsEditor, "https://apps.example/v1/start")]
        [InlineData(RuntimePlatform.Android, "https://play.example/v1/start")]
        [InlineData((RuntimePlatform)2, null)]
        public void TheBannerTakesThePlatformsStoreUrl(RuntimePlatform platform, string url)
        {
            Application.platform = platform;
            Serve();
            StartLoader();

            Assert.Equal(url != null, Shown(promo.frontImage));
            promo.FrontClick();
            Assert.Equal(url ?? "", Application.OpenedUrls.Single());
        }

        [Fact]
        public void PromoShowsFromTheSecondLaunchOnceASessionUntilItsImageIsClicked()
        {
            Serve();
            StartLoader();
            // First launch: PromoShow must not show the promo banner.
            promo.PromoShow();
            Assert.False(Shown(promo.promoImage));

            // Second session: the promo shows with its 640-wide downloaded image, but once hidden
            // it does not return in the same session.
            Restart();
            promo.PromoShow();
            Assert.Equal(640, promo.promoImage.overrideSprite.texture.width);
            Assert.True(Shown(promo.promoImage));
            promo.PromoHide();
            promo.PromoShow();
            Assert.False(Shown(promo.promoImage));

            // Third session: a click opens the promo url, and no later session shows it again.
            Restart();
            promo.PromoShow();
            ClickUi(promo.promoImage);
            Assert.False(Shown(promo.promoImage));
            Assert.Equal("https://apps.example/v1/promo", Application.OpenedUrls.Single());

            Restart();
            promo.PromoShow();
            Assert.False(Shown(promo.promoImage));
        }

        [Theory]
        [InlineData("no ads")]
        [InlineData("other scene")]
        [InlineData("called before loaded")]
        public void PromoStaysHidden(string reason)
        {
            Serve();
            // Writing 0 to the firstLaunch save makes this run a later launch, so the given reason
            // is what keeps the promo hidden.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(DataPath, "saves")).FullName, "firstLaunch.txt"), "0");
            if (reason == "no ads") PurchaseManager.Instance.SetNoAdsForTest(true);
            // The other-scene case builds the same objects under the scene name Menu; the early
            // case calls PromoShow and EndShow on the first frame, before the manager is loaded.
            StartLoader(reason == "other scene" ? "Menu" : "Loader", reason == "called before loaded" ? (System.Action)(() => { promo.PromoShow(); promo.EndShow(); }) : null);

            promo.PromoShow();

            Assert.True(promo.IsLoaded);
            Assert.False(Shown(promo.promoImage) || Shown(promo.endImage));
        }

        [Fact]
        public void ACachedConfigIsUsedAtOnceAndRefreshedAfter120Seconds()
        {
            // Server at v2 against a cached v1 config naming a 100-wide old.png, so the url and
            // texture width show which config is live.
            Serve("v2");
            Directory.CreateDirectory(Path.Combine(DataPath, "promo"));
            File.WriteAllBytes(Path.Combine(DataPath, "promo", "old.png"), Png(100, 50));
            new StorageValueString("storagePromoConfig").value = Config("v1", "old.png");
            StartLoader();
            Assert.Equal(100, promo.frontImage.overrideSprite.texture.width);
            Assert.Equal("https://apps.example/v1/start", promo.frontUrl);

            // 117 one-second steps after loading keep v1; four more steps and another second pass
            // the 120 s mark and bring in v2, its 300-wide front image and the new cached text.
            Host.Run(117, 1f);
            Assert.Equal("https://apps.example/v1/start", promo.frontUrl);
            Host.Run(4, 1f);
            Host.Run(1f);

            Assert.Equal("https://apps.example/v2/start", promo.frontUrl);
            Assert.Equal(300, promo.frontTexture.width);
            Assert.Equal(Config("v2", "front.png"), new StorageValueString("storagePromoConfig").value);
        }

        [Theory]
        [InlineData("")]
        [InlineData("- a list\n- not a map")]
        [InlineData("# nothing")]
        public void AnEmptyOrBrokenDownloadKeepsTheCachedConfigAndTriesAgainAfter300Seconds(string served)
        {
            new StorageValueString("storagePromoConfig").value = Config("v1", "front.png");
            Serve("v2");
            // Overwrites the v2 config with text that is empty or not a map.
            File.WriteAllText(Path.Combine(Server, "config.yaml"), served);
            StartLoader();
            // The refresh at 120 s fails, so the cached v1 text stays.
            Host.Run(125, 1f);
            Assert.Equal(Config("v1", "front.png"), new StorageValueString("storagePromoConfig").value);

            // Valid v2 is served again; about 416 s in it is still v1 and by 427 s it is v2,
            // consistent with a retry 300 s after the failed attempt near 120 s.
            Serve("v2");
            Host.Run(290, 1f);
            Assert.Equal("https://apps.example/v1/start", promo.frontUrl);
            Host.Run(10, 1f);
            Host.Run(1f);

            Assert.Equal("https://apps.example/v2/start", promo.frontUrl);
        }

        /// <summary>
        /// Builds a config with three image names and, for each of start, promo and end, an
        /// appstore url and a googleplay url whose path holds the version, such as v1/start.
        /// </summary>
        private static string Config(string version, string front) =>
            $"image-frontscreen: {front}\nimage-promo: promo.png\nimage-endscreen: end.png\n"
            + string.Concat(new[] { "start", "promo", "end" }.Select(k => $"url-{k}-appstore: https://apps.example/{version}/{k}\nurl-{k}-googleplay: https://play.example/{version}/{k}\n"));

        /// <summary>Writes the promo server's config and its three images.</summary>
        private void Serve(string version = "v1")
        {
            Directory.CreateDirectory(Server);
            File.WriteAllText(Path.Combine(Server, "config.yaml"), Config(version, "front.png"));
            File.WriteAllBytes(Path.Combine(Server, "front.png"), Png(300, 200));
            File.WriteAllBytes(Path.Combine(Server, "promo.png"), Png(640, 480));
            File.WriteAllBytes(Path.Combine(Server, "end.png"), Png(800, 600));
        }

        /// <summary>A PNG signature and header of the given size.</summary>
        internal static byte[] Png(int width, int height)
        {
            var data = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 0, 0, 0, 0, 0 };
            // Writes width and height big-endian into bytes 16 to 19 and 20 to 23: a width of 300
            // gives 0, 0, 1, 44.
            for (int i = 0; i < 4; i++)
            {
                data[16 + i] = (byte)(width >> (24 - 8 * i));
                data[20 + i] = (byte)(height >> (24 - 8 * i));
            }
            return data;
        }

        /// <summary>Loads the menu scene with the promo; <paramref name="beforeLoaded"/> runs on its first frame.</summary>
        private void StartLoader(string scene = "Loader", System.Action beforeLoaded = null)
        {
            // Set before the scene loads so the manager's first request already reaches the Server
            // folder.
            UnityWebRequest.Redirect(PromoUrl, Server);
            SceneManager.Register(scene, () =>
            {
                var managers = new GameObject("Managers");
                managers.AddComponent<SavesManager>();
                menu = managers.AddComponent<MenuController>();
                menu.mainMenuView = new GameObject("MainMenu");
                menu.mainMenuView.SetActive(false);
                promo = new GameObject("Promo").AddComponent<PromoManager>();
                // Centres at x 400, 960 and 1500 are more than the 300 width apart, so a click at
                // one centre hits only that button.
                promo.frontImage = Banner("Front", 400, () => promo.FrontClick());
                promo.promoImage = Banner("Promo", 960, () => promo.PromoClick());
                promo.endImage = Banner("End", 1500, () => promo.EndClick());
                promo.OnReady.AddListener(() => promo.FrontShow());
            });
            SceneManager.LoadScene(scene);
            // One frame starts the scene before beforeLoaded runs, then a second of run time lets
            // the download finish.
            Host.Frame();
            beforeLoaded?.Invoke();
            Host.Run(1f);
        }

        /// <summary>The next session: the engine starts again on the same device.</summary>
        private void Restart()
        {
            // Restoring persistentDataPath after the reset keeps the previous session's saves and
            // cached promo files.
            Host.Reset();
            Application.persistentDataPath = DataPath;
            StartLoader();
        }

        private static Image Banner(string name, float x, UnityAction click)
        {
            var holder = new GameObject(name);
            holder.SetActive(false);
            GameObject image = ChapterScene.Child(holder.transform, "Image");
            var rect = image.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(300, 300);
            rect.position = new Vector2(x, 540);
            var view = image.AddComponent<Image>();
            // A 4 by 4 sprite, smaller than every served image, so the size checks show when the
            // manager's overrideSprite takes over.
            view.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            image.AddComponent<Button>().onClick.AddListener(click);
            return view;
        }

        /// <summary>
        /// A banner counts as shown when its holder, not the image, is active.
        /// </summary>
        private static bool Shown(Image banner) => banner.transform.parent.gameObject.activeSelf;

        private static void ClickUi(Image target)
        {
            // Press and release happen on separate frames so the UI sees a whole click at the
            // image centre.
            Input.SetMouse(target.rectTransform.position);
            Input.SetButton(0, true);
            Host.Frame();
            Input.SetButton(0, false);
            Host.Frame();
        }
    }
}
