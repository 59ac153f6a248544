/*
 * The game's own settings, read from the config text asset in Resources: the game API root, the
 * domain and plain string values such as npcType. The environment variable GAME_API_URL, where set,
 * takes the place of the API root, so the game can be pointed at any server. The colours start at
 * their defaults and are replaced by the remote theme in UpdateColorsFromJSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Api
{
    public static class Config
    {
        public static bool IS_DEV_MODE = false;

        public static Color CHAPTER_TITLE_OVERLAY_COLOR = new Color(0, 0, 0, 0.5f);
        public static Color GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR = Color.white;
        public static Color GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR = Color.white;
        public static Color GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR = Color.white;
        public static Color GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR = Color.black;

        static Dictionary<string, string> settings;

        public static string GetConfigString(string key)
        {
            if (settings == null)
                settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("config").text);
            return settings.TryGetValue(key, out var value) ? value : string.Empty;
        }

        public static string GetConfigGameApiURL()
        {
            return Environment.GetEnvironmentVariable("GAME_API_URL") ?? GetConfigString("gameApiUrl");
        }

        public static string GetConfigDomainApiURL()
        {
            return GetConfigString("domain");
        }

        public static void UpdateColorsFromJSON(ConfigBig.RootObject response)
        {
            ConfigBig.Theme theme = response.payload.game.ui.theme;
            if (theme == null) return;
            ColorUtility.TryParseHtmlString(theme.bg_main, out CHAPTER_TITLE_OVERLAY_COLOR);
            ColorUtility.TryParseHtmlString(theme.flag_bg_me, out GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
            ColorUtility.TryParseHtmlString(theme.flag_bg_male, out GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
            ColorUtility.TryParseHtmlString(theme.flag_bg_female, out GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR);
            ColorUtility.TryParseHtmlString(theme.flag_txt_me, out GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR);
        }
    }
}
