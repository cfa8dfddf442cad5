// Stand-in for Crosstales Bad Word Filter (Crosstales.BWF.Manager.BadWordManager): masks listed words with '*'.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Crosstales.BWF.Manager
{
    public static class BadWordManager
    {
        // Word lists by source name; empty unless the host sets them.
        public static readonly Dictionary<string, List<string>> Sources = new Dictionary<string, List<string>>();

        // Simple check matches anywhere in the text (for scripts without spaces); otherwise whole words only.
        public static bool isSimpleCheck;

        public static string ReplaceAll(string text, string sourceName)
        {
            if (string.IsNullOrEmpty(text) || !Sources.TryGetValue(sourceName, out List<string> words))
            {
                return text;
            }
            foreach (string word in words)
            {
                if (string.IsNullOrEmpty(word))
                {
                    continue;
                }
                string pattern = isSimpleCheck ? Regex.Escape(word) : @"\b" + Regex.Escape(word) + @"\b";
                text = Regex.Replace(text, pattern, m => new string('*', m.Length), RegexOptions.IgnoreCase);
            }
            return text;
        }
    }
}
