/*
 * Reads text from the platform's title storage and turns it into objects. readText opens
 * dir/fileName as UTF-8. getTObjectFromFile deserializes a file from the folder last set by
 * setContentDirectory, which starts as "Content". parse builds a JObject from a string that is
 * already loaded.
 */
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JaltaBex
{
    /// <summary>
    /// Reads JSON files from the current scene's content folder.
    /// </summary>
    public static class JaltaBexJSON
    {
        private static string contentDir = "Content";

        public static void setContentDirectory(string dir)
        {
            contentDir = dir;
        }

        public static string readText(string dir, string fileName)
        {
            // The path is joined with a forward slash on every platform.
            using (Stream stream = TitleContainer.OpenStream(dir + "/" + fileName))
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        public static T getTObjectFromFile<T>(string fileName)
        {
            return JsonConvert.DeserializeObject<T>(readText(contentDir, fileName));
        }

        public static JObject parse(string json)
        {
            return JObject.Parse(json);
        }
    }
}
