/*
 * On each enable, fills the paragraph with translated text, its placeholder replaced by 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarTrackOnboarding : MonoBehaviour
{
    [SerializeField]
    private Text paragraphText;

    private void OnEnable()
    {
        string h = Translator.Instance.Token("onboarding_avatar_track_paragraph");
        h = h.Replace("#avatar_track_time", "4");
        this.paragraphText.text = h;
    }
}
