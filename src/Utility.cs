using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by many classes: a reusable string builder, length-prefixed UTF-8 strings
/// for the binary save data, layers of object trees, list shuffling and event date labels.
/// </summary>
public static class Utility
{
    /// <summary>
    /// A shared builder for short labels; callers clear it (Length = 0) before use. Main thread
    /// only.
    /// </summary>
    public static StringBuilder s_StringBuilder = new StringBuilder(256);

    /// <summary>
    /// Writes the UTF-8 byte count as an int, then the bytes (the same layout the save file uses
    /// for its ids).
    /// </summary>
    public static void WriteString(BinaryWriter writer, string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
        writer.Write(bytes.Length);
        writer.Write(bytes);
    }

    public static string ReadString(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        byte[] bytes = reader.ReadBytes(count);
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Puts root and everything under it on layer (e.g. so a blade shows in the camera that
    /// renders its container).
    /// </summary>
    public static void SetLayer(Transform root, int layer)
    {
        if (root == null)
            return;

        root.gameObject.layer = layer;
        for (int i = 0; i < root.childCount; i++)
            SetLayer(root.GetChild(i), layer);
    }

    /// <summary>
    /// Shuffles list in place (Fisher-Yates).
    /// </summary>
    public static void ShuffleList<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    /// <summary>
    /// "Mar 5" style.
    /// </summary>
    public static string FormatDateMonth(DateTime date)
    {
        return date.ToString("MMM d", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "Mar 5 - 12" within one month, "Mar 28 - Apr 3" across months, with the year on both ends
    /// when the range crosses a year.
    /// </summary>
    public static string FormatDateRange(DateTime start, DateTime end)
    {
        if (start.Year != end.Year)
        {
            return start.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) + " - " +
                   end.ToString("MMM d, yyyy", CultureInfo.InvariantCulture);
        }

        if (start.Month == end.Month)
            return FormatDateMonth(start) + " - " + end.Day.ToString(CultureInfo.InvariantCulture);

        return FormatDateMonth(start) + " - " + FormatDateMonth(end);
    }
}
