/*
 * Draws a test panel of buttons that drive the shared GoogleMobileAdsManager instance: they
 * request and show an interstitial, and request, show and hide the smart banner.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleAdsDemo : MonoBehaviour
{
    void Init()
    {
        GoogleMobileAdsManager.instance.RequestSmartBanner();
    }

    void OnGUI()
    {
        // Repeat presses do nothing until the current interstitial is shown or fails to load,
        // since either one clears the manager's request flag.
        if (GUI.Button(new Rect(10, 10, 100, 100), "Request Interstial"))
            GoogleMobileAdsManager.instance.RequestInterstitial();

        // The Show button appears only once the interstitial reports loaded, and ShowInterstitial
        // also waits for the load event to have set the manager's ready flag.
        if (GoogleMobileAdsManager.instance.IsReadyInterstial())
        {
            if (GUI.Button(new Rect(10, 120, 100, 100), "Show Interstial"))
                GoogleMobileAdsManager.instance.ShowInterstitial();
        }

        if (GUI.Button(new Rect(10, 230, 100, 100), "Request Banner"))
            GoogleMobileAdsManager.instance.RequestSmartBanner();

        if (GUI.Button(new Rect(10, 340, 100, 100), "Show Banner"))
            GoogleMobileAdsManager.instance.ShowSmartBanner();

        if (GUI.Button(new Rect(10, 450, 100, 100), "Hide Banner"))
            GoogleMobileAdsManager.instance.HideSmartBanner();
    }
}
