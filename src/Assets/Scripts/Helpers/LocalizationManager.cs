/*
 * Holds the texts of the player's language, read from the localization file that the splash
 * fetches into the asset cache under game_json_localize_<locale>. A key with no text gives the key
 * itself. The dictionary is read on first use, again when the locale changes, and on LoadDictionary.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Assets.Scripts.Helpers
{
    public class LocalizationManager
    {
        public static readonly LocalizationManager SharedInstance = new LocalizationManager();
        Dictionary<string, string> texts;
        string locale;

        public void LoadDictionary()
        {
            locale = Utils.GetLocaleCode();
            string path = AssetCache.instance == null ? null : AssetCache.instance.GetFilePath("game_json_localize_" + locale);
            texts = path == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        }

        public string GetValueForKey(string key, bool fromFile = true)
        {
            if (texts == null || locale != Utils.GetLocaleCode()) LoadDictionary();
            return texts != null && texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
