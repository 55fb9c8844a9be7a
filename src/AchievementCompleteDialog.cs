/*
 * Shows the description of the achievement that was just completed, plays a prompt sound and asks
 * the dialog manager to hide this dialog by name after three seconds. On exit, the panel slides to
 * (0, 100) over half a second, and Exited is reported when that finishes. Every frame, the text,
 * font size and rect size are copied onto the second display text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementCompleteDialog : DialogController
{
    public GameObject Panel;
    public Text DescriptionText;

    public Text DescriptionTextDisplay;

    public RectTransform DescriptionTextRect;
    public RectTransform DescriptionTextRectDisplay;

    public override void Enter()
    {
        base.Enter();
        DescriptionText.text = AchievementManager.Instance.CompletedAchievementDescription;
        AudioManager.Instance.PlayCue("Audio/Cues/MessagePrompt_General", 100, false);
        // The coroutine runs on this component, so the timed Hide starts counting from entry.
        StartCoroutine(ShowPrompt());

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Panel.AnimateUIPositionTo(new Vector2(0, 100), 0.5f, EaseMode.In, EaseType.Quartic, null, 0f, Exited);
    }

    public void Update()
    {
        DescriptionTextDisplay.text = DescriptionText.text;
        DescriptionTextDisplay.fontSize = DescriptionText.fontSize;
        DescriptionTextRectDisplay.sizeDelta = DescriptionTextRect.sizeDelta;
    }

    private IEnumerator ShowPrompt()
    {
        yield return new WaitForSeconds(3);
        DialogManager.Instance.Hide("AchievementCompleteDialog");
    }
}
