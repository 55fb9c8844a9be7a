using UnityEngine.UI;

/// <summary>
/// A Text that can be revealed a character at a time (Prompt types its message out this way): only
/// the first MaxCharacters characters are shown.
/// </summary>
public class AnimatedText : Text
{
    private int mMaxCharacters = int.MaxValue;

    /// <summary>
    /// How many characters are shown.
    /// </summary>
    public int MaxCharacters
    {
        get { return mMaxCharacters; }
    }

    /// <summary>
    /// The part of the text that is shown.
    /// </summary>
    public string VisibleText
    {
        get
        {
            string full = text ?? string.Empty;
            return full.Length <= mMaxCharacters ? full : full.Substring(0, mMaxCharacters);
        }
    }

    public void SetMaxCharacters(int maxCharacters)
    {
        mMaxCharacters = maxCharacters < 0 ? 0 : maxCharacters;
    }
}
