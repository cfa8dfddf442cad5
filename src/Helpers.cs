using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Unix time conversions and the MD5 digests used for auth parameters and receipt checks.
/// </summary>
public static class Helpers
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static double GetTimeStamp()
    {
        return ConvertToUnixTimestamp(DateTime.UtcNow);
    }

    public static double ConvertToUnixTimestamp(DateTime date)
    {
        return (date.ToUniversalTime() - epoch).TotalSeconds;
    }

    public static DateTime ConvertFromUnixTimestamp(double timestamp)
    {
        return epoch.AddSeconds(timestamp);
    }

    // Lowercase hex of the MD5 of the UTF-8 text.
    public static string Md5Sum(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        StringBuilder sb = new StringBuilder(32);
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
