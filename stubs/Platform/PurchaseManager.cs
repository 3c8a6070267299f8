// Stand-in for the in-app billing manager: a plain stand-in; nothing is ever bought unless a test says so.
using UnityEngine;

namespace FenleZo.Abandoned.Model.Managers
{
    public class PurchaseManager
    {
        public static PurchaseManager Instance { get; } = new PurchaseManager();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(() => Instance.IsNoAds = false);

        public bool IsNoAds { get; private set; }

        public void SetNoAdsForTest(bool noAds) => IsNoAds = noAds;
    }
}
