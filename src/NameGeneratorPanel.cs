using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tumbler of the name generator: a word from the first or the second name list. GenerateName
/// rolls a new word; Value is its index in the list (what the player's save and the server keep)
/// and Name the word shown.
/// </summary>
public class NameGeneratorPanel : MonoBehaviour
{
    public Text NameText;
    // Set on the panel of the second word; the first word's panel leaves it off.
    public bool SecondName;

    private int value = -1;
    private string _name = string.Empty;

    public int Value
    {
        get
        {
            return value;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    /// <summary>
    /// Rolls a random word of this panel's list.
    /// </summary>
    public void GenerateName()
    {
        int index;
        _name = SecondName ? NameGeneratorUtility.GetRandomSecondName(out index) : NameGeneratorUtility.GetRandomFirstName(out index);
        value = index;
        NameText.text = _name;
    }
}
