/*
 * Each frame, sums the headline and paragraph rect heights and shifts this object up by half that
 * sum times its Y scale, moving it only when the sum changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnboardingContent : MonoBehaviour
{
    [SerializeField]
    private RectTransform headlineRect = null;

    [SerializeField]
    private RectTransform paragraphRect = null;

    private float _contentHeight = 0f;

    private void Update()
    {
        float headline = headlineRect.sizeDelta.y;

        float paragraph = paragraphRect.sizeDelta.y;

        float finalHeight = headline + paragraph;

        // Heights 40 and 60 at scale 1 give y = 50; a zero sum never moves it.
        if (_contentHeight != finalHeight)
        {
            transform.localPosition = new Vector3(0f, (finalHeight / 2) * transform.localScale.y, 0f);
            _contentHeight = finalHeight;
        }
    }
}
