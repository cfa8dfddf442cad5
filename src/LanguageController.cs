using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Translates message keys into the current language. The keys are English texts or set below, so
/// English needs no file; another language is read in Awake from "lang_[code].txt" in the
/// data folder, one "key[tab]text" pair a line. A key without a text comes back as it is, since
/// server reasons and already translated texts are passed through again.
/// </summary>
public class LanguageController : MonoBehaviour
{
    public string language = "en";

    private Dictionary<string, string> texts = new Dictionary<string, string> { { "Looted", "Looted %s" } };

    void Awake()
    {
        string path = Path.Combine(Application.persistentDataPath, "lang_" + language + ".txt");
        if (language == "en" || !File.Exists(path))
        {
            return;
        }

        foreach (string line in File.ReadAllLines(path))
        {
            int tab = line.IndexOf('\t');
            if (tab > 0)
            {
                texts[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
    }

    public string Translate(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
