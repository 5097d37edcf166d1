using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GoogleMobileAdsManager : MonoBehaviour
{
	private static GoogleMobileAdsManager _instance = null;
	public static GoogleMobileAdsManager instance { get { return _instance; } }
	
	public string bannerAdsId_Android = "INSERT_ANDROID_BANNER_AD_UNIT_ID_HERE";
	public string interstitalAdsId_Android = "INSERT_ANDROID_INTERSTITIAL_AD_UNIT_ID_HERE";

	public string bannerAdsId_iOS = "INSERT_IOS_BANNER_AD_UNIT_ID_HERE";
	public string interstitalAdsId_iOS = "INSERT_IOS_INTERSTITIAL_AD_UNIT_ID_HERE";
	public string[] testDeviceID;	// 광고 출력을 원하는 단말(In-Device Network 참조)

	private BannerView bannerView;
	private InterstitialAd interstitial;
	private string interstitialAdsId;

	private float interstitalShowTime;
	
	private bool requestAds = false;
	private bool isAdsReady = false;
	
	private float useHeight = 90;
	

	void Awake()
	{
		_instance = this;
		InitAdmob();
	}
	
	void InitAdmob()
	{
		#if UNITY_ANDROID
		interstitialAdsId = interstitalAdsId_Android;
		#elif UNITY_IOS
        interstitialAdsId = interstitalAdsId_iOS;
		#else
		interstitialAdsId = "unexpected_platform";
		#endif

		interstitial = new InterstitialAd(interstitialAdsId);
		

		#if UNITY_ANDROID
		string bannerAdsId = bannerAdsId_Android;
		#elif UNITY_IOS
        string bannerAdsId = bannerAdsId_iOS;
		#else
		string bannerAdsId = "unexpected_platform";
		#endif
		
		bannerView = new BannerView(bannerAdsId, AdSize.SmartBanner, AdPosition.Bottom);

		interstitalShowTime = Time.time;
	}

	public void RequestInterstitial()
	{
		if(requestAds)
			return;
			
		requestAds = true;

		// Create an empty ad request.
		AdRequest.Builder adRequestBuilder = new AdRequest.Builder();
		
		adRequestBuilder.AddTestDevice(AdRequest.TestDeviceSimulator);
		
		for(int i=0; i<testDeviceID.Length; i++)
		{
			adRequestBuilder.AddTestDevice(testDeviceID[i]);
		}
		
		AdRequest adRequest = adRequestBuilder.Build();

		// An interstitial shows only once, so each request loads a new one.
		interstitial.AdLoaded -= interstitialReceivedAdEvent;
		interstitial.AdFailedToLoad -= interstitialFailedToReceiveAdEvent;
		interstitial = new InterstitialAd(interstitialAdsId);
		interstitial.AdLoaded += interstitialReceivedAdEvent;
		interstitial.AdFailedToLoad += interstitialFailedToReceiveAdEvent;

		// Load the interstitial with the request.
		interstitial.LoadAd(adRequest);
	}

	public void ShowInterstitial()
	{
		if(isAdsReady == false)
			return;
		
		interstitalShowTime = Time.time;	// 시간 업데이트

		if(interstitial.IsLoaded())
			interstitial.Show();
		
		requestAds = false;
		isAdsReady = false;
	}

	public void RequestSmartBanner()
	{
		if(bannerView==null)
			return;
		 
		AdRequest.Builder adRequestBuilder = new AdRequest.Builder();
		
		adRequestBuilder.AddTestDevice(AdRequest.TestDeviceSimulator);
		
		for(int i=0; i<testDeviceID.Length; i++)
		{
			adRequestBuilder.AddTestDevice(testDeviceID[i]);
		}
		
		AdRequest adRequest = adRequestBuilder.Build();

		// Load the banner with the request.
		bannerView.LoadAd(adRequest);
	}

	public void ShowSmartBanner()
	{
		bannerView.Show();
	}

	public void HideSmartBanner()
	{
		bannerView.Hide();
	}
	
	private bool IsTablet(int screenLayout)
	{
		int XLARGE = 4;
		return (screenLayout & XLARGE) == XLARGE;
	}
	
	void OnEnable()
	{
		if(interstitial!=null)
		{
			interstitial.AdLoaded += interstitialReceivedAdEvent;
			interstitial.AdFailedToLoad += interstitialFailedToReceiveAdEvent;
		}
		
		RequestSmartBanner();
	}
	
	void OnDisable()
	{
		if(interstitial!=null)
		{
			interstitial.AdLoaded -= interstitialReceivedAdEvent;
			interstitial.AdFailedToLoad -= interstitialFailedToReceiveAdEvent;
		}
	}
	
	void interstitialReceivedAdEvent(object sender, System.EventArgs args)
	{
		isAdsReady = interstitial.IsLoaded();
	}
	
	void interstitialFailedToReceiveAdEvent(object sender, AdFailedToLoadEventArgs args)
	{
		requestAds = false;
	}

	public bool IsReadyInterstial()
	{
		return interstitial.IsLoaded();
	}
	
	public float GetAdsHeight()
	{
		
		CheckDeviceForAdsHeight();
		
		return useHeight;
	}
	
	private void CheckDeviceForAdsHeight()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources");
		AndroidJavaObject configuration = resources.Call<AndroidJavaObject>("getConfiguration");

		bool isTablet = IsTablet(configuration.Get<int>("screenLayout"));
		configuration.Dispose();
		resources.Dispose();
		activity.Dispose();
		unityPlayer.Dispose();
		if(isTablet)
		{
			useHeight = 90;
		}
		else
		{
			useHeight = 50;
		}	
	}
}
