// Plain stand-ins for the outside services the game calls: ad mediation (a rewarded video, when
// the network has one, is watched to its end), native ads, analytics (events are logged),
// Facebook sign-in (gives the profile set in FBManager.Profile), the platform's social sign-in
// (no user) and the store (every purchase answers unpaid).
using System;
using UnityEngine;

namespace ThirdParty.Mediation
{
    public class MediationManager
    {
        public static readonly MediationManager SharedInstance = new MediationManager();
        public event Action OnAdClosed;
        public event Action OnRewardedVideoWatchedCompletely;
        public event Action OnRewardedVideoClosed;
        /// <summary>Whether the ad network has a rewarded video to show; without one nothing is shown.</summary>
        public bool HasVideo = true;

        public bool ShowRewardedVideo(string userId, string placement)
        {
            if (!HasVideo) return false;
            Debug.Log("Rewarded video: " + placement);
            OnRewardedVideoWatchedCompletely?.Invoke();
            OnRewardedVideoClosed?.Invoke();
            OnAdClosed?.Invoke();
            return true;
        }

        public void ShowInterstitial(string userId, string placement) { Debug.Log("Interstitial: " + placement); }
        public void HideBanner() { }
    }
}

namespace ThirdParty.Analytics
{
    public class AnalyticsManager
    {
        public static readonly AnalyticsManager SharedInstance = new AnalyticsManager();
        public void TrackContentEvent(string name, string content = "") { Debug.Log("Analytics: " + name + " " + content); }
    }
}

namespace ThirdParty.Facebook
{
    public class FBManager
    {
        public static readonly FBManager SharedInstance = new FBManager();
        /// <summary>The profile the sign-in gives: access token, Facebook id, e-mail, name.</summary>
        public static string[] Profile = { "fb-token", "fb-1001", "fb.player@example.com", "FbPlayer" };
        public event Action<string, string, string, string> OnFacebookProfileLoaded;
        public event Action<int> OnFacebookProfileError;

        public void LoginWithReadPerm()
        {
            if (Profile == null) OnFacebookProfileError?.Invoke(1);
            else OnFacebookProfileLoaded?.Invoke(Profile[0], Profile[1], Profile[2], Profile[3]);
        }

        public void LogoutUser() { }
    }
}

namespace ThirdParty.StoreWrappers
{
    public class StoreWrapper
    {
        public static readonly StoreWrapper SharedInstance = new StoreWrapper();
        /// <summary>The store's answer to a purchase: whether it was paid. No payment can be made here.</summary>
        public Func<string, bool> Pay = productId => false;

        /// <summary>Buys the product; the callback gets whether it was paid, and the receipt when it was.</summary>
        public void BuyProduct(string productId, Action<bool, string> onResult)
        {
            bool paid = Pay(productId);
            onResult(paid, paid ? Guid.NewGuid().ToString("N") : null);
        }
    }
}

namespace Utility
{
    public class NativeAdView : MonoBehaviour
    {
        public bool clicksEnabled = true;
        public void EnableDisableAdClicks(bool value) { clicksEnabled = value; }
        public void DisposeAd() { Destroy(gameObject); }
    }
}

public class SocialManager
{
    public static readonly SocialManager SharedInstance = new SocialManager();
    public void AuthenticateUser() { Debug.Log("Social sign-in: not available"); }
    public string GetUserID() { return string.Empty; }
}
