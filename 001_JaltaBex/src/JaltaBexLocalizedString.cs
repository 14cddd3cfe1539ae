using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JaltaBex
{
    /// <summary>
    /// Texts by key for the current language, read from "&lt;language&gt;.json" (one flat JSON
    /// object of key and text) in the content folder.
    /// </summary>
    public static class JaltaBexLocalizedString
    {
        public static string currentLanguage = "en";

        private static string contentDir = "Content";

        private static Dictionary<string, string> table = null;

        public static void setContentDirectory(string dir)
        {
            contentDir = dir;
        }

        public static void setCurrentLocalized(string lan)
        {
            currentLanguage = lan;
            table = null;
            try
            {
                table = JsonConvert.DeserializeObject<Dictionary<string, string>>(JaltaBexJSON.readText(contentDir, lan + ".json"));
            }
            catch (Exception ex)
            {
                JaltaBexConsole.writeLine("Localized [" + lan + "] Not Found! Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// A key with no text, or no table at all, is shown as it is.
        /// </summary>
        public static string getString(string key)
        {
            string text;
            if (table != null && key != null && table.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }
    }
}
