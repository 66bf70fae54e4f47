using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game scripts. The collection helpers always return new
/// collections and leave their inputs untouched.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// A new list holding the items of a, then those of b.
    /// </summary>
    public static List<T> AddLists<T>(List<T> a, List<T> b)
    {
        List<T> result = new List<T>(a);
        result.AddRange(b);
        return result;
    }

    public static T[] ListToArr<T>(List<T> list)
    {
        return list.ToArray();
    }

    /// <summary>
    /// A new array one longer than arr, with item at the end.
    /// </summary>
    public static T[] AddToArray<T>(T[] arr, T item)
    {
        T[] result = new T[arr.Length + 1];
        arr.CopyTo(result, 0);
        result[arr.Length] = item;
        return result;
    }

    /// <summary>
    /// Whole milliseconds, rounded to the nearest. For example, 65.25 gives 65250.
    /// </summary>
    public static long SecondsToMilliseconds(float seconds)
    {
        return (long)Math.Round((double)seconds * 1000.0, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Minutes, seconds and hundredths, rounded to the nearest hundredth. For example, 65.25 gives
    /// "1:05.25" and 5 gives "0:05.00".
    /// </summary>
    public static string floatToTimeString(float time)
    {
        string sign = time < 0 ? "-" : string.Empty;
        long hundredths = (long)Math.Round(Math.Abs((double)time) * 100.0, MidpointRounding.AwayFromZero);
        long minutes = hundredths / 6000;
        long seconds = (hundredths / 100) % 60;
        long fraction = hundredths % 100;
        return sign + minutes + ":" + seconds.ToString("00") + "." + fraction.ToString("00");
    }

    /// <summary>
    /// Eases from one value to another with 6t^5 - 15t^4 + 10t^3, t clamped to 0..1, so the curve
    /// starts and ends with no speed and no acceleration. t 0.5 gives the midpoint.
    /// </summary>
    public static float SmootherStep(float from, float to, float t)
    {
        t = Mathf.Clamp01(t);
        t = t * t * t * (t * (t * 6f - 15f) + 10f);
        return from + (to - from) * t;
    }

    /// <summary>
    /// Opens the mail app with a new message. Subject and body are escaped for the address.
    /// </summary>
    public static void SendEmail(string toEmail, string subject, string body)
    {
        string url = "mailto:" + toEmail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body);
        Application.OpenURL(url);
    }
}
