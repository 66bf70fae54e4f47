/*
 * Gives the game one static entry point to its Android platform services: config keys, ad consent,
 * AdMob banner and interstitial ads, Google Play Games sign-in and leaderboards, analytics, house
 * ads, in-app billing and local notifications. Settings come from a JSON "Keys" text resource that
 * is parsed on the first lookup and walked by slash-separated paths, and most services read their
 * IDs through it. Each service lives on its own persistent GameObject, which a static getter
 * creates lazily. Consent state lives in PlayerPrefs and is added to every AdMob request that Ads
 * builds. House ads are cached on disk and downloaded again only when forced or when the last
 * fetch is an hour old.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Static façade whose getters hand out lazily created service objects, while the nested types
/// carry each service's implementation.
/// </summary>
public class PluginInterface
{

	protected const string PublisherID = "pub-0000000000000000";
	/// <summary>
	/// PlayerPrefs key for the stored consent choice, written as 1 or 0.
	/// </summary>
	protected const string consentPlayerPref = "AVPrivacyConsent";
	protected const string gdprPlayerPref = "AVGDPR";
	/// <summary>
	/// PlayerPrefs key for the location result, written as 1 or 0 and absent until a location check
	/// succeeds.
	/// </summary>
	protected const string inEUPlayerPref = "AVInEU";

	/// <summary>
	/// Cached singleton returned by Instance; it is only ever assigned a PluginInterfaceAndroid.
	/// </summary>
	private static PluginInterface instance;
	/// <summary>
	/// Root of the parsed Keys JSON; null until the first GetKey or GetArray call triggers
	/// LoadKeys, then reused for every lookup.
	/// </summary>
	private static Newtonsoft.Json.Linq.JToken mKeys;

	private static GameServices gameServicesInstance;
	private static GoogleAnalytics googleAnalyticsInstance;
	private static AVHouseAdManager m_HouseAdInstance;
	/// <summary>
	/// Product catalogue shared by Billing; it must be assigned before Billing.Create runs, because
	/// SKU mapping and every billing callback iterate it.
	/// </summary>
	public static List<AVIAP> products;
	private static Billing billingInstance;
	private static NativeManager nativeInstance;

	public static AdMobConsent AdmobConsentInstance { get { return AdMobConsent.Instance; } }
	public static Ads MobileAdsInstance { get { return Ads.Instance; } }

	/// <summary>
	/// Walks the keys tree one path segment at a time, so "AdMob/AndroidBannerKey" reads
	/// mKeys["AdMob"]["AndroidBannerKey"] and returns it as a string. Every segment must exist,
	/// since the walk does no null checks between steps.
	/// </summary>
	public static string GetKey (string path)
	{
		if(mKeys == null)
		{
			LoadKeys();
		}
		string[] paths = path.Split('/');
		Newtonsoft.Json.Linq.JToken current = mKeys;
		foreach(string p in paths)
		{
			current = current[p];
		}
		return current.Value<string>();
	}

		/// <summary>
		/// Uses the same path walk as GetKey, but logs each intermediate token and casts the final
		/// token to a JArray, so the path must end at a JSON array such as
		/// "GameServices/Leaderboards".
		/// </summary>
		public static Newtonsoft.Json.Linq.JArray GetArray (string path)
	{
		if(mKeys == null)
		{
			LoadKeys();
		}
		string[] paths = path.Split('/');
		Newtonsoft.Json.Linq.JToken current = mKeys;
		foreach(string p in paths)
		{
			current = current[p];
			UnityEngine.Debug.Log(current);
		}
		return (Newtonsoft.Json.Linq.JArray)current;
	}

	public static string GetPackageName()
	{
		return GetKey("BaseLibrary/AndroidPackage");
	}

	/// <summary>
	/// Loads the "Keys" TextAsset from a Resources folder and parses it once. The asset must exist
	/// and hold valid JSON, because neither the load result nor the parse is checked.
	/// </summary>
	private static void LoadKeys()
	{
		UnityEngine.TextAsset keys = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Keys", typeof(UnityEngine.TextAsset));
		string text = keys.text;
		mKeys = Newtonsoft.Json.Linq.JToken.Parse(text);
	}

	/// <summary>
	/// Creates the singleton on first access; the cast holds because the only assignment stores a
	/// PluginInterfaceAndroid.
	/// </summary>
	public static PluginInterfaceAndroid Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new PluginInterfaceAndroid();
			}
			return (PluginInterfaceAndroid)instance;
		}
	}
	
	/// <summary>
	/// On first access, adds the Play Games component to a new persistent GameObject; adding it
	/// runs its Awake at once, which starts an interactive sign-in. Create then reads the
	/// leaderboard list from the keys.
	/// </summary>
	public static GameServices GameServicesInstance
	{
		get
		{
			if(gameServicesInstance == null)
			{
				gameServicesInstance = new UnityEngine.GameObject().AddComponent<GameServicesAndroid>();
				gameServicesInstance.gameObject.name = "gameServicesManager";
				UnityEngine.Object.DontDestroyOnLoad(gameServicesInstance.gameObject);
				gameServicesInstance.Create();
			}
			return gameServicesInstance;
		}
	}
	
	/// <summary>
	/// Unlike the game services getter, this one renames the object and calls DontDestroyOnLoad on
	/// every access, not only on creation. Adding the component runs its Awake, which binds the
	/// Java analytics manager.
	/// </summary>
	public static GoogleAnalytics GoogleAnalyticsInstance
	{
		get
		{
			if(googleAnalyticsInstance == null)
			{
				googleAnalyticsInstance = new UnityEngine.GameObject().AddComponent<GoogleAnalyticsAndroid>();
			}
			googleAnalyticsInstance.gameObject.name = "googleAnalyticsManager";
			UnityEngine.Object.DontDestroyOnLoad(googleAnalyticsInstance.gameObject);
			return googleAnalyticsInstance;
		}
	}
			
	/// <summary>
	/// Creates the house ad manager lazily but does not call its Create, so no cache path is set
	/// and no fetch starts until a caller does.
	/// </summary>
	public static AVHouseAdManager HouseAdInstance
	{
		get
		{
			if(m_HouseAdInstance == null)
			{
				m_HouseAdInstance = new UnityEngine.GameObject().AddComponent<AVHouseAdManager>();
				m_HouseAdInstance.gameObject.name = "AVHouseAdManager";
				UnityEngine.Object.DontDestroyOnLoad(m_HouseAdInstance.gameObject);
			}
			return m_HouseAdInstance;
		}
	}
	
	/// <summary>
	/// Adding the component runs its OnEnable, which attaches the store event handlers; naming and
	/// DontDestroyOnLoad repeat on each access. Create must still be called separately to map SKUs
	/// and initialise the store.
	/// </summary>
	public static Billing BillingInstance
	{
		get
		{
			if(billingInstance == null)
			{
				billingInstance = new UnityEngine.GameObject().AddComponent<Billing>();
			}
			billingInstance.gameObject.name = "BillingManager";
			UnityEngine.Object.DontDestroyOnLoad(billingInstance.gameObject);
			return billingInstance;
		}
	}
	
	/// <summary>
	/// Lazily creates the notification and store component; its Awake binds the Java native manager
	/// when it is created.
	/// </summary>
	public static NativeManager NativeInstance
	{
		get
		{
			if(nativeInstance == null)
			{
				nativeInstance = new UnityEngine.GameObject().AddComponent<NativeManagerAndroid>();
				nativeInstance.gameObject.name = "AVNativeManager";
				UnityEngine.Object.DontDestroyOnLoad(nativeInstance.gameObject);
			}
			return nativeInstance;
		}
	}

	/// <summary>
	/// Tracks the user's ad personalisation consent and whether they are in the EEA, keeps both in
	/// PlayerPrefs, and decides when to show the GDPR consent pop-up.
	/// </summary>
	public class AdMobConsent : Singleton<AdMobConsent>
	{

		private bool downloadedEEALocation = false;
		private bool locationReceived = false;

		/// <summary>
		/// Adds the "npa" extra only for EU users: "0" when consent is given and "1" otherwise.
		/// Users outside the EU send no extra, and an unknown location counts as EU because inEU
		/// defaults to true.
		/// </summary>
		public static void AddConsentExtra(ref GoogleMobileAds.Api.AdRequest.Builder request)
		{
			if(inEU)
				request.Extras.Add("npa",Consent?"0":"1");
		}

		/// <summary>
		/// A stored choice wins, and any stored value above 0 means consent. With no stored choice,
		/// users known to be outside the EU count as consenting, and everyone else, including users
		/// whose location is unknown, as not consenting.
		/// </summary>
		public static bool Consent
		{
			get
			{
				if (UnityEngine.PlayerPrefs.HasKey(consentPlayerPref))
				{
					bool c = (UnityEngine.PlayerPrefs.GetInt(consentPlayerPref) > 0);
					return c;
				}
				else
				{
					if (!inEU)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// True once any choice has been stored, whatever its value.
		/// </summary>
		public bool DoesHaveConsent
		{
			get
			{
				return UnityEngine.PlayerPrefs.HasKey(consentPlayerPref);
			}
		}

		/// <summary>
		/// True once a location check has stored a result; Create uses it to decide whether to poll
		/// for the location.
		/// </summary>
		public bool DoesHaveInEu
		{
			get
			{
				return UnityEngine.PlayerPrefs.HasKey(inEUPlayerPref);
			}
		}


		/// <summary>
		/// Runs once per instance. If the location is unknown it starts polling for it; if the
		/// location is known but no choice is stored, it shows the form right away. The sceneLoaded
		/// hook is added in every case, so the form can come back on later scene loads until a
		/// choice exists.
		/// </summary>
		public override void Create()
		{
			if (created)
			{
				return;
			}

			base.Create();
			UnityEngine.Object.DontDestroyOnLoad(gameObject);

			if (!DoesHaveInEu)
			{
				StartCoroutine(PeriodicallyTryGettingEEALocation());
			}
			else if (!DoesHaveConsent)
			{
				ShowConsentForm();
			}

			
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneLoaded;
		}

		/// <summary>
		/// Stricter than Consent: true only for a stored value of exactly 1, and false when nothing
		/// is stored, wherever the user is.
		/// </summary>
		public bool GDPR
		{
			get
			{
				if (UnityEngine.PlayerPrefs.HasKey(consentPlayerPref))
				{
					return (UnityEngine.PlayerPrefs.GetInt(consentPlayerPref) == 1);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Stores the choice as 1 or 0, then reloads the banner and interstitial so that new
		/// requests carry the updated npa extra, and passes the change on to the video ad manager.
		/// </summary>
		public virtual void SetConsent(bool consent)
		{
			UnityEngine.Debug.Log("setting consent to : " + consent);
			UnityEngine.PlayerPrefs.SetInt(consentPlayerPref, (consent) ? 1 : 0);
			PluginInterface.MobileAdsInstance.RefreshAds();
			VideoAdManager.Instance.SetConsent();
		}

		/// <summary>
		/// Defaults to true when no result is stored, so consent is required until a location check
		/// says otherwise. The private setter stores 1 or 0.
		/// </summary>
		public static bool inEU
		{
			get
			{
				bool inEU = true;
				if (UnityEngine.PlayerPrefs.HasKey(inEUPlayerPref))
				{
					inEU = (UnityEngine.PlayerPrefs.GetInt(inEUPlayerPref) == 1);
				}
				return inEU;
			}
			private set
			{
				UnityEngine.PlayerPrefs.SetInt(inEUPlayerPref, (value) ? 1 : 0);
			}
		}

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Waits in one-second real-time steps while offline, then hands off to the location check
		/// and stops. It also ends if a location result appears in the meantime, and the real-time
		/// waits keep running when Time.timeScale is zero.
		/// </summary>
		System.Collections.IEnumerator PeriodicallyTryGettingEEALocation()
		{
			while (DoesHaveInEu == false)
			{
				if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
				{
					StartCoroutine(CheckIsInEEAOrUnknown());
					yield break;
				}
				yield return new UnityEngine.WaitForSecondsRealtime(1f);
			}
		}

		/// <summary>
		/// Asks Google's ad configuration endpoint whether the request comes from the EEA or an
		/// unknown region, checking the download once per frame. On success the flag is saved to
		/// PlayerPrefs; on error, offline polling starts again.
		/// </summary>
		System.Collections.IEnumerator CheckIsInEEAOrUnknown()
		{
			UnityEngine.WWW www = new UnityEngine.WWW("https://adservice.google.com/getconfig/pubvendors");
			while (!www.isDone)
			{
				yield return null;
			}
			if (string.IsNullOrEmpty(www.error))
			{
				var N = SimpleJSON.JSON.Parse(www.text);
				var is_request_in_eea_or_unknown = N["is_request_in_eea_or_unknown"].AsBool;
				downloadedEEALocation = true;
				inEU = is_request_in_eea_or_unknown;
				locationReceived = true;
			}
			else
			{
				StartCoroutine(PeriodicallyTryGettingEEALocation());
			}
		

			// Runs after either branch. After a failed request inEU still reads its default of
			// true, so the form can show before the location is known. It is held back on the
			// first launch.
			if (inEU && !DoesHaveConsent)
			{
				if (GameDataController.Instance.save.firstLaunch == false)
				{
					ShowConsentForm();
				}
			}

		}

		/// <summary>
		/// Checks again on every scene load, so a user who has not chosen yet is asked again,
		/// except on the first launch or outside the EU.
		/// </summary>
		void SceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
		{
			if (inEU)
			{
				if (GameDataController.Instance.save.firstLaunch == false)
				{
					if (!DoesHaveConsent)
					{
						ShowConsentForm();
					}
				}
			}
		}

		/// <summary>
		/// Shows the GDPR pop-up only when a PopUpManager exists, the active scene is not
		/// "ModularRaceTrack" and the pop-up is not already open. Otherwise the request is dropped
		/// and left to a later scene load or location result.
		/// </summary>
		public void ShowConsentForm()
		{

	    	if(PopUpManager.Instance != null)
	        {
	            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ModularRaceTrack")
	            {
	                return;
	            }
	            
	            if(GDPRPopUp.OPEN == false)
				{
	                PopUpManager.Instance.ShowPopUp(PopUp.GDPR);
	            }
	        }

		}

	}

	/// <summary>
	/// Wraps the Google Mobile Ads banner and interstitial: both are created lazily from keys in
	/// the config and loaded with consent-aware requests, and the interstitial is rebuilt after
	/// each close or failed load. It also pauses game audio while an interstitial is on screen.
	/// </summary>
	public class Ads : Singleton<Ads>
	{
		/// <summary>
		/// UnityEvent that carries the banner height in pixels to its listeners.
		/// </summary>
		public class BannerEvent : UnityEngine.Events.UnityEvent<float>
		{
		}

		/// <summary>
		/// Every banner is created at this position, the bottom of the screen.
		/// </summary>
		private GoogleMobileAds.Api.AdPosition adPosition = GoogleMobileAds.Api.AdPosition.Bottom;
		private GoogleMobileAds.Api.BannerView _bannerView;
		/// <summary>
		/// Static, so listeners can subscribe before the Ads singleton exists; raised with the
		/// banner height when a banner loads or opens.
		/// </summary>
		private static BannerEvent onBannerShown = new BannerEvent();

		/// <summary>
		/// Counts closed interstitials; InterstitialOnAdClosed shows how the threshold grows.
		/// </summary>
		private int interstitialsClosed = 0;
		private int interstitialsClosedRequired = 5;

		public string ApplicationKey
		{
			get { return PluginInterface.GetKey ("AdMob/AndroidApplicationKey");}
		}

		public string BannerKey
		{
			get { return PluginInterface.GetKey ("AdMob/AndroidBannerKey");}
		}

		private GoogleMobileAds.Api.InterstitialAd _interstitial;
		/// <summary>
		/// Pause flags from the interstitial open and close callbacks, waiting for Update to apply
		/// them to AudioListener.pause.
		/// </summary>
		private Queue<bool> audioListenerQueue = new Queue<bool>();

		public string InterstitialKey
		{
			get { return PluginInterface.GetKey ("AdMob/AndroidInterstitialKey");}
		}

	    /// <summary>
	    /// Runs once: initialises the SDK with the app key, loads a banner and an interstitial, and
	    /// hides the banner, so it stays loaded but invisible until ShowBanner.
	    /// </summary>
	    public override void Create()
	    {
	        if (created)
	        {
	            return;
	        }
	        
	        base.Create();
	        UnityEngine.Object.DontDestroyOnLoad(gameObject);

	        SetApplicationID(ApplicationKey);
	        RefreshAds();
	        HideBanner();

	    }

		private void SetApplicationID(string key)
		{
            GoogleMobileAds.Api.MobileAds.Initialize(key);
		}

		/// <summary>
		/// The first access creates the banner, so HideBanner, ShowBanner and BannerHeight also
		/// create it if needed.
		/// </summary>
		public GoogleMobileAds.Api.BannerView bannerView
		{
			get {
				if (_bannerView == null) {
					return _bannerView = CreateBanner (BannerKey);
				} else {
					return _bannerView;
				}
			}
		}

		public static void RemoveListenerOnBannerShown(UnityEngine.Events.UnityAction<float> action)
		{
			onBannerShown.RemoveListener (action);
		}

		public static void AddListenerOnBannerShown(UnityEngine.Events.UnityAction<float> action)
		{
			onBannerShown.AddListener (action);
		}

		/// <summary>
		/// Height in pixels as reported by the banner view, read through the lazy getter.
		/// </summary>
		public float BannerHeight
		{
			get { return bannerView.GetHeightInPixels ();}
		}


		/// <summary>
		/// Half the banner height, for example 50 for a 100 pixel banner.
		/// </summary>
		public float adOffset
		{
			get { return BannerHeight * 0.5f;}
		}

	    /// <summary>
	    /// Builds a SmartBanner at adPosition and wires its events; loading happens separately,
	    /// through RefreshAds.
	    /// </summary>
	    private GoogleMobileAds.Api.BannerView CreateBanner(string key)
	    {
		    GoogleMobileAds.Api.BannerView bannerView = new GoogleMobileAds.Api.BannerView(key,GoogleMobileAds.Api.AdSize.SmartBanner,adPosition);
		    bannerView.OnAdLoaded += OnBannerAdLoaded;
		    bannerView.OnAdFailedToLoad += OnBannerAdFailedToLoad;
		    bannerView.OnAdOpening += BannerOnAdOpened;
		    bannerView.OnAdClosed += BannerOnAdClosed;
		    bannerView.OnAdLeavingApplication += BannerOnAdLeavingApplication;
		   return bannerView;
	   	}

		public void ShowBanner()
		{
			bannerView.Show();
		}


		public void HideBanner()
		{
			bannerView.Hide();
		}
		
		/// <summary>
		/// Passes the current height to listeners so layouts can make room once the banner has
		/// content.
		/// </summary>
		private void OnBannerAdLoaded(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("OnBannerAdLoaded event received");
			onBannerShown.Invoke (BannerHeight);
		}
		public void OnBannerAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
		{
			UnityEngine.Debug.Log("OnBannerAdFailedToLoad event received with message: "
                    					+ args.Message);
		}
		/// <summary>
		/// Raises the same height event as a finished load.
		/// </summary>
		public void BannerOnAdOpened(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("BannerOnAdOpened event received");
			onBannerShown.Invoke (BannerHeight);
		}
		public void BannerOnAdClosed(object sender, EventArgs args)
		{
		    UnityEngine.Debug.Log("BannerOnAdClosed event received"); 
		}
		public void BannerOnAdLeavingApplication(object sender, EventArgs args)
		{
		    UnityEngine.Debug.Log("BannerOnAdLeavingApplication event received");
		}

		/// <summary>
		/// Lazy getter like bannerView; RequestInterstitial relies on it to make a fresh ad after
		/// clearing the field.
		/// </summary>
		public GoogleMobileAds.Api.InterstitialAd interstitial
		{
			get {
				if (_interstitial == null) {
					return _interstitial = CreateInterstitial(InterstitialKey);
				} else {
					return _interstitial;
				}
			}
		}

		/// <summary>
		/// Each interstitial object is used for one load: any existing one is destroyed and
		/// cleared, then the getter creates a new one, which is loaded straight away.
		/// </summary>
		private void RequestInterstitial()
		{
			if (_interstitial != null) {
				_interstitial.Destroy();
				_interstitial = null;
			}
			interstitial.LoadAd (RequestAd ());
		}

	    /// <summary>
	    /// Creates the interstitial and wires its events; the caller loads it.
	    /// </summary>
	    private GoogleMobileAds.Api.InterstitialAd CreateInterstitial(string key)
	    {
            GoogleMobileAds.Api.InterstitialAd interstitial = new GoogleMobileAds.Api.InterstitialAd(key);
            interstitial.OnAdLoaded += OnInterstitialAdLoaded;
            interstitial.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
            interstitial.OnAdOpening += InterstitialOnAdOpened;
            interstitial.OnAdClosed += InterstitialOnAdClosed;
            interstitial.OnAdLeavingApplication += InterstitialOnAdLeavingApplication;
           return interstitial;
	   	}

		/// <summary>
		/// Returns true only when a loaded ad was shown. Offline it returns false and does nothing;
		/// online with nothing loaded it starts a load and returns false, so a later call can show
		/// the ad.
		/// </summary>
		public bool ShowIntersitial()
		{
			if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
			{
				if (interstitial.IsLoaded())
				{
					interstitial.Show();
					return true;
				}
				else
				{
					UnityEngine.Debug.Log("loading new ad");
					interstitial.LoadAd(RequestAd());
				}
			}
			return false;
		}
		
		private void OnInterstitialAdLoaded(object sender, EventArgs args)
		{
			UnityEngine.Debug.Log("OnInterstitialAdLoaded event received");
		}
		/// <summary>
		/// Requests a fresh interstitial after every failed load.
		/// </summary>
		public void OnInterstitialAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
		{
			UnityEngine.Debug.Log("OnInterstitialAdFailedToLoad event received with message: "
                    					+ args.Message);
			RequestInterstitial();
		}
		/// <summary>
		/// Queues a pause instead of setting AudioListener here, leaving the change to Update; the
		/// lock keeps the queue consistent while Update drains it.
		/// </summary>
		public void InterstitialOnAdOpened(object sender, EventArgs args)
		{
			lock (audioListenerQueue)
			{
				audioListenerQueue.Enqueue(true);
			}
			UnityEngine.Debug.Log("InterstitialOnAdOpened event received");
		}
		/// <summary>
		/// Queues an unpause and preloads the next interstitial. The threshold doubles whenever the
		/// close count leaves remainder 1: starting at 5, the first close gives 1 % 5 = 1, so it
		/// becomes 10, and the eleventh close gives 11 % 10 = 1, so it becomes 20.
		/// </summary>
		public void InterstitialOnAdClosed(object sender, EventArgs args)
		{
			lock (audioListenerQueue)
			{
				audioListenerQueue.Enqueue(false);
			}
			interstitialsClosed += 1;
			if ((interstitialsClosed % interstitialsClosedRequired) == 1)
			{
				interstitialsClosedRequired *= 2;
			}
			RequestInterstitial();
		    UnityEngine.Debug.Log("InterstitialOnAdClosed event received"); 
		}
		public void InterstitialOnAdLeavingApplication(object sender, EventArgs args)
		{
		    UnityEngine.Debug.Log("InterstitialOnAdLeavingApplication event received");
		}

		/// <summary>
		/// Loads the banner and replaces the interstitial; SetConsent calls it so both use the new
		/// npa setting.
		/// </summary>
		public void RefreshAds()
		{
			bannerView.LoadAd (RequestAd ());
			RequestInterstitial ();
		}

		/// <summary>
		/// Builds every request the same way: the simulator test device, the "game" keyword, not
		/// child-directed, plus the consent extra for EU users.
		/// </summary>
		private GoogleMobileAds.Api.AdRequest RequestAd()
		{
			GoogleMobileAds.Api.AdRequest.Builder request = new GoogleMobileAds.Api.AdRequest.Builder();
			request.AddTestDevice("SIMULATOR");
			request.AddKeyword("game");
			request.TagForChildDirectedTreatment(false);
            PluginInterface.AdMobConsent.AddConsentExtra(ref request);
			return request.Build();
		}

		/// <summary>
		/// Count is read without the lock as a cheap check, then every queued value is applied in
		/// order inside the lock, so after an open and a close in the same frame the audio ends
		/// unpaused.
		/// </summary>
		void Update()
		{
			if (audioListenerQueue.Count > 0)
			{
				lock (audioListenerQueue)
				{
					while (audioListenerQueue.Count > 0)
					{
						UnityEngine.AudioListener.pause = audioListenerQueue.Dequeue();
					}
				}
			}
		}

		/// <summary>
		/// Destroys the native banner and interstitial, reaching them through their lazy getters.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			bannerView.Destroy();
			interstitial.Destroy();
		}
	}
	
	/// <summary>
	/// Style codes passed to the Java notification manager as the ints 0, 1 and 2.
	/// </summary>
	public enum NotificationType
	{
		BigPicStyle=0, MediaStyle, BigTextStyle
	}
	
	/// <summary>
	/// Platform-neutral base for sign-in, achievements and leaderboards; until a subclass overrides
	/// them, the virtual members do nothing and report failure. Create fills leaderBoardList from
	/// the keys.
	/// </summary>
	public class GameServices : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Action to run once a sign-in that is under way succeeds.
		/// </summary>
		protected enum SignInAction{NoAction,OpenLeaderBoards,OpenLeaderBoard,OpenAchievements,UnlockAchievement,ReportScore};

		public List<AVLeaderboardID> leaderBoardList = new List<AVLeaderboardID>();

		/// <summary>
		/// Appends to leaderBoardList, so each call adds the entries again.
		/// </summary>
		public void Create ()
		{
			LoadLeaderboards ();
		}


		public virtual void OnStart ()
		{
		}
				
		public virtual bool SignIn () { return false; }
		public virtual void SignOut () {}
		public virtual bool IsSignedIn () { return false; }	
		
		public virtual void IncrementAchievement (AVAchievementID id, int value) { }
		public virtual bool UnlockAchievement (AVAchievementID id) { return false; }
		public virtual void ShowAchievements () {}
						
		public virtual void ShowLeaderboard (AVLeaderboardID id) {}
		public virtual void UpdateLeaderboard (AVLeaderboardID id, long score) {}
		public virtual void ShowLeaderboards () {}
				
		/// <summary>
		/// Reads each entry of the "GameServices/Leaderboards" array; a missing field becomes null
		/// through the string cast.
		/// </summary>
		public void LoadLeaderboards()
		{
			Newtonsoft.Json.Linq.JArray leaderboards = PluginInterface.GetArray("GameServices/Leaderboards");
			foreach(Newtonsoft.Json.Linq.JToken child in leaderboards.Children())
			{
				string name = (string)child["Name"];
				string androidID = (string)child["AndroidID"];
				string iOSID = (string)child["iOSID"];
				string amazonID = (string)child["AmazonID"];
				leaderBoardList.Add(new AVLeaderboardID{Name = name, AndroidID = androidID, iOSID = iOSID, AmazonID = amazonID});
			}
		}

	}


	/// <summary>
	/// Google Play Games implementation. A request made while signed out starts a silent sign-in
	/// and records one pending action with its ID and score; the sign-in callback runs that action
	/// on success and then clears it.
	/// </summary>
	private class GameServicesAndroid : GameServices
	{
		private UnityEngine.AndroidJavaObject gameServicesJava;
		/// <summary>
		/// Only one pending action is kept, and requests made while a sign-in is already running
		/// are dropped, because SignIn returns false for them.
		/// </summary>
		SignInAction signInAction = SignInAction.NoAction;
		string signInActionString = string.Empty;
		long signInLong = 0;
		bool signingIn = false;

		/// <summary>
		/// Starts an interactive, non-silent sign-in as soon as the component is added.
		/// </summary>
		private void Awake()
		{
			UnityEngine.Debug.Log("AV game services awake");
			SignIn(false);
		}

		/// <summary>
		/// Returns false and does nothing if a sign-in is already running; otherwise starts
		/// authentication and returns true, and the flag stays set until the callback.
		/// </summary>
		public bool SignIn (bool silent){

			if(signingIn)
			{
				return false;
			}
			signingIn = true;

			GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(signInCallBack,silent);				
			return true;
		}

		/// <summary>
		/// Silent variant, used when an action needs a sign-in first.
		/// </summary>
		public override bool SignIn () {
			return SignIn(true);
		}

		/// <summary>
		/// On success runs the recorded action with its stored ID or score; on failure the action
		/// is discarded. Either way, all pending state and the signing-in flag are reset, so the
		/// next request can sign in again.
		/// </summary>
		void signInCallBack(bool success, string err)
		{
			UnityEngine.Debug.Log("sign in call back: "+err);
			if (success)
			{
				UnityEngine.Debug.Log("succesful login to GPG");
				switch (signInAction)
				{
					default:
					case SignInAction.NoAction:
						break;
									
					case SignInAction.OpenAchievements:
						ShowAchievements();
						break;
					case SignInAction.OpenLeaderBoard:
						ShowLeaderboard(signInActionString);
						break;	
					case SignInAction.OpenLeaderBoards:
						ShowLeaderboards();
						break;
					case SignInAction.ReportScore:
						UpdateLeaderboard(signInActionString, signInLong);
						break;	
					case SignInAction.UnlockAchievement:
						UnlockAchievement(signInActionString);
						break;
				}
						
			}
			else
			{
				UnityEngine.Debug.Log("failed to login to GPG");
			}
			signInAction = SignInAction.NoAction;
			signInActionString = string.Empty;
			signInLong = 0;
			signingIn=false;

		}
	
		/// <summary>
		/// Goes straight to the platform without a sign-in check and reuses the unlock callback for
		/// logging.
		/// </summary>
		public override void IncrementAchievement (AVAchievementID id, int value)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(id.AndroidID, value, UnlockAchievementCallBack);
		}
	
		public override void SignOut ()
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		}
	
		public override bool IsSignedIn ()
		{
			return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
		}
	
		/// <summary>
		/// Signed out, it starts a sign-in and, if one started, opens the achievements UI from the
		/// callback; signed in, it shows the UI at once.
		/// </summary>
		public override void ShowAchievements ()
		{
			if(!IsSignedIn())
			{
				if(SignIn())
				{
					signInAction = SignInAction.OpenAchievements;
				}
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI ();
			}
		}

		public override void ShowLeaderboards ()
		{
			if(!IsSignedIn())
			{
				if(SignIn())
				{
					signInAction = SignInAction.OpenLeaderBoards;
				}
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI ();
			}
		}
	
		public override void ShowLeaderboard (AVLeaderboardID id)
		{
			ShowLeaderboard(id.AndroidID);
		}

		/// <summary>
		/// Defers the request the same way as ShowAchievements, keeping the leaderboard's Android
		/// ID for the callback.
		/// </summary>
		private void ShowLeaderboard (string id)
		{
			if(!IsSignedIn())
			{
				if(SignIn())
				{
					signInAction = SignInAction.OpenLeaderBoard;
					signInActionString = id;
				}
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI (id);
			}
		}

		public override bool UnlockAchievement(AVAchievementID id)
		{
			return UnlockAchievement (id.AndroidID);
		}

		/// <summary>
		/// Returns true only when the unlock was sent now; while signed out it returns false, even
		/// when the unlock is queued for after the sign-in.
		/// </summary>
		private bool UnlockAchievement (string id)
		{
			if(!IsSignedIn())
			{
				if(SignIn())
				{
					signInAction = SignInAction.UnlockAchievement;
					signInActionString = id;
				}
				return false;
			}
			GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement (id, UnlockAchievementCallBack);
			return true;
		}


		void UnlockAchievementCallBack(bool success)
		{
			if (success)
			{
				UnityEngine.Debug.Log("succesful unlock achievement");						
			}
			else
			{
				UnityEngine.Debug.Log("failed to unlock achievement");
			}
		}

		public override void UpdateLeaderboard(AVLeaderboardID id, long score)
		{
			UpdateLeaderboard(id.AndroidID,score);
		}

		/// <summary>
		/// Defers the score and its ID while signed out; otherwise reports it, and the result is
		/// only logged.
		/// </summary>
		private void UpdateLeaderboard (string id, long score)
		{
			if(!IsSignedIn())
			{
				if(SignIn())
				{
					signInAction = SignInAction.ReportScore;
					signInActionString = id;
					signInLong = score;
				}
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score,id,ReportScoreCallBack);
			}
		}

		void ReportScoreCallBack(bool success)
		{
			if (success)
			{
				UnityEngine.Debug.Log("succesful report of score");						
			}
			else
			{
				UnityEngine.Debug.Log("failed to report score");
			}
		}
	}

	/// <summary>
	/// Base analytics API with empty methods; the Android subclass forwards them to Java.
	/// </summary>
	public class GoogleAnalytics : UnityEngine.MonoBehaviour
	{
		public void Create ()
		{}
		
		public virtual void LogEvent(string category, string action, string opt_label, long opt_value) {}
		public virtual void LogPageView (string page) {}
		public virtual void Dispatch () {}
	}
	
	/// <summary>
	/// Forwards analytics calls to a Java manager that Awake obtains from the current Unity
	/// activity and the analytics key in the config.
	/// </summary>
	public class GoogleAnalyticsAndroid : GoogleAnalytics
	{
		private UnityEngine.AndroidJavaObject googleAnalyticsJava;
	
		private void Awake ()
		{
			UnityEngine.Debug.Log ("AV google analytics awake");
			UnityEngine.AndroidJavaClass playerClass = new UnityEngine.AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			UnityEngine.AndroidJavaObject activity = playerClass.GetStatic<UnityEngine.AndroidJavaObject> ("currentActivity");
	
			UnityEngine.AndroidJavaClass googleAnalyticsClass = new UnityEngine.AndroidJavaClass ("com.torriro.unityplugins.googleanalytics.GoogleAnalyticsManager");
			googleAnalyticsJava = googleAnalyticsClass.CallStatic<UnityEngine.AndroidJavaObject> ("getInstance", activity,PluginInterface.GetKey("GoogleAnalytics/AndroidAnalyticsKey"));
		}
	
		/// <summary>
		/// Passes the arguments in the same order to the Java "logEvent" method, with the long
		/// value boxed.
		/// </summary>
		public override void LogEvent (string category, string action, string opt_label, long opt_value)
		{
			googleAnalyticsJava.Call ("logEvent", new object[] {category, action, opt_label, opt_value});
		}
	
		public override void LogPageView (string page)
		{
			googleAnalyticsJava.Call ("logPageView", new object[] {page});
		}
	
		public override void Dispatch ()
		{
			// An empty argument array calls the Java "dispatch" method with no arguments.
			googleAnalyticsJava.Call ("dispatch", new object[0]);
		}
	}

	/// <summary>
	/// Cross-promotion ads fetched from a JSON or XML feed whose link comes from the config. The
	/// feed is cached on disk and in PlayerPrefs and merged into m_AdvertList by slot ID, while
	/// Update downloads images one at a time and caches them as PNG files under the persistent data
	/// path. Slot lookups build and cache AVHouseAdSlot groups, and each server fetch clears them.
	/// </summary>
	public class AVHouseAdManager : UnityEngine.MonoBehaviour
	{
		public class HouseAdUrls
		{
			/// <summary>
			/// Reads the feed link from the config; GetAdsFromServer checks whether it contains
			/// "json" to choose between JSON and XML parsing.
			/// </summary>
			static public string GetUrlForCurrentPlatform ()
			{
				return PluginInterface.GetKey( "HouseAds/AndroidLink");
			}
		}

		//Fired when the new advert data has been received from the server
		public event EventAdData advertDataUpdated;
		/// <summary>
		/// Raised with a slot ID when that advert's image is saved, and also for each advert when
		/// the cache is loaded, even if no local image was found.
		/// </summary>
		public event EventAdImage advertImageDownloaded;

		//Minutes before the advert manager will attempt to load new advert data from the 
		//server.
		const int MINUTES_BEFORE_XML_REFRESH = 60;
		
		/// <summary>
		/// These flags keep at most one download of each kind running; Update starts image
		/// downloads only when all three are false.
		/// </summary>
		bool m_IsDownloadingNewJson = false;
		bool m_IsDownloadingNewXML = false;
		bool m_IsDownloadingImage = false;
		private string cachePath;
		AVHouseAd m_CurrentAdvert;
		AVHouseAd m_CurrentFullscreenAdvert;
		List<AVHouseAd> m_AdvertList = new List<AVHouseAd>();
		/// <summary>
		/// Null until the first slot lookup or finished fetch; each entry groups the adverts for
		/// one slot name.
		/// </summary>
		List<AVHouseAdSlot> m_AdSlots;

		/// <summary>
		/// True whenever the list exists, even if it holds no adverts; HouseAdsLoaded checks for
		/// active ones.
		/// </summary>
		public bool HasHouseAds
		{
			get{
				return m_AdvertList != null ? true : false;
			}
		}

		protected virtual void AdvertDataUpdated()
		{
			if (advertDataUpdated != null) {
				advertDataUpdated ();
			}
		}

		protected virtual void AdvertImageDownloaded(string slotId)
		{
			if (advertImageDownloaded != null) {
				advertImageDownloaded (slotId);
			}
		}

		public bool HouseAdsLoaded
		{
			get{
				return m_AdvertList.Where(ad => ad.active).Count() > 0;
			}
		}

		/// <summary>
		/// Counts active adverts whose slot ID contains key, skipping any with "fallback" in any
		/// letter case; for the key "menu", "menu_1" and "menu_2" count but "menu_fallback" does
		/// not.
		/// </summary>
		public int houseAdTypeCountActive(string key)
		{
			return m_AdvertList.Where (ad => (ad.slotId.Contains(key) && ad.active==true && !ad.slotId.ToLower().Contains("FallBack".ToLower()))).Count();
		}

		string m_XmlSrc = string.Empty;
		string m_JsonSrc = string.Empty;

		string xmlCacheFilePath;
		string jsonCacheFilePath;

		/// <summary>
		/// Takes the JSON path when the link contains "json" and the XML path otherwise. The cache
		/// is always read first, so adverts are usable at once, and a download follows if forced or
		/// if the last fetch is 60 or more minutes old. With no link, only the XML cache is read.
		/// </summary>
		public void GetAdsFromServer(bool force)
		{

			if(HouseAdUrls.GetUrlForCurrentPlatform()!=string.Empty)
			{
				if(HouseAdUrls.GetUrlForCurrentPlatform().Contains("json"))
				{
					LoadJsonFromCache();
					if (force || (RequiresJsonUpdate() && HouseAdUrls.GetUrlForCurrentPlatform() != string.Empty))
					{
						StartCoroutine(DownloadJsonFromServer());
					}
				}
				else
				{
					LoadXmlFromCache();
					if (force || (RequiresXmlUpdate() && HouseAdUrls.GetUrlForCurrentPlatform() != string.Empty))
					{
						StartCoroutine(DownloadXmlFromServer());
					}
				}
			}
			else
			{
				LoadXmlFromCache();
			}
		}

		public Action OnAdsFetched;

		/// <summary>
		/// Sets the cache folder once and forces a fetch, so every start downloads the feed
		/// whatever its age.
		/// </summary>
		public void Create()
		{

			if(cachePath == null){
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

			GetAdsFromServer(true);
		}

		/// <summary>
		/// Starts at most one image download per frame, for the first active advert with no image,
		/// and only while no feed or image download is running. The coroutine sets its flag before
		/// its first yield, so the next frame waits until it finishes.
		/// </summary>
		void Update()
		{		
			if (m_IsDownloadingNewXML == false && m_IsDownloadingImage == false && m_IsDownloadingNewJson == false && m_AdvertList != null)
			{
				for (int i = 0; i < m_AdvertList.Count; i++)
				{
					if (m_AdvertList[i].active && m_AdvertList[i].image == null)
					{
						StartCoroutine(DownloadImageForAdvert(m_AdvertList[i]));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns whatever the named slot's GetNextAdvert gives.
		/// </summary>
		public AVHouseAd GetAdFromSlot(string slot)
		{
			return GetAdsWithSlotID(slot).GetNextAdvert ();
		}

		/// <summary>
		/// Returns the cached slot with this name or builds one. Adverts whose slot ID contains the
		/// name and not "fallback" are added, a default advert is kept separately, the slot is
		/// reversed and then cached. If m_AdSlots is null it is created and the call repeats.
		/// </summary>
		AVHouseAdSlot GetAdsWithSlotID(string slot)
		{
			AVHouseAdSlot adSlot = new AVHouseAdSlot();
			adSlot.Name = slot;

			if (m_AdSlots != null)
			{
				foreach (AVHouseAdSlot m_Slot in m_AdSlots)
				{
					if (m_Slot.Name == slot)
					{
						return m_Slot;
					}
				}

				if (m_AdvertList != null)
				{ 
					foreach (AVHouseAd ad in m_AdvertList)
					{
						if (ad.slotId.Contains(slot) && !ad.slotId.ToLower().Contains("FallBack".ToLower()))
						{
							if (ad.defaultAd)
							{
								adSlot.DefaultAdvert = ad;
							}
							else 
							{
								adSlot.AddAdvert(ad);
							}
						}
					}
				}

				adSlot.Reverse();
				m_AdSlots.Add(adSlot);
			}
			else
			{
				m_AdSlots = new List<AVHouseAdSlot>();
				return GetAdsWithSlotID(slot);
			}
			return adSlot;
		}

		/// <summary>
		/// Gets the advert at slot.
		/// </summary>
		public AVHouseAd GetAdvertAtSlot (string slot)
		{
			return GetAdvertAtSlot(slot, false);
		}

		/// <summary>
		/// Returns the first advert whose slot ID contains the given name, so "menu" also matches
		/// "menu2". If that first match has no image yet and nulls are not allowed, it returns null
		/// without looking at later matches.
		/// </summary>
		public AVHouseAd GetAdvertAtSlot(string slot, bool allowNullImage)
		{
			if (m_AdvertList != null)
			{
				foreach (AVHouseAd ad in m_AdvertList)
				{
					if (ad.slotId.Contains(slot))
					{
						if (!allowNullImage && ad.image == null)
						{
							UnityEngine.Debug.Log("AVHouseAdManager: AVHouseAd slot found for id '" + slot + "' but no image has downloaded yet.");
							return null;
						}

						return ad;
					}
				}

				UnityEngine.Debug.Log("AVHouseManager: Failed to find a matching AVHouseAd slot for Id '" + slot + "'.");

			}
			
			return null;
		}

		/// <summary>
		/// Skips if another image is downloading, or if the advert is inactive or already has an
		/// image. The file name joins slot ID, update time and ".png", so slot "menu" with update
		/// time 1234 uses "menu1234.png", and a new update time forces a new download instead of
		/// reusing the old file.
		/// </summary>
		private IEnumerator DownloadImageForAdvert(AVHouseAd advert)
		{
			if (m_IsDownloadingImage || advert.active == false || advert.image != null)
				yield break;
            
            
			m_IsDownloadingImage = true;

			string name = advert.slotId + advert.updateTime + ".png";
			string path = string.Empty;
			if(cachePath == null){
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

			path = System.IO.Path.Combine(cachePath,name);

            
			advert.image = GetLocalImage(path);
            
			if (advert.image == null)
				yield return StartCoroutine(DownloadImageToAdvert(advert, path));

			m_IsDownloadingImage = false;
		}

		/// <summary>
		/// Decodes a cached file into a texture and accepts it only if both sides are larger than
		/// 20 pixels; otherwise it logs and returns null, as it also does for a missing file.
		/// </summary>
		private UnityEngine.Texture2D GetLocalImage(string path)
		{
			if (System.IO.File.Exists(path))
			{
				byte[] data = System.IO.File.ReadAllBytes(path);
				UnityEngine.Texture2D texture = new UnityEngine.Texture2D (1, 1, UnityEngine.TextureFormat.RGBA32, false);
				UnityEngine.ImageConversion.LoadImage (texture, data);
				if (texture != null && texture.width > 20 && texture.height > 20)
                {
					return texture;
                }
                else
                    UnityEngine.Debug.LogError("AVHouseAdManager.GetLocalImage() - Error loading image: " + path);
			}
            

            return null;
        }
        
        /// <summary>
        /// Waits for the download and, on error, only logs. On success it assigns the texture,
        /// creates the cache folder, writes the texture as PNG to savePath and raises the image
        /// event. The request is disposed and a garbage collection forced in either case.
        /// </summary>
        private IEnumerator DownloadImageToAdvert(AVHouseAd advert, string savePath)
        {


            UnityEngine.WWW imageDownload = new UnityEngine.WWW(advert.imageURL);
            yield return imageDownload;

            if (!string.IsNullOrEmpty(imageDownload.error))
            {
                UnityEngine.Debug.LogError("Image Download error: " + imageDownload.error);
            }
            else
            {
                UnityEngine.Texture2D texture = new UnityEngine.Texture2D(0, 0, UnityEngine.TextureFormat.RGBA32, false);
                imageDownload.LoadImageIntoTexture(texture);
                advert.image = texture;
                System.IO.Directory.CreateDirectory(cachePath);
                System.IO.FileStream savedFile = new System.IO.FileStream(savePath, System.IO.FileMode.Create);
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter((System.IO.Stream)savedFile);
                bw.Write(UnityEngine.ImageConversion.EncodeToPNG(advert.image));
                bw.Close();
                savedFile.Close();
                AdvertImageDownloaded(advert.slotId);
            }

            imageDownload.Dispose();
            imageDownload = null;
            System.GC.Collect();

            yield break;
        }

        /// <summary>
        /// True when no fetch time is stored, when the JSON source is null, or when 60 or more
        /// minutes have passed: with the last fetch at 10:00, a check at 10:59 gives false and one
        /// at 11:00 gives true. The stored time is shared with the XML path and parsed with
        /// DateTime.Parse, matching the DateTime.Now.ToString format used when it is saved.
        /// </summary>
        private bool RequiresJsonUpdate()
        {
            string lastUpdateString = UnityEngine.PlayerPrefs.GetString("TimeOfLastAdvertUpdate");
            
            if (lastUpdateString == string.Empty)
				return true;

            if (m_JsonSrc == null)
				return true;

            System.DateTime timeOfLastUpdate = System.DateTime.Parse(lastUpdateString);

            if ((System.DateTime.Now - timeOfLastUpdate).TotalMinutes >= MINUTES_BEFORE_XML_REFRESH)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the cached feed if present, parses it, raises the data event and tries each
        /// advert's cached image; an empty source means nothing is loaded. It also sets
        /// jsonCacheFilePath, which DownloadJson writes to, so it must run before a download.
        /// </summary>
        private void LoadJsonFromCache()
        {   
			if(cachePath == null){
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

			jsonCacheFilePath = System.IO.Path.Combine(cachePath,"advertCache.json");
			if(System.IO.File.Exists(jsonCacheFilePath))
			{
				m_JsonSrc = System.IO.File.ReadAllText(jsonCacheFilePath);
			}
            if (m_JsonSrc == string.Empty)
            {
                UnityEngine.Debug.Log("AVHouseAdManager: JSON Cache Not Found.");
                return;
            }
            
			ParseJsonFile();
			AdvertDataUpdated ();

            if (cachePath == null)
            {
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

            for (int i = 0; i < m_AdvertList.Count; i++)
            {
                //we'll be loading the local image if it exists in the persistent memory location.
                AVHouseAd currentAD = m_AdvertList[i];
                string name = currentAD.slotId + currentAD.updateTime + ".png";
                string path = string.Empty;
                path = System.IO.Path.Combine(cachePath,name);
                currentAD.image = GetLocalImage(path);
                AdvertImageDownloaded(currentAD.slotId);
            }
        }

        /// <summary>
        /// A flag lets only one fetch run at a time. It waits two real-time seconds, downloads the
        /// link with "/true" appended and parses whatever m_JsonSrc holds, which after a failed
        /// download is still the cached text. Slot groups are then cleared so lookups rebuild them,
        /// and OnAdsFetched fires even when the download failed.
        /// </summary>
        private IEnumerator DownloadJsonFromServer()
        {

            if (m_IsDownloadingNewJson)
				yield break;

            m_IsDownloadingNewJson = true;

            yield return new UnityEngine.WaitForSecondsRealtime(2f);

            yield return StartCoroutine(DownloadJson(HouseAdUrls.GetUrlForCurrentPlatform()+"/true"));
			
            if (m_JsonSrc != string.Empty)
            {
                ParseJsonFile();
            }
            else
            {
                UnityEngine.Debug.LogError("Advert Json source was empty! From link: " + HouseAdUrls.GetUrlForCurrentPlatform()+"/true" );
            }

            if (m_AdSlots != null)
				m_AdSlots.Clear();
			else m_AdSlots = new List<AVHouseAdSlot>();

            m_IsDownloadingNewJson = false;
            
            if (OnAdsFetched != null) {
                OnAdsFetched();
            }
            
            yield break;

        }

        /// <summary>
        /// Field names match the feed's keys, because JsonUtility maps public fields by name.
        /// </summary>
        [System.Serializable]
        public class HouseAdJsonSlot
        {
            public string slotid;
            public int updatetime;
            public bool active;
            public string adurl;
            public string imgurl;
            public string hd;
            public int x;
            public int y;
        }


        [System.Serializable]
        public class HouseAdJsonContainer
        {

        }

        [System.Serializable]
        public class HouseAdJson
        {
            public List<HouseAdJsonSlot> slots;
            public List<HouseAdJsonContainer> containers;
        }

        /// <summary>
        /// Merges the parsed slots into m_AdvertList by slot ID: a slot with a new update time
        /// replaces the stored advert, an unchanged one keeps the stored advert and its image, and
        /// unknown IDs are appended. Adverts missing from the feed stay in the list.
        /// </summary>
        private void ParseJsonFile()
        {
            System.IO.StringReader stringReader = new System.IO.StringReader(m_JsonSrc);
			
			HouseAdJson parsedJson = UnityEngine.JsonUtility.FromJson<HouseAdJson>(m_JsonSrc);
            
            if (m_AdvertList == null)
                m_AdvertList = new List<AVHouseAd>();
            
			foreach (HouseAdJsonSlot slot in parsedJson.slots)
            {
                AVHouseAd ad = GetAdFromCurrentNode(slot);
                if (ad == null)
					continue;

	            bool found = false; 
	            if (m_AdvertList == null)
	            	m_AdvertList = new List<AVHouseAd>();
	            
	            for (int i = 0; i < m_AdvertList.Count; i++)
	            {
	                if (m_AdvertList[i].slotId == ad.slotId)
	                {
	                    found = true;
	                    if (m_AdvertList[i].updateTime != ad.updateTime)
	                    {
	                        m_AdvertList[i] = ad;
	                        i = m_AdvertList.Count; //exit loop
	                    }
	                }
	            }

	            if (!found)
	                m_AdvertList.Add(ad);
            }
        }

        /// <summary>
        /// Skips when the link is empty or is only "/true", which is what an empty base link gives.
        /// On success it stores the text, records the fetch time, copies the feed into PlayerPrefs,
        /// writes the cache file and raises the data event; on error m_JsonSrc keeps its previous
        /// value.
        /// </summary>
        private IEnumerator DownloadJson(string jsonUrl)
        {

            if (jsonUrl != string.Empty && jsonUrl != "/true")
            {
                UnityEngine.WWW JsonDownload = new UnityEngine.WWW(jsonUrl);
                yield return JsonDownload;

                if (!string.IsNullOrEmpty(JsonDownload.error))
                {
                    UnityEngine.Debug.LogError("Json Download Error("+jsonUrl+"): " + JsonDownload.error);
                }
                else
                {
                    m_JsonSrc = System.Text.Encoding.UTF8.GetString(JsonDownload.bytes, 0, JsonDownload.bytes.Length);
                    UnityEngine.PlayerPrefs.SetString("TimeOfLastAdvertUpdate", System.DateTime.Now.ToString());
                    UnityEngine.PlayerPrefs.Save();
					UnityEngine.Debug.Log("AVHouseAdManager json = " + m_JsonSrc);
					UnityEngine.PlayerPrefs.SetString("HOUSEADJSON", m_JsonSrc );
					
					System.IO.Directory.CreateDirectory(cachePath);
					System.IO.File.WriteAllText(jsonCacheFilePath,m_JsonSrc);
					
                    AdvertDataUpdated();
                }
            }
            else
            {
                UnityEngine.Debug.LogError("AVHouseAdManager: Xml download string was empty");
            }
            
            yield break;
        }

        /// <summary>
        /// Copies one JSON slot into an advert; "hd" counts as true only for the exact string
        /// "true".
        /// </summary>
        private AVHouseAd GetAdFromCurrentNode(HouseAdJsonSlot slot)
        {
			
            AVHouseAd newAd = new AVHouseAd();
            newAd.updateTime = slot.updatetime;
            newAd.slotId = slot.slotid;
            newAd.adURL = slot.adurl;
            newAd.imageURL = slot.imgurl;
            newAd.HD = slot.hd == "true";
            newAd.x = slot.x;
			newAd.y = slot.y;
            newAd.active = slot.active;
            return newAd;
        }

        /// <summary>
        /// XML counterpart of LoadJsonFromCache: reads "advertCache.xml" and sets xmlCacheFilePath
        /// for DownloadXML.
        /// </summary>
        private void LoadXmlFromCache()
        {
            
            if (cachePath == null)
            {
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

			xmlCacheFilePath = System.IO.Path.Combine(cachePath,"advertCache.xml");
			if(System.IO.File.Exists(xmlCacheFilePath))
			{
				m_XmlSrc = System.IO.File.ReadAllText(xmlCacheFilePath);
			}

            if (m_XmlSrc == string.Empty)
            {
                UnityEngine.Debug.Log("AVHouseAdManager: XML Cache Not Found.");
                return;
            }

            ParseXmlFile();
            AdvertDataUpdated();

            if (cachePath == null)
            {
				cachePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath,"HouseAds/");
			}

            for (int i = 0; i < m_AdvertList.Count; i++)
            {
                //we'll be loading the local image if it exists in the persistent memory location.
                AVHouseAd currentAD = m_AdvertList[i];
                string name = currentAD.slotId + currentAD.updateTime + ".png";
                string path = string.Empty;
                path = System.IO.Path.Combine(cachePath,name);
                currentAD.image = GetLocalImage(path);
                AdvertImageDownloaded(currentAD.slotId);
            }

        }

        /// <summary>
        /// Applies the same 60-minute rule as RequiresJsonUpdate and shares its stored fetch time.
        /// </summary>
        private bool RequiresXmlUpdate()
        {

            string lastUpdateString = UnityEngine.PlayerPrefs.GetString("TimeOfLastAdvertUpdate");

            if (lastUpdateString == string.Empty)
                return true;

            if (m_XmlSrc == null )
                return true;

            System.DateTime timeOfLastUpdate = System.DateTime.Parse(lastUpdateString);

            if ((System.DateTime.Now - timeOfLastUpdate).TotalMinutes >= MINUTES_BEFORE_XML_REFRESH)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// XML counterpart of DownloadJsonFromServer, with its own in-progress flag.
        /// </summary>
        private IEnumerator DownloadXmlFromServer()
        {
            if (m_IsDownloadingNewXML)
                yield break;

            m_IsDownloadingNewXML = true;

            yield return new UnityEngine.WaitForSecondsRealtime(2f);

            yield return StartCoroutine(DownloadXML(HouseAdUrls.GetUrlForCurrentPlatform()+"/true"));

            if (m_XmlSrc != string.Empty)
            {
                ParseXmlFile();
            }
            else
            {
                UnityEngine.Debug.LogError("Advert XML source was empty! From link: " + HouseAdUrls.GetUrlForCurrentPlatform()+"/true" );
            }
            if (m_AdSlots != null)
				m_AdSlots.Clear();
			else m_AdSlots = new List<AVHouseAdSlot>();

            m_IsDownloadingNewXML = false;

            if (OnAdsFetched != null) {
                OnAdsFetched();
            }
            yield break;
        }

        /// <summary>
        /// Reads through the XML and turns each "ad" element into an advert, merging by slot ID the
        /// same way as the JSON parser.
        /// </summary>
        private void ParseXmlFile()
        {
            System.IO.StringReader stringReader = new System.IO.StringReader(m_XmlSrc);
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stringReader);

            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (reader.Name == "ad")
                    {

                        AVHouseAd ad = GetAdFromCurrentNode(reader);

                        bool found = false; 
                        

                        if (m_AdvertList == null)
                            m_AdvertList = new List<AVHouseAd>();

                        for (int i = 0; i < m_AdvertList.Count; i++)
                        {
                            if (m_AdvertList[i].slotId == ad.slotId)
                            {
                                found = true;
                                if (m_AdvertList[i].updateTime != ad.updateTime)
                                {
                                    m_AdvertList[i] = ad;
                                    i = m_AdvertList.Count; //exit loop
                                }
                            }
                        }

                        if (!found)
                            m_AdvertList.Add(ad);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current element's attributes: updatetime as an int when present, x and y as
        /// floats with the invariant culture so "1.5" parses the same in any locale, hd true only
        /// for "true", and active true only for "1". Missing numbers keep their defaults.
        /// </summary>
        private AVHouseAd GetAdFromCurrentNode(System.Xml.XmlReader reader)
        {
            AVHouseAd newAd = new AVHouseAd();

            string attribVal = reader.GetAttribute("updatetime");
            if (!string.IsNullOrEmpty(attribVal))
            {
                newAd.updateTime = int.Parse(attribVal);
            }

            newAd.slotId = reader.GetAttribute("slotid");
            newAd.adURL = reader.GetAttribute("adurl");
            newAd.imageURL = reader.GetAttribute("imgurl");
            attribVal = reader.GetAttribute("hd");
            if (attribVal == "true")
            {
                newAd.HD = true;
            }

            attribVal = reader.GetAttribute("x");
            if (!string.IsNullOrEmpty(attribVal))
            {
                newAd.x = float.Parse(attribVal, System.Globalization.CultureInfo.InvariantCulture);
            }

            attribVal = reader.GetAttribute("y");
            if (!string.IsNullOrEmpty(attribVal))
            {
                newAd.y = float.Parse(attribVal, System.Globalization.CultureInfo.InvariantCulture);
            }

            attribVal = reader.GetAttribute("active");
            if (attribVal == "1")
            {
                newAd.active = true;
            }

            return newAd;
        }

        /// <summary>
        /// XML counterpart of DownloadJson, storing into m_XmlSrc and the XML cache file.
        /// </summary>
        private IEnumerator DownloadXML(string xmlURL)
        {

            if (xmlURL != string.Empty && xmlURL != "/true")
            {
                UnityEngine.WWW xmlDownload = new UnityEngine.WWW(xmlURL);
                yield return xmlDownload;

                if (!string.IsNullOrEmpty(xmlDownload.error))
                {
                    UnityEngine.Debug.LogError("Xml Download Error("+xmlURL+"): " + xmlDownload.error);
                }
                else
                {   
                    m_XmlSrc = System.Text.Encoding.UTF8.GetString(xmlDownload.bytes, 0, xmlDownload.bytes.Length);
                    UnityEngine.PlayerPrefs.SetString("TimeOfLastAdvertUpdate", System.DateTime.Now.ToString());
                    UnityEngine.PlayerPrefs.Save();
					UnityEngine.Debug.Log("AVHouseAdManager xml = " + m_XmlSrc);
					UnityEngine.PlayerPrefs.SetString("HOUSEADXML", m_XmlSrc );
					
					System.IO.Directory.CreateDirectory(cachePath);
					System.IO.File.WriteAllText(xmlCacheFilePath,m_XmlSrc);
					
                    AdvertDataUpdated();
                }
            }
            else
            {
                UnityEngine.Debug.LogError("AVHouseAdManager: Xml download string was empty");
            }
            
            yield break;
        }
    }

	/// <summary>
	/// One purchasable product. Ownership of a non-consumable is kept in PlayerPrefs under
	/// "AVPurchase" plus the Android SKU, and name is the ID that LoadSKUS maps to that SKU in the
	/// store library.
	/// </summary>
	[System.Serializable]
	public class AVIAP
	{
		public IAPKey KeyEnum;
		public string name;
		public string displayName;
		public string androidSKU = null;
		public string iOSSKU = null;
		public string amazonSKU = null;
		public string amazonUGSKU = null;
		public System.Action onPurchase;
		public bool consumable=false;
		public string price;
		public int amount=0;

		/// <summary>
		/// Always the Android SKU.
		/// </summary>
		public string SKU
		{
			get{ return androidSKU;}
		}

		/// <summary>
		/// For a non-consumable the reward is granted at most once: the product is marked owned,
		/// then onPurchase runs, and onPurchase must be set. Consumables never count as owned, so
		/// each call runs onPurchase again.
		/// </summary>
		public void Purchase()
		{
			if(!HasBeenPurchased())
			{
				UnityEngine.PlayerPrefs.SetInt("AVPurchase"+androidSKU,1);
				onPurchase();
			}
		}

		/// <summary>
		/// Consumables always report false; other products read the stored flag, which is 0 when
		/// absent.
		/// </summary>
		public bool HasBeenPurchased()
		{
			if(consumable) return false;
			return UnityEngine.PlayerPrefs.GetInt("AVPurchase"+androidSKU,0)==1;
		}
	}

	/// <summary>
	/// In-app billing through OpenIAB against the Google store. Create maps SKUs and starts
	/// initialisation; the billing-supported event marks billing ready and queries the inventory,
	/// and later callbacks match store SKUs to products by name.
	/// </summary>
	public class Billing: UnityEngine.MonoBehaviour
	{
		private bool isInitialized = false;

		/// <summary>
		/// products must be assigned first; the event handlers were already attached by OnEnable
		/// when the component was added.
		/// </summary>
		public void Create()
		{
			LoadSKUS ();
			LoadOptions();
			UnityEngine.Debug.Log("AV IAP Create");
		}

		/// <summary>
		/// Does nothing until billing has reported support.
		/// </summary>
		public void RestorePurchases()
		{
			if(isInitialized)
			{
				OnePF.OpenIAB.restoreTransactions();
			}
		}

		/// <summary>
		/// Ignored, with a log, until billing is ready; the store reports back through the purchase
		/// events.
		/// </summary>
		public void RequestPurchase(AVIAP product)
		{
			if(isInitialized)
			{
				UnityEngine.Debug.Log("AV IAP Request purchase:"+product.name);
				OnePF.OpenIAB.purchaseProduct(product.androidSKU,string.Empty);
			}
			else
			{
				UnityEngine.Debug.Log("AV IAP no inited");
			}
		}

		void OnApplicationPause(bool p)
		{
		}



		void OnEnable()
		{
			UnityEngine.Debug.Log("AV IAP Enable");

			OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;;
			OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
			OpenIABEventManager.transactionRestoredEvent += OnRestoreEvent;

		}

		void OnDisable()
		{
			UnityEngine.Debug.Log("AV IAP Disable");

			OpenIABEventManager.billingSupportedEvent -= OnBillingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;;
			OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumeSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumeFailedEvent;
		}

		/// <summary>
		/// Uses only the Google store with the store key from the config, verifies every purchase,
		/// skips the inventory check during setup, and allows 10 seconds for store discovery and 20
		/// for inventory checks.
		/// </summary>
		private void LoadOptions()
		{
			
			OnePF.Options options = new OnePF.Options ();
            options.checkInventoryTimeoutMs = 20000;
			options.discoveryTimeoutMs = 10000;
			options.checkInventory = false;
			options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
			options.prefferedStoreNames = new []{OnePF.OpenIAB_Android.STORE_GOOGLE};
			options.availableStoreNames = new []{OnePF.OpenIAB_Android.STORE_GOOGLE};
			options.storeKeys.Add(OnePF.OpenIAB_Android.STORE_GOOGLE,PluginInterface.GetKey("Billing/AndroidStoreKey"));
            options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
			OnePF.OpenIAB.init(options);
			UnityEngine.Debug.Log("AV IAP LoadOptions");
		}

		/// <summary>
		/// Products with no Android SKU are left out of the mapping.
		/// </summary>
		private void LoadSKUS()
		{
			foreach(AVIAP product in products)
			{
				if(product.androidSKU!=null)
				{
					OnePF.OpenIAB.mapSku (product.name, OnePF.OpenIAB_Android.STORE_GOOGLE, product.androidSKU);
				}
			}
		}
		
		
		/// <summary>
		/// Marks billing ready and queries the inventory for every product's Android SKU, with a
		/// null entry for each product that has none.
		/// </summary>
		private void OnBillingSupportedEvent()
		{
			UnityEngine.Debug.Log("AV IAP OnBillingSupported");
			isInitialized = true;
			string[] skus = new string[products.Count];
			for(int i = 0; i < skus.Length; i ++)
			{
				skus[i] = products[i].androidSKU;
			}
			OnePF.OpenIAB.queryInventory(skus);
		}
		private void OnBillingNotSupportedEvent(string s)
		{
			UnityEngine.Debug.Log("AV IAP not supported "+s);

		}
		
		/// <summary>
		/// Fills in display prices for products whose name matches a SKU, then settles owned
		/// purchases. Consumables are consumed, so their reward arrives through
		/// OnConsumeSucceededEvent, and non-consumables not yet recorded are granted.
		/// </summary>
		private void OnQueryInventorySucceededEvent (OnePF.Inventory inventory)
		{
			UnityEngine.Debug.Log("AV IAP OnQueryInventorySucceededEvent");
			if(inventory!=null)
			{
				UnityEngine.Debug.Log(inventory.ToString());

				foreach(OnePF.SkuDetails skuDetail in inventory.GetAllAvailableSkus())
				{
					foreach(AVIAP product in products)
					{
						if(product.name.Equals(skuDetail.Sku))
						{
							product.price = skuDetail.Price;
						}
					}
				}
				
				List<OnePF.Purchase> purchases = inventory.GetAllPurchases ();
				
				foreach(OnePF.Purchase purchase in purchases)
				{
					foreach(AVIAP product in products)
					{
						if(product.name == purchase.Sku)
						{
							if(product.consumable)
							{
								OnePF.OpenIAB.consumeProduct(purchase);
							}
							else
							if(!product.HasBeenPurchased())
							{
								UnityEngine.Debug.Log("purchasing product : "+product.displayName);
								product.Purchase();
							}
						}
					}
				}
			}
		}
		private void OnQueryInventoryFailedEvent(string s)
		{

		}

		/// <summary>
		/// Grants every product whose name matches the restored SKU; Purchase does nothing for
		/// products already owned.
		/// </summary>
		private void OnRestoreEvent(string purchase)
		{
			UnityEngine.Debug.Log("RESTORE "+purchase);
			foreach(AVIAP product in products)
			{
				if(product.name == purchase)
				{
					product.Purchase();
				}
			}
		}
		
		/// <summary>
		/// Logs an analytics event labelled with the short time. Consumables are then consumed and
		/// rewarded only when the consume succeeds, while non-consumables are granted at once.
		/// </summary>
		private void OnPurchaseSucceededEvent(OnePF.Purchase purchase)
		{
			UnityEngine.Debug.Log("AV IAP OnPurchaseSucceededEvent: "+purchase.ToString()+" "+products.ToString());
			foreach(AVIAP product in products)
			{
				UnityEngine.Debug.Log("product: "+product.name+" - purchase: "+purchase.Sku);
				if(product.name.Equals(purchase.Sku))
				{
					PluginInterface.GoogleAnalyticsInstance.LogEvent("Purchased IAP", "IAP Bought - " + product.name, string.Format( "{0:t}", System.DateTime.Now), 0);

					if(product.consumable)
					{
						 OnePF.OpenIAB.consumeProduct(purchase);
					}
					else
					{
						product.Purchase();
					}
				}
			}
		}
		private void OnPurchaseFailedEvent(int i, string s)
		{
			UnityEngine.Debug.Log("AV IAP OnPurchaseFailedEvent: "+s);

		}
		
		/// <summary>
		/// Runs the reward for the consumed product without setting the owned flag, so it can be
		/// bought again.
		/// </summary>
		private void OnConsumeSucceededEvent(OnePF.Purchase purchase)
		{
			UnityEngine.Debug.Log("AV IAP OnConsumeSucceededEvent");
			foreach(AVIAP product in products)
			{
				if(product.name == purchase.Sku)
				{
					product.onPurchase();
				}
			}
			UnityEngine.Debug.Log("Consume Success" + purchase.ToString());
		}
		private void OnConsumeFailedEvent(string s)
		{
		}
	}

	/// <summary>
	/// Base notification and store API whose methods do nothing, with FromNotification returning
	/// -1.
	/// </summary>
	public class NativeManager : UnityEngine.MonoBehaviour
	{
		public virtual void RequestNotificationPermission(){}
		public virtual void CancelNotifications () {}
		public virtual void SetNotification (DateTime when, string title, string contents, int index, PluginInterface.NotificationType type) {}
		public virtual void SetNotification (DateTime when, string title, string contents, PluginInterface.NotificationType type) {}
		
		public virtual void OpenStoreToApp(string app) {}
		public virtual void OpenStoreToRate () {}
		public virtual int FromNotification() {return -1;}
	}

	/// <summary>
	/// Forwards notification and store calls to a Java manager that Awake obtains from the current
	/// activity.
	/// </summary>
	public class NativeManagerAndroid : NativeManager
	{
		private UnityEngine.AndroidJavaObject nativeManager;
		/// <summary>
		/// Next notification index for the overload without an explicit index; CancelNotifications
		/// resets it.
		/// </summary>
		private int notificationCount = 0;
		private void Awake()
		{
			UnityEngine.Debug.Log("AV game services awake");
			UnityEngine.AndroidJavaClass playerClass = new UnityEngine.AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			UnityEngine.AndroidJavaObject activity = playerClass.GetStatic<UnityEngine.AndroidJavaObject> ("currentActivity");

			UnityEngine.AndroidJavaClass hookPluginClass = new UnityEngine.AndroidJavaClass ("com.torriro.unityplugins.notifications.NotificationManager");
			nativeManager = hookPluginClass.CallStatic<UnityEngine.AndroidJavaObject> ("getInstance", activity);
		}
	
		public override void CancelNotifications ()
		{
			notificationCount=0;
			nativeManager.Call ("clearNotifications");
		}

		/// <summary>
		/// Schedules only when the time is more than a minute ahead, passing it as whole Unix
		/// seconds in a string together with the caller's index and the style as an int.
		/// </summary>
		public override void SetNotification (DateTime when, string title, string contents, int index, PluginInterface.NotificationType type)
		{
			UnityEngine.Debug.Log ("Start Notification code");
			if (when.CompareTo (DateTime.Now.AddMinutes (1)) > 0) {
				UnityEngine.Debug.Log ("Call Native Notification code");
				nativeManager.Call ("startNotification", "" + (int)GetTime (when), title, contents, index, (int)type);
			}
		}

		/// <summary>
		/// Works like the other overload but uses notificationCount and then increments it, so
		/// successive calls get the indexes 0, 1, 2 until CancelNotifications resets it. Times
		/// within a minute are ignored and use no index.
		/// </summary>
		public override void SetNotification (DateTime when, string title, string contents, PluginInterface.NotificationType type)
		{
			UnityEngine.Debug.Log ("Start Notification code");
			if (when.CompareTo (DateTime.Now.AddMinutes (1)) > 0) 
			{
				UnityEngine.Debug.Log ("Call Native Notification code");
				nativeManager.Call ("startNotification", "" + (int)GetTime (when), title, contents, notificationCount, (int)type);
				notificationCount ++;
			}
		}		

		/// <summary>
		/// Seconds since the Unix epoch for the UTC form of when; a moment 90 seconds past the
		/// epoch gives 90, and callers truncate the result to an int.
		/// </summary>
		private double GetTime(DateTime when)
		{
			TimeSpan timeSpan = (when.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0));
			return timeSpan.TotalSeconds;
		}

		public override void OpenStoreToRate ()
		{
			nativeManager.Call ("openStoreToRate");
		}
		
		public override void OpenStoreToApp(string appLink)
		{
			nativeManager.Call ("openStoreToApp",appLink);
		}
		
		/// <summary>
		/// Returns the Java manager's value; the base version returns -1.
		/// </summary>
		public override int FromNotification()
		{
			return nativeManager.Call<int>("fromNotification");
		}
	}

	/// <summary>
	/// Has no overrides, so every call keeps the base behaviour.
	/// </summary>
	public class NativeManagerIOS : NativeManager
	{
	}
}
