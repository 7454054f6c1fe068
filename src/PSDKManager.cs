/*
 * Connects the game to the ad SDK and to Unibill billing. Awake stores the component in the static
 * field i, so the static methods that read i (banners, interstitials, prices, purchases) only work
 * after Awake. OnEnable subscribes handlers to SDK, billing and game events, and OnDisable
 * detaches them. Whether ads run depends on Model.boughtAnything: a completed purchase sets it and
 * SetUpAds then hides banners. Showing or hiding banners also shifts UI containers by the banner
 * height, and bannersActive makes sure each raise or lower happens once per transition. Rewarded
 * videos record the pending reward in nextPlayedVidResult, and postVideo grants it when the video
 * closes.
 */
using TabTale.Plugins.PSDK;
using UnityEngine;
using System.Collections.Generic;
using Unibill;
using UnityEngine.UI;

public class PSDKManager : MonoBehaviour {
	/// <summary>
	/// Reward that postVideo grants after the next completed rewarded video; Nothing means no
	/// reward is pending.
	/// </summary>
	public enum RVResult : int {
		Cat,
		Diamond,
		Nothing
	}

	/// <summary>
	/// RectTransforms whose offsetMax.y MoveBannerContainers shifts by the banner height when
	/// banners appear or disappear.
	/// </summary>
	public GameObject[] containersResizedByBanners;
	public GameObject[] movedByBanner;
	/// <summary>
	/// Static, set by OpenCatRewardVideo or OpenDiamondRewardVideo before ShowRewardVideo, and read
	/// and reset by postVideo.
	/// </summary>
	public static RVResult nextPlayedVidResult = RVResult.Nothing;
	/// <summary>
	/// Assigned in Awake; static members dereference it, so calling them before Awake throws
	/// NullReferenceException.
	/// </summary>
	public static PSDKManager i;
	IPsdkAppLifeCycleManager lcMgr;
	IPsdkAnalytics analMgr;
	IPsdkBanners bannerMgr;
	IPsdkRewardedAds rvMgr;
	IPsdkAppShelf appShelf;
	IPsdkLocationManagerService locationMgr;
	IPsdkAppsFlyer appFlyer;
	/// <summary>
	/// Unibill ID to localized price string; rebuilt from scratch on every SetUpPrices call.
	/// </summary>
	Dictionary<string, string> itemPriceDic;
	/// <summary>
	/// Holds a Time.time threshold: interstitials other than sessionStart are refused while
	/// Time.time is below it.
	/// </summary>
	float timeBetweenAds;
	/// <summary>
	/// True while the containers are shifted up for a visible banner.
	/// </summary>
	bool bannersActive;

	void OnEnable() {
		// PSDK-ready and StageInit both route to SetUpAds, so ad visibility is re-evaluated
		// whenever either fires.
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adDidClosedWithResultEvent += postVideo;
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adIsReadyEvent += enableVideoInStore;
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adIsNotReadyEvent += disableVideoInStore;
		PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady += SetUpAds;
		PsdkSingleton<PsdkAppShelfListnerService>.Instance.onPlaySoundEvent += (clip) => AudioSource.PlayClipAtPoint(clip, Vector3.zero);
		PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationLoadedEvent += HandleOnLocationLoaded;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationFailedEvent += HandleOnLocationFailed;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onShownEvent += OnShowEvent;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onClosedEvent += OnCloseEvent;
		PsdkSingleton<PsdkBannersListnerService>.Instance.onBannerFailedEvent += LowerBannerContainers;
		PsdkSingleton<PsdkBannersListnerService>.Instance.onBannerShownEvent += RaiseBannerContainers;
		Unibiller.onPurchaseComplete += HandlePurchaseComplete;
		Unibiller.onBillerReady += RefreshPrices;

		EventManager.StageInit += SetUpAds;
		EventManager.TutorialStateComplete += CheckIfTutorialComplete;
	}

	void OnDisable() {
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adDidClosedWithResultEvent -= postVideo;
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adIsReadyEvent -= enableVideoInStore;
		PsdkSingleton<PsdkRewardedAdsListnerService>.Instance.adIsNotReadyEvent -= disableVideoInStore;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationLoadedEvent -= HandleOnLocationLoaded;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationFailedEvent -= HandleOnLocationFailed;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onShownEvent -= OnShowEvent;
		PsdkSingleton<PsdkLocationListnerService>.Instance.onClosedEvent -= OnCloseEvent;
		PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady -= SetUpAds;
		PsdkSingleton<PsdkBannersListnerService>.Instance.onBannerFailedEvent -= LowerBannerContainers;
		PsdkSingleton<PsdkBannersListnerService>.Instance.onBannerShownEvent -= RaiseBannerContainers;
		Unibiller.onPurchaseComplete -= HandlePurchaseComplete;
		Unibiller.onBillerReady -= RefreshPrices;
		EventManager.StageInit -= SetUpAds;
		EventManager.TutorialStateComplete -= CheckIfTutorialComplete;

	}

	/// <summary>
	/// Time.time is near zero here, so the SetUpAds call cannot show banners yet; it can only hide
	/// them when ads are off. Prices read now may be missing until onBillerReady triggers
	/// RefreshPrices.
	/// </summary>
	void Awake() {
		PsdkSingleton<PSDKMgr>.Instance.Setup();
		i = this;
		Unibiller.Initialise();
		SetUpPrices();
		SetUpAds();
	}

	void Start() {
		// The first ordinary interstitial is blocked for 120 seconds after Start.
		i.timeBetweenAds = Time.time + 120f;

		//PSDK
		if(PsdkSingleton<PSDKMgr>.Instance.Setup()) {
			lcMgr = PsdkSingleton<PSDKMgr>.Instance.GetAppLifecycleManager();
			rvMgr = PsdkSingleton<PSDKMgr>.Instance.GetRewardedAdsService();
			analMgr = PsdkSingleton<PSDKMgr>.Instance.GetAnalyticsService();
			appShelf = PsdkSingleton<PSDKMgr>.Instance.GetAppShelf();
			bannerMgr = PsdkSingleton<PSDKMgr>.Instance.GetBannersService();
			appFlyer = PsdkSingleton<PSDKMgr>.Instance.GetAppsFlyerService();
			locationMgr = PsdkSingleton<PSDKMgr>.Instance.GetLocationManagerService();

			// config [pop = 5 minutes,video=1 hour]
			lcMgr.SetConfigParams(
				300L,
				3600L
				); 
		}
	}

	void Update() {
		// The SDK gets the back key first; the app quits only when OnBackPressed returns false.
		if(Input.GetKeyDown(KeyCode.Escape) && !PsdkSingleton<PSDKMgr>.Instance.OnBackPressed()) {
			Application.Quit();
		}
	}

	/// <summary>
	/// An SDK location popup pauses all sound layers and hides banners; OnCloseEvent reverses both.
	/// </summary>
	void OnShowEvent(string location) {
		SoundManager.PauseAllLayers();
		HideBanners();
		Debug.Log( "PSDKManager: OnShowEvent @ " + location);
	}

	void OnCloseEvent(string location) {
		SoundManager.UnPauseAllLayers();
		ShowBanners();
		Debug.Log( "PSDKManager: OnCloseEvent @ " + location);
	}

	void OnApplicationPause(bool paused) {
		Debug.Log( "PSDKManager: OnApplicationPause = " + paused);
		// On resume, prices and ad state are recomputed.
		if(!paused) {
			SetUpPrices();
			SetUpAds();
		}
	}

	void RefreshPrices(UnibillState obj) {
		// can you show iap? 
		if(obj == UnibillState.SUCCESS || obj == UnibillState.SUCCESS_WITH_ERRORS) {
			// On Android a restore runs unless the PlayerPrefs int "wasRestored" equals 1.
			if(Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("wasRestored",0) != 1) {
				Unibiller.restoreTransactions( );
				Debug.Log( "PSDKManager : Start Restore" );
			}
			SetUpPrices();
			CheckPurchases();
		}
	}

	/// <summary>
	/// Prototypes with an empty unibillID, or an ID Unibiller does not know, get no entry, so
	/// GetPriceForItem returns "no price" for them. Two prototypes sharing one ID make
	/// Dictionary.Add throw ArgumentException.
	/// </summary>
	public static void SetUpPrices() {
		i.itemPriceDic = new Dictionary<string, string>();
		foreach(KeyValuePair<string, StoreItemPrototype> pair in Settings.StoreItemPrototypes) {
			if(pair.Value.unibillID != string.Empty) {
				if(Unibiller.GetPurchasableItemById(pair.Value.unibillID) != null)
					i.itemPriceDic.Add(pair.Value.unibillID, Unibiller.GetPurchasableItemById(pair.Value.unibillID).localizedPriceString);
			}
		}
	}

	public void SetUpAds() {

		// Ads stay on only while boughtAnything is 0.
		i.isShowingAds = Model.boughtAnything == 0 ? true : false;
		// Banners are not shown during the first three seconds of play; later triggers such as
		// PSDK ready, stage init or resume show them.
		if (i.isShowingAds && Time.time > 3)
		{
			ShowBanners();
		}
        if (!i.isShowingAds)
        {
			HideBanners();
        }

	}

	/// <summary>
	/// Fetches the banner service if needed and does nothing while ads are off. When it shows
	/// banners it also raises the containers.
	/// </summary>
	public void ShowBanners() {
		if(i.bannerMgr == null) {
			i.bannerMgr = PsdkSingleton<PSDKMgr>.Instance.GetBannersService();
		}
		Debug.Log("PSDKManager : Trying to show the banners => i.isShowingAds =" + i.isShowingAds);

		if (i.bannerMgr != null && i.isShowingAds)
		{
            Debug.Log("PSDKManager : Show Banners");
			i.bannerMgr.Show();
			i.RaiseBannerContainers();
		}
	}

	/// <summary>
	/// Hides banners even when isShowingAds is true, because popups and videos call it.
	/// </summary>
	public static void HideBanners() {
		if(i.bannerMgr == null) {
			i.bannerMgr = PsdkSingleton<PSDKMgr>.Instance.GetBannersService();
		}

		if(i.bannerMgr != null) {
			Debug.Log("PSDKManager.Trying to hide the banners. showing ads? " + i.isShowingAds);
			i.bannerMgr.Hide();
			i.LowerBannerContainers();
		}
	}

	/// <summary>
	/// Banners are hidden only when the "moreApps" location is ready and Show returns true.
	/// </summary>
	public static void MoreApps() {
		if (i.appShelf.IsLocationReady("moreApps"))
		{
			if (i.appShelf.Show("moreApps"))
			{
				HideBanners();
			}
		}
	}

	private void CheckIfTutorialComplete()
	{
		// Ads are re-evaluated only once the tutorial is finished.
		if (Tutorial.i.IsTutorialFinished())
		{
			SetUpAds();
			return;
		}
	}

	public void OpenMoreApps() {
		MoreApps();
	}

	public void OpenCatRewardVideo() {
		// The video starts only if a cat of RVCatLevel can be bought and placed on the stage;
		// otherwise the area-full popup is raised and no video plays.
		if (Model.CanBuySubject(SubjectStoreCont.RVCatLevel) && Model.CanAddSubjectToStage(SubjectStoreCont.RVCatLevel)) {
			nextPlayedVidResult = RVResult.Cat;
			ShowRewardVideo();
		}
		else
		{
			EventManager.RaisePopupAreaFull(SubjectStoreCont.RVCatLevel);
		}
	}

	public void OpenDiamondRewardVideo () {
		nextPlayedVidResult = RVResult.Diamond;
		ShowRewardVideo();
	}

	public static void ShowRewardVideo() {
		// If no ad is ready, nothing happens and nextPlayedVidResult keeps the value the caller
		// set.
		if(i.rvMgr != null && i.rvMgr.IsAdReady()) {
			HideBanners();
			i.rvMgr.ShowAd();
		}
	}

	public static void MakePurchase(string id) {
		// An empty or null ID returns without starting a purchase.
		if(string.IsNullOrEmpty(id)) {
			return;
		}
		Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(id));
	}

	public static bool ShowInterstitial(string pLoc = null) {
        // A null location defaults to "interstitial".
        string location = (pLoc == null) ? "interstitial" : pLoc;

		bool minTimePassed = (Time.time >= i.timeBetweenAds);
		bool isSessionStart = (location == "sessionStart");
		// A sessionStart request skips the time and tutorial checks but still needs isShowingAds.
		// Example: Start ran at time 0, so the threshold is 120; at Time.time 100 "interstitial"
		// is refused while "sessionStart" may show.
		if(!i.isShowingAds || (!isSessionStart && (
			!minTimePassed ||
			!Tutorial.i.IsTutorialFinished()
		))) {

			string debugText = "PSDKManager : Not Showing Interstitial @" + pLoc + " because:";
			debugText += ": i.timeBetweenAds " + Time.time + " < " + i.timeBetweenAds;
			debugText += ": !i.isShowingAds =" + !i.isShowingAds;
			debugText += ": !Tutorial.i.IsTutorialFinished() =" + !Tutorial.i.IsTutorialFinished();
			Debug.Log(debugText);
			return false;
		}

		// The threshold becomes the current time before Show is called, whether or not the ad then
		// appears.
		i.timeBetweenAds = Time.time;

		if(i.locationMgr == null) {
			Debug.Log("PSDKManager : Fetch PsdklocationMgrService");
			i.locationMgr = PsdkSingleton<PSDKMgr>.Instance.GetLocationManagerService();
		}

		// The service is still missing after a fresh fetch, so no interstitial is attempted.
		if(i.locationMgr == null) {
			Debug.Log("PSDKManager : Fetch PsdklocationMgrService FAILED");
			return false;
		}
		Debug.Log("PSDKManager : Show Interstitial @" + location);
		LocationMgrStatus Rslt = i.locationMgr.Show(location);
		// A shown interstitial hides banners; any other status puts banners back.
		if(Rslt == LocationMgrStatus.SHOWN) {
			HideBanners();
		} else {
			i.ShowBanners();
		}
		Debug.Log("PSDKManager : ShowInterstitial : rslt = " + Rslt);
		return (Rslt == LocationMgrStatus.SHOWN);
	}

	/// <summary>
	/// Makes sure the sessionStart location is handled at most once per instance, whether it loads
	/// or fails.
	/// </summary>
	bool showSessionStart = true;
	bool isShowingAds = true;
	void HandleOnLocationLoaded(string pLoc) {
		Debug.Log("PSDKManager : Location Loaded : " + pLoc);
		if((pLoc == "sessionStart") && showSessionStart) {
			Debug.Log("PSDKManager : try to show @ sessionStart");
			ShowInterstitial("sessionStart");
			showSessionStart = false;
		}
	}

	void HandleOnLocationFailed(string pLoc, string err) {
		Debug.Log("PSDKManager : Location Failed @ " + pLoc + " error:" + err);
		// When sessionStart fails to load, banners are shown in place of the interstitial, once.
		if((pLoc == "sessionStart") && showSessionStart) {
			Debug.Log("PSDKManager : failed sessionStart => ShowBanners");
			ShowBanners();
			showSessionStart = false;
		}
	}

	void HandlePurchaseComplete(PurchasableItem obj) {
		// The AppsFlyer report is skipped when that service was not fetched.
		if(i.appFlyer != null)
			i.appFlyer.ReportPurchase(obj.priceInLocalCurrency.ToString(), obj.isoCurrencySymbol.ToString());
		InAppStoreCont.HandleSuccessfulPurchase(obj.Id);
		// Setting boughtAnything to 1 makes the following SetUpAds turn ads off and hide banners.
		Model.boughtAnything = 1;
		SetUpAds();
	}

	public void HandlePSDKReady() {
		Debug.Log("PSDKManager PSDK READY EVENT");
		if(i.bannerMgr == null) {
			i.bannerMgr = PsdkSingleton<PSDKMgr>.Instance.GetBannersService();
		}
		if(i.bannerMgr != null && isShowingAds) {
			i.bannerMgr.Show();
		}
	}

	//RV
	void disableVideoInStore() {
		// The two handlers below toggle the cat reward button and the store video flag from the
		// SDK's ready state, then refresh the GUI.
		SubjectStoreCont.DisableRewardVideoOnCat();
		InAppStoreCont.isVideoRewardAvailable = false;
		EventManager.RaiseUpdateGUI();
	}

	void enableVideoInStore() {
		SubjectStoreCont.EnableRewardVideoOnCat();
		InAppStoreCont.isVideoRewardAvailable = true;
		EventManager.RaiseUpdateGUI();
	}

	void postVideo(bool obj) {
		// Banners come back on every close, rewarded or not.
		ShowBanners();

		// When the video was not completed, no reward is granted and nextPlayedVidResult keeps its
		// value.
		if(!obj) {
			return;
		}
		if(nextPlayedVidResult == RVResult.Cat) {
			EventManager.RaiseCreateSubjectRandomPos(SubjectStoreCont.RVCatLevel);
		}
		if(nextPlayedVidResult == RVResult.Diamond) {
			Model.totalGems ++;
		}
		EventManager.RaiseVideoEnded(obj);
		// Cleared so that a later completion without a new request grants nothing.
		nextPlayedVidResult = RVResult.Nothing;
		EventManager.RaiseUpdateGUI();
	}


	public void LowerBannerContainers() {
		// Only shifts the containers down if they are currently raised; the negative height moves
		// the offsets back.
		if(!bannersActive) {
			return;
		}
		bannersActive = false;
		float bannerHeight = bannerMgr.GetAdHeight();
        MoveBannerContainers(-1 * bannerHeight);
	}

	public void RaiseBannerContainers() {
        if(bannersActive) {
        	return;
        }
		// The height comes from the banner service each time, so the raise and the lower use
		// whatever it reports at that moment.
		float bannerHeight = bannerMgr.GetAdHeight();
		MoveBannerContainers(bannerHeight);
		bannersActive = true;
	}

	float scale;
	private void MoveBannerContainers(float amount) {

		Debug.Log("BannersDebug: banner height received from psdk " + amount);

		// Converts the SDK height into reference units. Example: amount 100, Screen.dpi 326,
		// Screen.height 1024 gives density 326/163 = 2 and 100*2*2048/1024 = 400.
		float refHeight_px = 2048;
	    float refDPI = 163;

		// When Screen.dpi reports below 0.1, refDPI is used, so density is 1.
		float currentDPI = Screen.dpi < 0.1f ? refDPI : Screen.dpi;
		float currentDensity = (currentDPI)/refDPI;

		float currentBannerHeight = amount * currentDensity * refHeight_px/Screen.height;

		// At density 1 or less the height grows 10%, e.g. 50 becomes 55.
		if(currentDensity <= 1) {
			currentBannerHeight *= 1.1f;
		}

		foreach(GameObject go in containersResizedByBanners) {
			// Inactive containers are skipped and keep their offsets for this transition.
			if(go.gameObject.activeSelf) {
				RectTransform rt = go.transform as RectTransform;
				Debug.Log("Rect: " + go.gameObject.name + "," + rt.offsetMin + "," + rt.offsetMax);
				// Vector2 is a struct, so the changed copy has to be assigned back to
				// rt.offsetMax.
				Vector2 y = rt.offsetMax;
				y.y += currentBannerHeight;

				Debug.Log("Rect after: " + go.gameObject.name + "," + rt.offsetMin + "," + rt.offsetMax);
				rt.offsetMax = y;
			}
		}

		Debug.Log("Moving Banners. amount = "+amount+",pixelHeight = " + currentBannerHeight + ",density " + currentDensity + " ,dpi " + Screen.dpi + ",screenHeight " + Screen.height);
	}

	public static string GetPriceForItem(string uniID) {
		// Falls back to the literal "no price" when the ID has no cached price.
		if(i.itemPriceDic.ContainsKey(uniID)) {
			return i.itemPriceDic[uniID];
		}
		return "no price";
	}

	//Transactions
	void CheckPurchases() {
		// Purchase state is re-read by Model after each successful biller initialisation.
		Model.CheckUnibillPurchases();

	}

	public static bool IsUnibillPurchased(string uniID) {
		// Returns false for empty IDs and for items Unibiller does not know; otherwise true when
		// the purchase count is above zero.
		if(string.IsNullOrEmpty(uniID)) {
			return false;
		}
		if(Unibiller.GetPurchasableItemById(uniID) == null) {
			return false;
		}
		return Unibiller.GetPurchaseCount(uniID) > 0;
	}

	public void RestorePurchases () {
		Unibiller.restoreTransactions();
		EventManager.RaiseUpdateGUI();
	}
}
