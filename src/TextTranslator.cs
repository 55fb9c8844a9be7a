using UnityEngine;
using UnityEngine.UI;

public class TextTranslator : MonoBehaviour
{
  private string mPostTranslation = string.Empty;
  private Text mTextToTranslate;

  /// <summary>
  /// Used for text that should be all caps.
  /// </summary>
  public bool AllCaps;

  public string PostTranslation
  {
    get { return this.mPostTranslation; }

    set { this.mPostTranslation = value; }
  }

  // Use this for initialization
  void Start()
  {
    GetText();
    Translate();
  }

  /// <summary>
  /// Translates the current text value for the mTextToTranslate object.
  /// </summary>
  public void Translate()
  {
    GetText();
    // Text still equal to the stored result was already translated, so it is skipped rather than
    // run through the translator a second time.
    if (this.mTextToTranslate.text == this.mPostTranslation)
    {
      return;
    }

    // Each call re-translates the label's current text, so text set elsewhere after the last pass
    // is picked up; an unchanged translated result ends the call early.
    string translated = Translator.Instance.Token(this.mTextToTranslate.text);
    if (AllCaps)
    {
      translated = translated.ToUpper();
    }

    this.mTextToTranslate.text = translated;
    // The result is stored after upper-casing, so the comparison above matches caps labels too.
    this.mPostTranslation = this.mTextToTranslate.text;
    Font font = Translator.Instance.GetFont();
    if (font != null)
    {
      this.mTextToTranslate.font = font;
    }
  }

  /// <summary>
  /// Gets the text object for translating.
  /// </summary>
  private void GetText()
  {
    // The lookup runs only once; a missing component logs an error each call and leaves the field
    // null.
    if (this.mTextToTranslate != null)
    {
      return;
    }

    this.mTextToTranslate = this.gameObject.GetComponent<Text>();
    if (this.mTextToTranslate == null)
    {
      Debug.LogError("Couldn't find text component to translate.");
      return;
    }
  }
}
