using UnityEngine;
using GoogleMobileAds.Api;

public class AdMob : MonoBehaviour
{
    BannerView bannerView;

    // Use this for initialization
    void Start()
    {
        // The SDK is initialized before the first banner request is made.
        Initialize();
        Request_Banner();
    }

    private void Initialize()
    {
        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);
        Debug.Log("AdMob : Initialize");
    }

    public void Request_Banner()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        // Each call replaces the banner with a new standard-size one at the top of the screen.
        if (bannerView != null) { bannerView.Destroy(); }
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        Debug.Log("AdMob : Request_Banner");
    }

    // The banner goes with the scene.
    void OnDestroy()
    {
        if (bannerView != null) { bannerView.Destroy(); }
    }
}
