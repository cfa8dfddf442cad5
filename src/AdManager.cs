/*
 * Shows rewarded video ads and interstitials, and runs a reward callback once a rewarded view
 * completes. Start restores the saved view count. It then either hooks handlers onto the AdMob
 * rewarded and interstitial objects through Setup, or initializes Unity Ads when
 * Definitions.XIAOMI is set. A caller passes an Action to ShowAdWithCallback. On the AdMob path
 * the ad is shown at once, or requested with showAdOnLoaded set so the loaded handler shows it.
 * When a reward arrives, or Unity Ads reports Finished, DoCallBack waits for the end of the frame,
 * runs the stored callback, clears it and saves the increased view count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// When true, the singleton's object is kept across scene loads, both by Awake and by the lazy
	/// instance getter.
	/// </summary>
	public bool dontDestoryOnLoad;
	[SerializeField] private bool testMode;
	[SerializeField]
	private string testID = "YOUR_TEST_REWARDED_AD_UNIT_ID";
	[SerializeField]
	private string and_admob = "YOUR_ANDROID_REWARDED_AD_UNIT_ID";
	[SerializeField]
	private string ios_admob = "YOUR_IOS_REWARDED_AD_UNIT_ID";

	/// <summary>
	/// Reward action held between ShowAdWithCallback and DoCallBack or VungleAdFinished; it is
	/// nulled after running, so a second reward event without a new request does nothing.
	/// </summary>
	private Action callback;
	private static AdManager _instance;
	
	private GoogleMobileAds.Api.RewardBasedVideoAd adMobVid;
	private GoogleMobileAds.Api.InterstitialAd admobInterstitial;
	private bool started;
	private bool vungleReady;
	/// <summary>
	/// Stops LoadRewardAd from issuing overlapping requests; the loaded and failed handlers clear
	/// it.
	/// </summary>
	private bool loadingAd;
	/// <summary>
	/// Same guard as loadingAd, for the interstitial; cleared by its loaded and failed handlers.
	/// </summary>
	private bool loadingFallback;
	/// <summary>
	/// One cached 180-second wait reused by every pass of FloodWait.
	/// </summary>
	private WaitForSeconds floodWait = new WaitForSeconds(180f);

	/// <summary>
	/// Completed rewarded views, persisted under the fixed_ad_view tag.
	/// </summary>
	private int viewCount;
	/// <summary>
	/// Set when a show was asked for before the rewarded ad finished loading, so
	/// HandleRewardBasedVideoLoaded shows it as soon as it arrives.
	/// </summary>
	private bool showAdOnLoaded;
	/// <summary>
	/// Counts ShowInterstitial calls that get past the XIAOMI and purchase checks; it picks which
	/// loaded interstitials are actually shown.
	/// </summary>
	private int interCount;

	private string xiaoMiPlacementId = "rewardedVideo";

	public enum RewardType {
		prize,
		none
	}

	#region setup

	//Create a singleton instance
	public static AdManager instance{
		get{
			// Precondition: an AdManager must exist in a loaded scene, because the found object is
			// dereferenced without a null check.
			if (_instance == null){
				_instance = FindObjectOfType<AdManager>();
				if(_instance.dontDestoryOnLoad){
					DontDestroyOnLoad(_instance.gameObject);
				}
			}

			return _instance;
		}
	}

    void Awake() {
        // The first AdManager to wake becomes the instance, and any later one destroys its whole
        // GameObject.
        if (_instance == null) {
            _instance = this;
            if (dontDestoryOnLoad) {
                DontDestroyOnLoad(this);
            }
        }
        else {
            if (this != _instance) {

                Destroy(this.gameObject);

            }
        }
    }

    IEnumerator FloodWait() {
		// Shows an interstitial every 180 seconds for as long as the coroutine runs.
		while (true) {
			yield return floodWait;
			ShowInterstitial();
		}
	}

    void Start () {
		viewCount = 0;
		// Moves a positive PlayerPrefs ad_view count into the ES2 save under the ad_view tag and
		// deletes the key, so the move happens only once.
		if (PlayerPrefs.GetInt("ad_view",0) > 0) {
			int pref = PlayerPrefs.GetInt("ad_view", 0);
			PlayerPrefs.DeleteKey("ad_view");
			ES2.Save(pref, Definitions.m_CharacterSavePath + "&tag=ad_view");
		}
		started = true;
		// viewCount stays 0 when no fixed_ad_view entry exists.
		if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fixed_ad_view")) {
			viewCount = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=fixed_ad_view");
		}

		if (!Definitions.XIAOMI) {
			Setup();
		}
        if (Definitions.XIAOMI) {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            // ShowAdWithCallback passes these shared options to Advertisement.Show, so Unity Ads
            // results reach HandleShowResult.
            options.resultCallback = HandleShowResult;

        }

    }

    private void HandleShowResult(ShowResult result) {
        // Only Finished grants the reward; after Skipped or Failed the callback stays stored until
        // the next show replaces it or Reset clears it.
        switch (result) {
            case ShowResult.Finished:
                StartCoroutine(DoCallBack());
                break;

            case ShowResult.Skipped:
                break;

            case ShowResult.Failed:
                break;
        }
    }

    void Setup() {
        // Handlers are added to the shared RewardBasedVideoAd.Instance.
        adMobVid = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
        adMobVid.OnAdClosed += HandleRewardBaseVideoClosed;
        adMobVid.OnAdLoaded += HandleRewardBasedVideoLoaded;
        adMobVid.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        adMobVid.OnAdOpening += HandleRewardBasedVideoOpened;
        adMobVid.OnAdStarted += HandleRewardBasedVideoStarted;
        adMobVid.OnAdRewarded += HandleRewardBasedVideoRewarded;

        admobInterstitial = new GoogleMobileAds.Api.InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
        admobInterstitial.OnAdLoaded +=AdmobFailFallback_OnAdLoaded;
        admobInterstitial.OnAdClosed +=AdmobFailFallback_OnAdClosed;
        admobInterstitial.OnAdFailedToLoad +=AdmobFailFallback_OnAdFailedToLoad;

        // The rewarded ad is preloaded only when more than five views are saved: 6 preloads, 5
        // does not. Otherwise the first load waits for AdIsReady or ShowAdMobVid.
        if (viewCount > 5) {
            LoadRewardAd();
        }
    }
    #endregion

    private void AdmobFailFallback_OnAdLoaded(object sender, EventArgs e) {
        // Clearing the flag lets the next ShowInterstitial request a fresh interstitial.
        loadingFallback = false;
    }

    private void AdmobFailFallback_OnAdClosed(object sender, EventArgs e) {
        
    }

    private void AdmobFailFallback_OnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e) {
        // There is no automatic retry; the next ShowInterstitial call that finds nothing loaded
        // starts a new request.
        loadingFallback = false;
		MyAnalytics.LogFail("AdmobFailFallback_OnAdFailedToLoad " + e.Message, "Ad");
    }

    private void LoadAdmobFallbackAd() {
        if (!loadingFallback) {
            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            admobInterstitial.LoadAd(request);
            loadingFallback = true;
        }    
    }

    ////////////////////////
    ///ADMOB STUFF
    public void Reset() {
        // Drops any pending reward, so a view completed afterwards grants nothing.
        callback = null;
    }

	void LoadRewardAd() {
		if (!loadingAd) {
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			// testMode takes priority. Otherwise Android uses its own ID, and every other
			// platform, the editor included, uses the iOS ID.
			if(testMode){
				adMobVid.LoadAd(request, testID);
			} else {
				if (Application.platform == RuntimePlatform.Android) {
					adMobVid.LoadAd(request, and_admob);
				}
				else {
					adMobVid.LoadAd(request, ios_admob);
				}
			}

			loadingAd = true;
		}
	}

	void HandleRewardBasedVideoLoaded (object sender, System.EventArgs e) {
		loadingAd = false;
		// Shows the ad that ShowAdMobVid asked for while it was loading.
		if (showAdOnLoaded) {
			adMobVid.Show();
			showAdOnLoaded = false;
		}
	}

	void HandleRewardBasedVideoFailedToLoad (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) {
		MyAnalytics.LogFail("Adfailed " + args.Message, "Ad");
		loadingAd = false;
	}

	void HandleRewardBasedVideoOpened (object sender, System.EventArgs e) {
	}

	void HandleRewardBasedVideoStarted (object sender, System.EventArgs e) {
		// The player is stopped and game time frozen while the video plays;
		// HandleRewardBaseVideoClosed undoes the pause.
		if (GameController.instance.player != null) {
			GameController.instance.player.StopMoving();
		}
		Pause();
        
    }

	void Pause () {
		// Setting timeScale to 0 freezes scaled time. Music is paused by hand only on non-Android
		// platforms.
		Time.timeScale = 0;
		if (Application.platform != RuntimePlatform.Android) {
			GameController.instance.sound.PauseMusic(true);
		}
	}

	void Resume () {
		Time.timeScale = 1;
		if (Application.platform != RuntimePlatform.Android) {
			GameController.instance.sound.PauseMusic(false);
		}
	}

	void HandleRewardBasedVideoRewarded (object sender, GoogleMobileAds.Api.Reward r) {
		// StopAllCoroutines stops every coroutine on this component, FloodWait included, before
		// the reward coroutine starts.
		StopAllCoroutines();
		StartCoroutine(DoCallBack());
	}

	void HandleRewardBaseVideoClosed (object sender, System.EventArgs e) {
		// Preloads the next rewarded ad. showAdOnLoaded is cleared afterwards so that this new ad
		// does not show on its own.
		LoadRewardAd();
		showAdOnLoaded = false;
		Resume();
	}

	IEnumerator DoCallBack(){
		yield return new WaitForEndOfFrame();
		// Under the timeCheat flag the callback is neither run nor cleared and the count is not
		// increased.
		if (callback != null && !GameController.instance.goods.timeCheat) {
            callback();
			callback = null;
			MyAnalytics.LogClick("AdViewComplete", "Ad");
			viewCount++;
			ES2.Save(viewCount, Definitions.m_CharacterSavePath + "&tag=fixed_ad_view");

		}
	}

	void ShowAdMobVid(){
		// If no ad is ready, it is loaded and shown from HandleRewardBasedVideoLoaded.
		if (adMobVid.IsLoaded()) {
			adMobVid.Show();
		} else {
			LoadRewardAd();
			showAdOnLoaded = true;
		}
	}

	public void ShowInterstitial() {
		if (Definitions.XIAOMI) {
			return;
		}
		// Buyers get no interstitials unless GameController.AdFlood is set.
		if (!GameController.AdFlood && GameController.instance.goods.Purchased()) {
			return;
		}
		interCount++;
		if (admobInterstitial.IsLoaded()) {
			// Outside AdFlood a loaded interstitial shows only when interCount % 5 is 2, that is
			// on counted calls 2, 7, 12 and so on. Calls made while nothing is loaded still
			// increase the count. Under AdFlood every loaded interstitial shows.
			if(!GameController.AdFlood && interCount % 5 != 2) {
				return;
			}
		    admobInterstitial.Show();
        }
        else {
            if (!loadingFallback) {
                LoadAdmobFallbackAd();
            }
        }
    }

    /// <summary>
    /// Checking also has a side effect: when nothing is loaded and no load is running, it starts
    /// one without asking for it to be shown.
    /// </summary>
    public bool AdIsReady() {
        if (Definitions.XIAOMI) {
            return Advertisement.IsReady();
        }
        if(adMobVid == null){
			MyAnalytics.LogFail("AdMobVid is null", "Ad");
			return false;
		}
		if(adMobVid.IsLoaded()){
			return true;
		} else {
			if (!loadingAd) {
				LoadRewardAd();
				showAdOnLoaded = false;
			}
		}
		return false;
	}

    public void ShowAdWithCallback(Action callback) {
        // Under timeCheat no callback is stored and no ad is shown.
        if (GameController.instance.goods.timeCheat) {
            return;
        }
        if (Definitions.XIAOMI) {
            this.callback = callback;
            Advertisement.Show(xiaoMiPlacementId, options);
        }
        else {
            this.callback = callback;
            ShowAdMobVid();
        }
    }

	/// <summary>
	/// Shared Unity Ads options; Start sets their result callback.
	/// </summary>
	ShowOptions options = new ShowOptions();

    public void ShowAdForCoins(){
        ShowAdWithCallback(RewardCoins);
	}

	void VungleAdFinished() {
		// Same bookkeeping as DoCallBack, but it runs at once and has no timeCheat check or
		// analytics click.
		if(callback != null){
            callback();
			callback = null;
			viewCount++;
			ES2.Save(viewCount, Definitions.m_CharacterSavePath + "&tag=fixed_ad_view");
        }
	}
	#region Rewards

	void RewardCoins () {
		// No currency is added here; the reward is only logged and given a sound.
		MyAnalytics.LogSuccess("RewardingCoins");
		GameController.instance.sound.PlaySfx(Sfx.sell);
	}

	void RewardGem() {
		MyAnalytics.LogSuccess("RewardingCoins");
		GameController.instance.sound.PlaySfx(Sfx.gem);
		// Adds one gem and logs under the same "RewardingCoins" event name as RewardCoins.
		GameController.instance.goods.AddGem(1);
	}
	#endregion
	public int ViewCount{
		get{
			return viewCount;
		}
	}
}
