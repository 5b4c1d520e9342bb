/*
 * Small shared helpers: JSON conversion through Newtonsoft.Json, writing text files, and a trace
 * log through Debug.Log. Preference holds a process-wide display setting.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace PeltaNia
{
    public static class Utility
    {
        public static class IO
        {
            public static string ToJson(object obj)
            {
                // Formatting.Indented writes each member on its own indented line.
                return JsonConvert.SerializeObject(obj, Formatting.Indented);
            }

            public static T ToObject<T>(string json)
            {
                return JsonConvert.DeserializeObject<T>(json);
            }

            // フォルダが無ければ作ってから書き込む
            public static void WriteFile(string path, string text, bool append)
            {
                // The path must have a folder part: for a bare file name GetDirectoryName gives an
                // empty string, which CreateDirectory rejects with an ArgumentException.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                if (append)
                {
                    // AppendAllText creates the file when it is missing.
                    System.IO.File.AppendAllText(path, text);
                }
                else
                {
                    // Replaces any existing content.
                    System.IO.File.WriteAllText(path, text);
                }
            }
        }

        public static class Console
        {
            public static void Trace(string message)
            {
                Debug.Log(message);
            }
        }
    }

    public static class Preference
    {
        //演出を表示するかどうか
        public static bool IsDisplayEffect { get; set; } = true;
    }
}
