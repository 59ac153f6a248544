/*
 * Small shared helpers: the locale code kept in PlayerPrefs, addresses turned into cache keys,
 * HTML tags stripped from dialogue, language display names, object cloning, the grey look of
 * disabled rewards and the native ad placed in a screen.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public static class Utils
{
    public static string GetLocaleCode()
    {
        return PlayerPrefs.GetString("_locale_code", "en");
    }

    public static void SetLocaleCode(string code)
    {
        PlayerPrefs.SetString("_locale_code", code);
    }

    /// <summary>Turns an address into a file-safe key: every character that is not a letter or digit becomes '_'.</summary>
    public static string UrlAsKey(string url)
    {
        return Regex.Replace(url ?? string.Empty, "[^A-Za-z0-9]", "_");
    }

    public static string RemoveHTMLTagsFromText(string text)
    {
        return Regex.Replace(text, "<.*?>", string.Empty);
    }

    public static string GetLanguageName(string code)
    {
        try { return new CultureInfo(code).NativeName; }
        catch (CultureNotFoundException) { return code; }
    }

    public static GameObject Instantiate(GameObject original)
    {
        return Object.Instantiate(original);
    }

    public static bool CheckIfSeriesX()
    {
        return false;
    }

    /// <summary>Greys the graphics when enabled, and gives them back their own colours when not.</summary>
    public static void EnableDisableGrayscale(bool enable, Graphic[] graphics, Color[] colors)
    {
        for (int i = 0; i < graphics.Length; i++)
            graphics[i].color = enable ? Color.gray : colors[i];
    }

    public static GameObject CreateNativeAd(GameObject prefab, Transform parent, int siblingIndex)
    {
        GameObject ad = Object.Instantiate(prefab, parent);
        ad.transform.SetSiblingIndex(siblingIndex);
        if (ad.GetComponent<NativeAdView>() == null) ad.AddComponent<NativeAdView>();
        return ad;
    }
}

/// <summary>The device's advertising and device ids, made once and kept in PlayerPrefs.</summary>
public static class AdvertisingID
{
    public static void Init()
    {
        if (!PlayerPrefs.HasKey("_advertising_id")) PlayerPrefs.SetString("_advertising_id", System.Guid.NewGuid().ToString());
    }

    public static string getAdvertisingID()
    {
        return PlayerPrefs.GetString("_advertising_id", string.Empty);
    }

    public static string getDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}

namespace Assets.Scripts.Helpers
{

    /// <summary>Game-wide events: game data loaded, player logged out, a chest reward became available.</summary>
    public static class ActionEvents
    {
        public static event System.Action OnLoadGameData;
        public static event System.Action OnLogoutPlayer;
        public static event System.Action OnChestRewardAvailable;

        public static void LoadGameData() { OnLoadGameData?.Invoke(); }
        public static void LogoutPlayer() { OnLogoutPlayer?.Invoke(); }
        public static void ChestRewardIsAvailable() { OnChestRewardAvailable?.Invoke(); }
    }

    /// <summary>Makes copies of the prefabs registered under their names, as the scene's pool holds them.</summary>
    public static class Spawner
    {
        public static readonly System.Collections.Generic.Dictionary<string, GameObject> Prefabs = new System.Collections.Generic.Dictionary<string, GameObject>();

        public static GameObject Spawn(string name)
        {
            GameObject spawned = Object.Instantiate(Prefabs[name]);
            spawned.SetActive(true);
            return spawned;
        }

        public static void Destroy(GameObject spawned)
        {
            Object.Destroy(spawned);
        }
    }


    /// <summary>The languages the configuration offers, and the default one.</summary>
    public static class LangaugeList
    {
        public static ConfigBig.Languages langaugeList;
        public static string defaultLang;
    }

    /// <summary>Keeps the day the rate-us prompt was last due, so it comes at most once a day.</summary>
    public class RateUs
    {
        public static readonly RateUs SharedInstance = new RateUs();

        public void ShowRateUsOnDayBasis()
        {
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            if (PlayerPrefs.GetString("_rate_us_day") == today) return;
            PlayerPrefs.SetString("_rate_us_day", today);
            Debug.Log("RateUs: prompt due today");
        }
    }
}
