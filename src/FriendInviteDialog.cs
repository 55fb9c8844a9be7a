/*
 * Brief friend invite prompt: entering plays a sound and hides itself after three seconds, and
 * exiting slides the panel to (0, 100) over half a second, reporting Exited only when that
 * animation ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FriendInviteDialog : DialogController
{
    public GameObject Panel;
	public Text UserNameLayoutText;
	public Text UserNameDisplayText;
	
	public override void Enter()
	{
		base.Enter ();
		AudioManager.Instance.PlayCue("Audio/Cues/MessagePrompt_General", 100, false);
        StartCoroutine(HidePrompt());
        Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
        Panel.AnimateUIPositionTo(new Vector2(0f, 100f), 0.5f, EaseMode.In, EaseType.Quartic, null, 0f, Exited);
	}

    private IEnumerator HidePrompt()
    {
        yield return new WaitForSeconds(3f);
        DialogManager.Instance.Hide("FriendInviteDialog", null);
    }
}
