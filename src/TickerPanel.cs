/*
 * Scrolls a ticker sideways without end by moving two copies of the same headline, body and
 * description past each other. SetText writes the text into both copies and, once a frame has
 * passed, places the second copy right after the first. Update shifts both copies left each frame
 * and wraps whichever one has fully left the view to the far side of the other. ShowRankChange
 * tints both body texts, and Update fades them back to white.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/// <summary>
/// We'll have a scroller on the top of the tournament panels.
/// 
/// Tourney Name - Where you are: 2-1   10th  -  Change of scene/update of some sort: You And This Person Are Now 2nd & 3rd (For Example)   -   Description (this tourney shuts down in 30 minutes"  - ....   Tourney Name - Where you are, etc. etc.
/// </summary>
public class TickerPanel : MonoBehaviour
{
    public RectTransform ContentContainer1;
    public RectTransform ContentContainer2;

    public Text Content1HeadlineText;
    public Text Content1BodyText;
    public Text Content1DescriptionText;

    public Text Content2HeadlineText;
    public Text Content2BodyText;
    public Text Content2DescriptionText;

    /// <summary>
    /// Set only while a rank-change tint is fading; Update clears it when the tween completes.
    /// </summary>
    BasicTween colorTween;
    Color changedColor;
    static EaseFuntion blr;

    private string mHeadlineText = string.Empty;
    private string mBodyText = string.Empty;
    private string mDescriptionText = string.Empty;


public void OnEnable()
{
    StartCoroutine(PositionText());
}
    //Set the ticker text
    public void SetText(string headline, string body, string description)
    {
        // The added dashes separate the three parts as the text loops, e.g. "A -", then the body,
        // then "- B -".
        mHeadlineText = headline + " -";
        mBodyText = body;
        mDescriptionText = "- " + description + " -";
        
        Content1HeadlineText.text = mHeadlineText;
        Content2HeadlineText.text = mHeadlineText;
        Content1BodyText.text = mBodyText;
        Content2BodyText.text = mBodyText;
        Content1DescriptionText.text = mDescriptionText;
        Content2DescriptionText.text = mDescriptionText;

        // A coroutine cannot start on an inactive object; OnEnable repositions the copies when the
        // object is enabled again.
        if (isActiveAndEnabled)
        {
            StartCoroutine(PositionText());
        }
    }

    public void Update()
    {
        float leftX = ContentContainer1.anchoredPosition.x;
        float rightX = ContentContainer2.anchoredPosition.x;

        // Movement is per frame, not per second: at 60 frames per second the ticker moves 60 units
        // a second.
        leftX -= 1.0f;
        rightX -= 1.0f;

        // Example: a 500-wide first copy that reaches x = -501 is moved to the second copy's x
        // plus its width, so it follows right behind it.
        if (leftX < -ContentContainer1.sizeDelta.x)
        {
            leftX = rightX + ContentContainer2.sizeDelta.x;
        }

        if (rightX < -ContentContainer2.sizeDelta.x)
        {
            rightX = leftX + ContentContainer1.sizeDelta.x;
        }

        ContentContainer1.anchoredPosition = new Vector2(leftX, 0);
        ContentContainer2.anchoredPosition = new Vector2(rightX, 0);

        if (colorTween != null)
        {
            colorTween.Update();
            Content1BodyText.color = Color.Lerp(changedColor, Color.white, colorTween.value);
            Content2BodyText.color = Color.Lerp(changedColor, Color.white, colorTween.value);

            if (colorTween.IsComplete)
            {
                Content1BodyText.color = Color.white;
                Content2BodyText.color = Color.white;
                colorTween = null;
            }
        }
    }

    IEnumerator PositionText()
    {
        // Waits one frame before reading sizeDelta, so a size that changes after the new text is
        // set can be used.
        yield return null;

        ContentContainer1.anchoredPosition = new Vector2(0, 0);
        ContentContainer2.anchoredPosition = new Vector2(ContentContainer1.sizeDelta.x, 0);
    }

    public void ShowRankChange(bool movedUp)
    {
        if (movedUp)
        {
            changedColor = Color.green;
        }
        else
        {
            changedColor = Color.red;
        }

        Content1BodyText.color = changedColor;
        Content2BodyText.color = changedColor;

        colorTween = new BasicTween(0, 1, 1, Ease.ExpoEaseOut, 5);
    }
}
