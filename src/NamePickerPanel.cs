/*
 * Lets the user step through names in alphabetical order, wrapping at either end. It shows the
 * current name and raises OnNameChange after each change. The ID reported for the current name is
 * its position in the original, unsorted list passed to Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NamePickerPanel : MonoBehaviour {

    public Text NameText;

    private Dictionary<int, string> nameDictionary;
    private List<string> sortedNames;

    private List<string> generatorNames;

    private int currIndex;

    public delegate void NamePickerUpdateDelegate();
    public event NamePickerUpdateDelegate OnNameChange;

    public void Init(List<string> generatorNames)
    {
        this.generatorNames = generatorNames;

        nameDictionary = new Dictionary<int, string>();
        for (int i = 0; i < generatorNames.Count; ++i)
        {
            nameDictionary.Add(i, generatorNames[i]);
        }

        sortedNames = new List<string>();
        sortedNames.AddRange(generatorNames);
        sortedNames.Sort();

        currIndex = 0;
        // An empty list throws here, because index 0 is read straight away.
        SetName(sortedNames[currIndex]);
    }

    public void Reset()
    {
        currIndex = 0;
        SetName(sortedNames[currIndex]);
    }


    public int NameTumblerId
    {
        get
        {
            // Matches on case-insensitive text, so among duplicate names the first original index
            // wins. For example, originals ["b","a"] sort to ["a","b"], and sorted index 0 reports
            // ID 1. It returns -1 only if no name matches.
            foreach (KeyValuePair<int, string> kvp in nameDictionary)
            {
                if (kvp.Value.ToLower() == sortedNames[currIndex].ToLower())
                {
                    return kvp.Key;
                }
            }

            return -1;
        }
    }

    public void NextName()
    {
        if(currIndex == sortedNames.Count-1)
        {
            currIndex = 0;
        }
        else
        {
            ++currIndex;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow", 0, true);

        SetName(sortedNames[currIndex]);
    }

    public void PrevName()
    {
        if (currIndex == 0)
        {
            currIndex = sortedNames.Count - 1;
        }
        else
        {
            --currIndex;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow", 0, true);

        SetName(sortedNames[currIndex]);
    }

    void SetName(string name)
    {
        NameText.text = name;

        if(OnNameChange != null)
        {
            OnNameChange();
        }
    }
}
