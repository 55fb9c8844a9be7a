/*
 * Displays a stat as three stacked fill images that preview a change: a normal bar, a green gain
 * and a red loss. SetValue works out target fills, and Update eases each image toward its target
 * on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatBar : MonoBehaviour
{
    public Text StatName;

    public Image RedFillBar;
    public Image GreenFillBar;
    public Image NormalFillBar;
    float targetNormalFill = 0;
    float targetGreenFill = 0;
    float targetRedFill = 0;

    private void Update()
    {
        // Each frame closes 20% of the remaining gap, so a fill going from 0 toward 1 reads 0.2,
        // 0.36, 0.488 and so on, and the speed depends on the frame rate.
        NormalFillBar.fillAmount += ((targetNormalFill - NormalFillBar.fillAmount) * 0.2f);
        GreenFillBar.fillAmount += ((targetGreenFill - GreenFillBar.fillAmount) * 0.2f);
        RedFillBar.fillAmount += ((targetRedFill - RedFillBar.fillAmount) * 0.2f);
    }

    public void SetName( string statName )
    {
        StatName.text = statName;
        
    }

    public float GetWidth()
    {
        // Text width plus a 10 unit margin plus the bar's fixed 273 unit width.
        float SAFE_DISTANCE = 10;
        float textwidth = TextRect.sizeDelta.x;
        float imageWidth = 273;
        return textwidth + SAFE_DISTANCE + imageWidth;
    }

    RectTransform _textRect;
    public RectTransform TextRect
    {
        get
        {
            // Looked up once on first use and then cached.
            if(_textRect == null)
            {
                _textRect = StatName.GetComponent<RectTransform>();
            }
            return _textRect;
        }
    }

    public void SetValue( float baseVal, float diffValue, bool animate = true )
    {
        // With base 0.5 and diff 0.2, normal goes to 0.5 and green to 0.7, so the green part
        // beyond the normal bar marks the gain.
        if(diffValue > 0)
        {
            targetNormalFill = baseVal;
            targetGreenFill = baseVal + diffValue;
            targetRedFill = 0;
        }
        else if( diffValue < 0 )
        {
            // With base 0.5 and diff -0.2, normal shrinks to 0.3 while red stays at 0.5, so the
            // red part beyond the normal bar marks the loss.
            targetNormalFill = baseVal + diffValue;
            targetGreenFill = 0;
            targetRedFill = baseVal;
        }
        else
        {
            targetNormalFill = baseVal;
            targetGreenFill = 0;
            targetRedFill = 0;
        }
        // Without animation the bars jump straight to their targets, which also stops Update from
        // easing them afterwards.
        if(!animate)
        {
            NormalFillBar.fillAmount = targetNormalFill;
            GreenFillBar.fillAmount = targetGreenFill;
            RedFillBar.fillAmount = targetRedFill;
        }
    }
}
