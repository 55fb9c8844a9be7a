using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player names are built from a first and a second word picked by index (the name tumblers), so
/// a name is stored and sent as two numbers.
/// </summary>
public static class NameGeneratorUtility
{
    public static readonly List<string> FirstNameList = new List<string>
    {
        "Blazing", "Silent", "Thunder", "Crimson", "Frozen", "Golden", "Iron", "Lucky",
        "Mighty", "Night", "Rapid", "Shadow", "Storm", "Swift", "Wild", "Cosmic",
        "Electric", "Fierce", "Hidden", "Lunar", "Royal", "Solar", "Turbo", "Vivid"
    };

    public static readonly List<string> SecondNameList = new List<string>
    {
        "Blader", "Comet", "Dragon", "Falcon", "Fang", "Flame", "Griffin", "Hawk",
        "Knight", "Lion", "Nova", "Phoenix", "Raven", "Rider", "Spinner", "Tiger",
        "Titan", "Viper", "Warrior", "Wolf", "Storm", "Cyclone", "Arrow", "Shark"
    };

    public static string GetFirstName(int index)
    {
        return GetName(FirstNameList, index);
    }

    public static string GetSecondName(int index)
    {
        return GetName(SecondNameList, index);
    }

    /// <summary>
    /// A random first word and its index.
    /// </summary>
    public static string GetRandomFirstName(out int index)
    {
        index = Random.Range(0, FirstNameList.Count);
        return FirstNameList[index];
    }

    public static string GetRandomSecondName(out int index)
    {
        index = Random.Range(0, SecondNameList.Count);
        return SecondNameList[index];
    }

    /// <summary>
    /// Logs words that appear twice in a list (two indexes would give the same name). Returns
    /// true when there are none.
    /// </summary>
    public static bool CheckForDuplicates()
    {
        return CheckList(FirstNameList, "first") & CheckList(SecondNameList, "second");
    }

    static bool CheckList(List<string> names, string listName)
    {
        bool unique = true;
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < names.Count; i++)
        {
            if (!seen.Add(names[i].ToLowerInvariant()))
            {
                Debug.LogWarning("Duplicate " + listName + " name: " + names[i] + " at " + i);
                unique = false;
            }
        }
        return unique;
    }

    static string GetName(List<string> names, int index)
    {
        if (index < 0 || index >= names.Count)
        {
            return string.Empty;
        }
        return names[index];
    }
}
