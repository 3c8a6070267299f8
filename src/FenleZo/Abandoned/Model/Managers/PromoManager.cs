/*
 * Fetches a remote YAML promotion config, caches its text, downloads and caches three promo
 * images, then shows them as front, promo and end banners that open store links. Start hides the
 * front and promo panels and runs CheckConfig, which either downloads at once or reuses the cached
 * config and refreshes it later. LoadConfig fills the image names and URLs, then LoadResources
 * chains LoadImage three times through the shared storageImage field, sets IsLoaded and fires
 * OnReady. The Show methods check IsLoaded and the loaded fields before activating a panel, so
 * calling them before loading finishes shows nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;
using YamlDotNet.Serialization;
using UnityEngine.UI;
using FenleZo.Abandoned.UI;

namespace FenleZo.Abandoned.Model.Managers
{
    public class PromoManager : Singleton<PromoManager>
    {
        private const string PROMO_URL = "https://promo.example/app-promotion/through-abandoned/";

        /// <summary>
        /// Holds the raw text of the last config that parsed; an empty value means no config has
        /// been cached yet.
        /// </summary>
        private StorageValueString storagePromoConfig;
        /// <summary>
        /// Holds the promo image name last clicked, so a promo is not shown again until the config
        /// names a different image.
        /// </summary>
        private StorageValueString storagePromoClicked;

        private string PromoConfigUrl => PROMO_URL + "config.yaml";

        /// <summary>
        /// Set on the first PromoShow call that passes the early checks, so the promo panel can
        /// appear at most once per instance.
        /// </summary>
        private bool promoShown = false;
        private bool isLoaded = false;

        /// <summary>
        /// Both delays are in seconds for WaitForSeconds: 120 s before refreshing a cached config,
        /// 300 s before retrying a failed download.
        /// </summary>
        private const float freshConfigCheckDelay = 120.0f;
        private const float freshConfigRecheckDelay = 300.0f;

        [Header("Config")]
        public string frontImageName;
        public string promoImageName;
        public string endImageName;

        public string frontAppstoreUrl;
        public string frontGoogleplayUrl;
        public string promoAppstoreUrl;
        public string promoGoogleplayUrl;
        public string endAppstoreUrl;
        public string endGoogleplayUrl;

        public string frontUrl;
        public string promoUrl;
        public string endUrl;

        public Texture2D frontTexture;
        public Texture2D promoTexture;
        public Texture2D endTexture;

        [Header("UI")]
        public Image frontImage;
        public Image promoImage;
        public Image endImage;

        [Header("Event")]
        public UnityEvent OnReady;

        public bool IsLoaded => isLoaded;

        private StorageFileImage storageImage;

        /// <summary>
        /// The storage values must be created before CheckConfig, because CheckConfig and
        /// LoadConfig read and write them.
        /// </summary>
        private void Start()
        {
            storagePromoConfig = new StorageValueString("storagePromoConfig");
            storagePromoClicked = new StorageValueString("storagePromoClicked");
            FrontHide();
            PromoHide();
            CheckConfig();
        }

        private void CheckConfig()
        {
            // With no cached config the download starts immediately; otherwise the cached text
            // drives the images now, and a fresh copy is fetched after 120 s.
            if (storagePromoConfig.value == string.Empty)
            {
                Debug.Log("No config - download config");
                StartCoroutine(DownloadPromo());
            }
            else
            {
                Debug.Log("Config exists - load it and wait for 2 mins to download fresh");
                LoadConfig(storagePromoConfig.value);
                StartCoroutine(LoadResources());
                StartCoroutine(DownloadPromo(freshConfigCheckDelay));
            }
        }

        /// <summary>
        /// With wait 0 the request goes out after one WaitForSeconds yield. Empty response text or
        /// text LoadConfig rejects starts a new DownloadPromo with a 300 s wait and ends this one,
        /// so retries repeat until one succeeds.
        /// </summary>
        private IEnumerator DownloadPromo(float wait = 0.0f)
        {
            yield return new WaitForSeconds(wait);
            var request = UnityWebRequest.Get(PromoConfigUrl);
            yield return request.SendWebRequest();
            string configText = request.downloadHandler.text;
            request.Dispose();
            if (configText == string.Empty)
            {
                StartCoroutine(DownloadPromo(freshConfigRecheckDelay));
                yield break;
            }
            if (!LoadConfig(configText))
            {
                StartCoroutine(DownloadPromo(freshConfigRecheckDelay));
                yield break;
            }
            // A new config reloads all three images even if they were already loaded from the
            // cached config.
            yield return StartCoroutine(LoadResources());
        }

        /// <summary>
        /// Returns false when the text does not deserialize into a flat string-to-string map, or
        /// deserializes to null. Only parsable text is written back to storagePromoConfig. Each
        /// missing key becomes an empty string, which later keeps the matching banner hidden.
        /// </summary>
        private bool LoadConfig(string configText)
        {
            IDeserializer deserializer = new Deserializer();
            Dictionary<string, string> config = null;
            try
            {
                config = deserializer.Deserialize<Dictionary<string, string>>(configText);
            }
            catch
            {
                Debug.LogWarning("Wrong config");
                return false;
            }

            if (config == null)
            {
                return false;
            }
            storagePromoConfig.value = configText;

            frontImageName = config.ContainsKey("image-frontscreen") ? config["image-frontscreen"] : string.Empty;
            promoImageName = config.ContainsKey("image-promo") ? config["image-promo"] : string.Empty;
            endImageName = config.ContainsKey("image-endscreen") ? config["image-endscreen"] : string.Empty;

            frontAppstoreUrl = config.ContainsKey("url-start-appstore") ? config["url-start-appstore"] : string.Empty;
            frontGoogleplayUrl = config.ContainsKey("url-start-googleplay") ? config["url-start-googleplay"] : string.Empty;
            promoAppstoreUrl = config.ContainsKey("url-promo-appstore") ? config["url-promo-appstore"] : string.Empty;
            promoGoogleplayUrl = config.ContainsKey("url-promo-googleplay") ? config["url-promo-googleplay"] : string.Empty;
            endAppstoreUrl = config.ContainsKey("url-end-appstore") ? config["url-end-appstore"] : string.Empty;
            endGoogleplayUrl = config.ContainsKey("url-end-googleplay") ? config["url-end-googleplay"] : string.Empty;

            // iPhone and the Windows editor use the App Store links, Android uses the Google Play
            // links; on any other platform the active URLs are left unchanged.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                frontUrl = frontAppstoreUrl;
                promoUrl = promoAppstoreUrl;
                endUrl = endAppstoreUrl;
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                frontUrl = frontGoogleplayUrl;
                promoUrl = promoGoogleplayUrl;
                endUrl = endGoogleplayUrl;
            }
            return true;
        }

        /// <summary>
        /// The image is downloaded only when no local copy exists, then loaded as a texture. The
        /// result stays in storageImage, which the caller must read before the next LoadImage
        /// replaces it.
        /// </summary>
        private IEnumerator LoadImage(string imageName)
        {
            yield return new WaitForEndOfFrame();
            storageImage = new StorageFileImage("promo", imageName);
            if (!storageImage.is_local_file_exists)
            {
                yield return StartCoroutine(storageImage.GetContent(PROMO_URL + imageName));
            }
            yield return StartCoroutine(storageImage.LoadTexture());
        }

        /// <summary>
        /// isLoaded is false while this runs, so Show calls made during a reload do nothing. The
        /// three loads run one after another because each result is taken from the shared
        /// storageImage field.
        /// </summary>
        private IEnumerator LoadResources()
        {
            isLoaded = false;
            yield return new WaitForEndOfFrame();

            yield return StartCoroutine(LoadImage(frontImageName));
            frontTexture = storageImage.value;
            yield return StartCoroutine(LoadImage(promoImageName));
            promoTexture = storageImage.value;
            yield return StartCoroutine(LoadImage(endImageName));
            endTexture = storageImage.value;

            // Listeners are removed after the invoke, so each OnReady subscriber runs once per
            // subscription even though this method can run again after a config refresh.
            isLoaded = true;
            OnReady.Invoke();
            OnReady.RemoveAllListeners();
        }

        /// <summary>
        /// Hiding first means a call whose conditions fail leaves the front panel closed rather
        /// than showing an old sprite.
        /// </summary>
        public void FrontShow()
        {
            FrontHide();
            if (IsLoaded && frontImageName != string.Empty && frontTexture != null && frontUrl != string.Empty)
            {
                // The texture is wrapped in a new sprite that keeps the pivot of the sprite
                // already assigned in the scene, taken relative to its rect; each call creates
                // another sprite.
                frontImage.overrideSprite = Sprite.Create(frontTexture, new Rect(0, 0, frontTexture.width, frontTexture.height), frontImage.sprite.pivot / frontImage.sprite.rect.size);
                frontImage.transform.parent.gameObject.SetActive(true);
            }
        }

        public void FrontHide()
        {
            frontImage.transform.parent.gameObject.SetActive(false);
        }

        public void FrontClick()
        {
            Application.OpenURL(frontUrl);
        }

        /// <summary>
        /// The promo is skipped on first launch, for no-ads buyers and outside the Loader scene.
        /// promoShown is set before the loaded check, so a call made before loading finishes uses
        /// up the single chance.
        /// </summary>
        public void PromoShow()
        {
            if (SavesManager.Instance.IsFirstLaunch)
            {
                return;
            }
            if (PurchaseManager.Instance.IsNoAds)
            {
                return;
            }
            if (SceneManager.GetActiveScene().name != "Loader")
            {
                return;
            }
            if (promoShown)
            {
                return;
            }
            promoShown = true;
            PromoHide();
            // For example, after clicking a promo named with image A, the promo stays hidden until
            // a config names image B.
            if (IsLoaded && promoImageName != string.Empty && promoTexture != null && promoUrl != string.Empty && storagePromoClicked.value != promoImageName)
            {
                promoImage.overrideSprite = Sprite.Create(promoTexture, new Rect(0, 0, promoTexture.width, promoTexture.height), promoImage.sprite.pivot / promoImage.sprite.rect.size);
                promoImage.transform.parent.gameObject.SetActive(true);
            }
        }

        public void PromoHide()
        {
            promoImage.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Recording the image name here is what suppresses this promo in later PromoShow calls.
        /// </summary>
        public void PromoClick()
        {
            PromoHide();
            storagePromoClicked.value = promoImageName;
            Application.OpenURL(promoUrl);
        }

        public void EndShow()
        {
            if (IsLoaded && endImageName != string.Empty && endTexture != null && endUrl != string.Empty)
            {
                endImage.overrideSprite = Sprite.Create(endTexture, new Rect(0, 0, endTexture.width, endTexture.height), endImage.sprite.pivot / endImage.sprite.rect.size);
                endImage.transform.parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Closing the end panel also returns to the main menu, and EndClick goes through here
        /// before opening the link.
        /// </summary>
        public void EndHide()
        {
            endImage.transform.parent.gameObject.SetActive(false);
            MenuController.Instance.ShowMainMenu();
        }

        public void EndClick()
        {
            EndHide();
            Application.OpenURL(endUrl);
        }
    }
}
