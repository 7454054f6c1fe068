// Stand-in for the ad SDK (TabTale.Plugins.PSDK): not the SDK's code, written from PSDKManager's
// calls. It shows no ads; ads are always available: a frame after Setup it reports itself ready,
// a rewarded video ready and the sessionStart location loaded. An interstitial shown closes on the
// next frame; a rewarded video shown closes on the next frame as watched to the end, and another
// is then ready. Banners show and hide, with a fixed height. The app shelf (more apps) stays open
// once shown; while it is open the back key closes it and reports its location closed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkSingleton<T> where T : new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }

    public enum LocationMgrStatus { SHOWN, NOT_SHOWN }

    public interface IPsdkAppLifeCycleManager { void SetConfigParams(long popupInterval, long videoInterval); }
    public interface IPsdkAnalytics { }
    public interface IPsdkBanners { bool Show(); void Hide(); float GetAdHeight(); }
    public interface IPsdkRewardedAds { bool IsAdReady(); bool ShowAd(); }
    public interface IPsdkAppShelf { bool IsLocationReady(string location); bool Show(string location); }
    public interface IPsdkLocationManagerService { LocationMgrStatus Show(string location); }
    public interface IPsdkAppsFlyer { void ReportPurchase(string price, string currency); }

    public class PsdkStartupListnerService { public Action onPsdkReady; }
    public class PsdkRewardedAdsListnerService { public Action<bool> adDidClosedWithResultEvent; public Action adIsReadyEvent, adIsNotReadyEvent; }
    public class PsdkAppShelfListnerService { public Action<AudioClip> onPlaySoundEvent; }
    public class PsdkBannersListnerService { public Action onBannerFailedEvent, onBannerShownEvent; }

    public class PsdkLocationListnerService
    {
        public Action<string> onLocationLoadedEvent, onShownEvent, onClosedEvent;
        public Action<string, string> onLocationFailedEvent;
    }

    public class PSDKMgr : IPsdkAppLifeCycleManager, IPsdkAnalytics, IPsdkBanners, IPsdkRewardedAds, IPsdkAppShelf, IPsdkLocationManagerService, IPsdkAppsFlyer
    {
        bool isSetUp, videoReady;
        string shelfOpen;

        /// <summary>True while banners are shown.</summary>
        public bool bannersShown;

        static PsdkRewardedAdsListnerService RewardedAds { get { return PsdkSingleton<PsdkRewardedAdsListnerService>.Instance; } }
        static PsdkLocationListnerService Locations { get { return PsdkSingleton<PsdkLocationListnerService>.Instance; } }

        public bool Setup()
        {
            if (!isSetUp)
            {
                isSetUp = true;
                NextFrame.Run(() =>
                {
                    if (PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady != null) PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady();
                    VideoReady();
                    if (Locations.onLocationLoadedEvent != null) Locations.onLocationLoadedEvent("sessionStart");
                });
            }
            return true;
        }

        public bool OnBackPressed()
        {
            if (shelfOpen == null) return false;
            string location = shelfOpen;
            shelfOpen = null;
            if (Locations.onClosedEvent != null) Locations.onClosedEvent(location);
            return true;
        }

        public IPsdkAppLifeCycleManager GetAppLifecycleManager() { return this; }
        public IPsdkRewardedAds GetRewardedAdsService() { return this; }
        public IPsdkAnalytics GetAnalyticsService() { return this; }
        public IPsdkAppShelf GetAppShelf() { return this; }
        public IPsdkBanners GetBannersService() { return this; }
        public IPsdkAppsFlyer GetAppsFlyerService() { return this; }
        public IPsdkLocationManagerService GetLocationManagerService() { return this; }

        public void SetConfigParams(long popupInterval, long videoInterval) { }

        public bool Show() { bannersShown = true; return true; }
        public void Hide() { bannersShown = false; }
        public float GetAdHeight() { return 100; }

        public bool IsAdReady() { return videoReady; }

        public bool ShowAd()
        {
            videoReady = false;
            NextFrame.Run(() =>
            {
                if (RewardedAds.adDidClosedWithResultEvent != null) RewardedAds.adDidClosedWithResultEvent(true);
                VideoReady();
            });
            return true;
        }

        void VideoReady()
        {
            videoReady = true;
            if (RewardedAds.adIsReadyEvent != null) RewardedAds.adIsReadyEvent();
        }

        public bool IsLocationReady(string location) { return true; }
        public bool Show(string location) { shelfOpen = location; return true; }

        LocationMgrStatus IPsdkLocationManagerService.Show(string location)
        {
            if (Locations.onShownEvent != null) Locations.onShownEvent(location);
            NextFrame.Run(() => { if (Locations.onClosedEvent != null) Locations.onClosedEvent(location); });
            return LocationMgrStatus.SHOWN;
        }

        public void ReportPurchase(string price, string currency) { }
    }

    /// <summary>Runs the SDK's callbacks on the next frame, as the SDK answers later than the call.</summary>
    class NextFrame : MonoBehaviour
    {
        readonly List<Action> calls = new List<Action>();

        public static void Run(Action call)
        {
            GameObject go = GameObject.Find("PSDK") ?? new GameObject("PSDK", typeof(NextFrame));
            go.GetComponent<NextFrame>().calls.Add(call);
        }

        void Update()
        {
            Action[] due = calls.ToArray();
            calls.Clear();
            foreach (Action call in due) call();
        }
    }
}
