using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles translating text on a UI text component.
/// </summary>
[RequireComponent(typeof(Text))]
public class ParserItem : MonoBehaviour {
  private Text mText;
  public string mKey;

  void Start() {
    // The component is fetched before registering, so the translator never receives an item whose
    // text field is unset.
    this.mText = GetComponent<Text>();
    Translator.Instance.AddItem(this);
  }

  public string GetText() {
    return mText.text;
  }

  public void SetText(string i_text) {
    mText.text = i_text;
  }

  /// <summary>
  /// Sets the font to use.
  /// </summary>
  public void SetFont(Font font) {
    // A null font leaves the label's current font in place.
    if ( font == null ) {
      return;
    }

    mText.font = font;
  }
}
