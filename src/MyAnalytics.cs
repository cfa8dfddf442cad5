/*
 * Formats game events as text: each public method builds its fixed wording from its arguments and
 * passes it to the private Log, the one place where the logging switch is checked.
 */
using UnityEngine;

/// <summary>
/// Game analytics: each event is written as one log line while logging is on; no service is
/// called.
/// </summary>
public static class MyAnalytics
{
    /// <summary>
    /// Static and public, so one switch covers every caller in the game; it starts on.
    /// </summary>
    public static bool logging = true;

    private static void Log(string line)
    {
        if (logging)
        {
            // Every line gets this prefix, e.g. LogClick("Play", "menu") gives "Analytics: click
            // menu: Play".
            Debug.Log("Analytics: " + line);
        }
    }

    public static void LogClick(string label, string category)
    {
        Log("click " + category + ": " + label);
    }

    public static void LogFail(string message, string category)
    {
        Log("fail " + category + ": " + message);
    }

    public static void LogSuccess(string message)
    {
        Log("success: " + message);
    }

    public static void LogWTF(string uid, string reason)
    {
        Log("wtf " + uid + ": " + reason);
    }

    public static void LogScreen(string screen)
    {
        Log("screen: " + screen);
    }

    public static void LogCombine(string itemTitle)
    {
        Log("combine: " + itemTitle);
    }

    public static void LogCraft(string itemTitle)
    {
        Log("craft: " + itemTitle);
    }

    public static void LogDead(string day, string detail)
    {
        Log("dead on day " + day + ": " + detail);
    }

    public static void LogGemExchange(string title, int gems)
    {
        Log("gem exchange " + title + ", gems left " + gems);
    }

    public static void LogTransaction(string isoCurrency, string localizedPrice, string productId, string platform)
    {
        // The text order differs from the parameter order: productId comes first, then price,
        // currency and platform.
        Log("transaction " + productId + " " + localizedPrice + " " + isoCurrency + " on " + platform);
    }
}
