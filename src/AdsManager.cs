/*
 * Decides when to show full-screen ads and shows them, from a single instance that survives scene
 * loads. There are two triggers. RestartGameOverTimer starts a countdown that Update advances and
 * that arms a flag for GameOverInsterstitial to consume. MenuInsterstitial counts calls against a
 * random threshold. Both go through ProcessAd, which can re-draw the thresholds before ShowAd
 * tries Unity Ads, then the AdMob interstitial, then the offline dialog. When AdMob is enabled,
 * the interstitial reloads itself from its own AdClosed handler.
 */
using UnityEngine;

/// <summary> Manage advertisements </summary>
public class AdsManager : MonoBehaviour 
{
	private static string _unityAdsGameId ="YOUR_UNITY_ADS_GAME_ID";
	private static string _adMobUnitId ="YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

	/// <summary>
	/// Set by Awake or created by Instance; any later copy destroys itself in Awake.
	/// </summary>
	private static AdsManager _instance;

	public bool AdMobFallback;
	public bool OfflineFallback;
	public bool ResetCountersOnShow = true;

	public float MinGameOverTime = 80f;
	public float MaxGameOverTime = 110f;
	public int MinLostGames = 2;
	public int MaxLostGames = 5;
	public int MinMenuClicks = 5;
	public int MaxMenuClicks = 10;

	private int _gameOverCounter;
	private int _gameOvercounterValueToShowAd;
	private float _gameOverTargetTimer; 
	private float _gameOverTimer;
	private bool _gameOverTiming;
	private bool _gameOverShowAd;

	private int _menuClicksCounter;
	private int _menuClicksCounterValueToShowAd;

	private GoogleMobileAds.Api.InterstitialAd _adMobInsterstitial;

	/// <summary> Retreive the instance </summary>
	public static AdsManager Instance
	{
		get
		{
			if(_instance==null)
			{
				// AddComponent runs Awake right away, which finds _instance still null and
				// registers the new component, so the assignment here stores the same object.
				_instance = new GameObject("AdsManager").AddComponent<AdsManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary> Pattern Singleton / Init counters / Init Advertisements system (UnityAds) </summary>
	public void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(_instance!=this)
		{
			Destroy(gameObject);
			return;
		}
		
		// Init counters
		_gameOvercounterValueToShowAd = Random.Range(MinLostGames, MaxLostGames+1);
		_menuClicksCounterValueToShowAd = Random.Range(MinMenuClicks, MaxMenuClicks+1);

		// Init ads if enabled for this build
		if(BuildManager.Instance.AdsEnabled)
		{
			UnityEngine.Advertisements.Advertisement.Initialize(_unityAdsGameId, false);
			
			if(AdMobFallback)
			{
				// Loads the first interstitial; every later one is loaded when the previous one
				// raises AdClosed.
				PrepareAdMobRequest(this, null);
			}
		}
	}

	public void OnDestroy()
	{
		if(_adMobInsterstitial != null)
		{
			_adMobInsterstitial.AdClosed -= PrepareAdMobRequest;
		}
	}

	private void Update()
	{
		if(_gameOverTiming)
		{
			_gameOverTimer += Time.deltaTime;
			// Once the target time has passed, the ad is armed and timing stops.
			// RestartGameOverTimer starts no new countdown until GameOverInsterstitial consumes
			// the flag.
			if(_gameOverTimer >= _gameOverTargetTimer)
			{
				_gameOverShowAd = true;
				_gameOverTiming = false;
				_gameOverTimer = 0f;
			}
		}
	}

	public void RestartGameOverTimer()
	{
		if(!_gameOverTiming && !_gameOverShowAd)
		{
			_gameOverTargetTimer = Random.Range(MinGameOverTime, MaxGameOverTime);
			_gameOverTiming = true;
		}
	}

	/// <summary> Show an ad </summary>
	public void GameOverInsterstitial()
	{
		if(!BuildManager.Instance.AdsEnabled)
		{
			return;
		}

		if(_gameOverShowAd)
		{
			ProcessAd();
			_gameOverShowAd = false;
		}
	}

	public void MenuInsterstitial()
	{
		if(!BuildManager.Instance.AdsEnabled)
		{
			return;
		}

		// A call below the threshold only counts. With a threshold of 5, five calls raise the
		// counter to 5 and the sixth shows an ad.
		if(_menuClicksCounter >= _menuClicksCounterValueToShowAd)
		{
			if(!ResetCountersOnShow)
			{
				_menuClicksCounter = 0;
				_menuClicksCounterValueToShowAd = Random.Range(MinMenuClicks, MaxMenuClicks+1);
			}
			ProcessAd();
		}
		else
		{
			_menuClicksCounter++;
		}
	}

	/// <summary>
	/// Fallback order is Unity Ads if ready, then a loaded AdMob interstitial if enabled, then the
	/// offline dialog if enabled; otherwise nothing is shown.
	/// </summary>
	private void ShowAd()
	{
		if(UnityEngine.Advertisements.Advertisement.IsReady())
		{
			UnityEngine.Advertisements.Advertisement.Show();
		}
		else if(AdMobFallback && _adMobInsterstitial.IsLoaded())
		{
			_adMobInsterstitial.Show();
		}
		else if(OfflineFallback)
		{
			ShowOfflineFallback();
		}
	}

	private void ProcessAd()
	{
		if(ResetCountersOnShow)
		{
			_gameOverCounter = 0;
			_gameOvercounterValueToShowAd = Random.Range(MinLostGames, MaxLostGames+1);
			_menuClicksCounter = 0;
			_menuClicksCounterValueToShowAd = Random.Range(MinMenuClicks, MaxMenuClicks+1);
		}
		ShowAd();
	}

	private void PrepareAdMobRequest(object sender, System.EventArgs e)
	{
		if(_adMobUnitId == string.Empty)
		{
			return;
		}

		if(_adMobInsterstitial != null)
		{
			_adMobInsterstitial.AdClosed -= PrepareAdMobRequest;
		} 

		// The old handler is removed first, so replaced interstitials no longer call back here.
		_adMobInsterstitial = new GoogleMobileAds.Api.InterstitialAd(_adMobUnitId);
		_adMobInsterstitial.AdClosed += PrepareAdMobRequest;

		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		_adMobInsterstitial.LoadAd(request);
	}

	private void ShowOfflineFallback()
	{
		DialogFactory.SupportPremium();
	}
}
