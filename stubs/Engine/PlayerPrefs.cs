// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in the text file
// <EngineHost.SaveFolder>/playerprefs.txt, read on first use and rewritten after every change (and on Save).
// One entry per line: kind (i|s), tab, key, tab, value; \ tab and line breaks in keys/values are escaped.
// A Get of a missing key (or of a key stored with another kind) returns the default: 0, "".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, (char kind, string value)> s_Data;

        static string FilePath => Path.Combine(EngineHost.SaveFolder, "playerprefs.txt");

        static Dictionary<string, (char kind, string value)> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, (char kind, string value)>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length == 3 && p[0].Length == 1) s_Data[Unescape(p[1])] = (p[0][0], Unescape(p[2]));
                        }
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                return s_Data;
            }
        }

        public static int GetInt(string key) =>
            Data.TryGetValue(key, out var e) && e.kind == 'i' ? int.Parse(e.value, CultureInfo.InvariantCulture) : 0;
        public static string GetString(string key) =>
            Data.TryGetValue(key, out var e) && e.kind == 's' ? e.value : "";

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Write(); }
        public static void Save() => Write();

        static void Set(string key, char kind, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Data[key] = (kind, value);
            // This stub rewrites the file after every change, while Unity keeps changes in memory
            // and writes them to disk only on Save or when the application quits.
            Write();
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data)
                sb.Append(kv.Value.kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            try
            {
                Directory.CreateDirectory(EngineHost.SaveFolder);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }

        /// <summary>Forget the cache; the next access re-reads the file (EngineHost.ResetWorld, SaveFolder change).</summary>
        internal static void DropCache() => s_Data = null;

        static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return sb.ToString();
        }
    }
}
