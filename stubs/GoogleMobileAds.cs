// Stand-in for the mobile ads package (GoogleMobileAds.Api), not the package: an ad service is not
// rebuilt here; with no network, a request is only logged.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("[ads] initialize " + appId);
    }

    public enum AdPosition { Top }

    public class AdSize
    {
        readonly string label;
        AdSize(string label) { this.label = label; }
        public static readonly AdSize Banner = new AdSize("banner");
        public override string ToString() => label;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
        }

        public void LoadAd(AdRequest request) => Debug.Log("[ads] banner request " + adUnitId + " " + size + " " + position + " (no ad service here)");

        public void Destroy() => Debug.Log("[ads] banner destroyed " + adUnitId);
    }
}
