/*
 * Fills a tournament opponent card from a BladeDescription, showing upper-cased part names with
 * their levels, spirit icons, a boss border and one blade-type icon. Dimmer overlays show whether
 * the card is dimmed or completed. MarkComplete fades the dimmers in after a delay and then shows
 * the check, and Reveal fades them out. Both depend on the boss flag that LoadOpponent stores, so
 * LoadOpponent must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentCard : MonoBehaviour {

	public Text TopName;
	public Text TopLevel;
	public Text MiddleName;
	public Text MiddleLevel;
	public Text BottomName;
	public Text BottomLevel;

	public GameObject BossBorder;

	public SpiritIcon Spirit;
	public SpiritIcon DarkSpirit;

	public CanvasGroup Dimmer;
	public CanvasGroup SpiritDimmer;
	public CanvasGroup BossDimmer;

	public SpriteSheet CompletedCheck;

	public GameObject AttackIcon;
	public GameObject StaminaIcon;
	public GameObject DefenseIcon;
	public GameObject BalanceIcon;

	bool boss;

	public void LoadOpponent(BladeDescription description, bool isBoss, bool dim, bool completed)
	{
		boss = isBoss;

		TopName.text = BladeManager.Instance.GetTopPartName(description.Top.ObjectName).ToUpper();
		TopLevel.text = description.TopLevel.ToString();
		MiddleName.text = BladeManager.Instance.GetMiddlePartName(description.Middle.ObjectName).ToUpper();
		MiddleLevel.text = description.MiddleLevel.ToString();
		BottomName.text = BladeManager.Instance.GetBottomPartName(description.Bottom.ObjectName).ToUpper();
		BottomLevel.text = description.BottomLevel.ToString();

		BossBorder.SetActive(isBoss);

        var blade = BladeManager.Instance.GetBladeTop(description.Top);
		Spirit.iconName = blade.SpiritThumb;
        DarkSpirit.iconName = blade.SpiritThumb;

		Dimmer.alpha = dim ? 1 : 0;
		SpiritDimmer.alpha = completed ? 1 : 0;
		// The boss dimmer shows only when the card is both dimmed and a boss.
		BossDimmer.alpha = (dim && isBoss) ? 1 : 0;
		// An already completed card shows the check without replaying it: playOnEnable is off and
		// Stop is called.
		CompletedCheck.playOnEnable = !completed;
		CompletedCheck.gameObject.SetActive(completed);
		if (completed)
			CompletedCheck.Stop();

        Ability.AbilityType bladeType = description.GetBladeType();

        // At most one type icon is active, and none if the type matches none of the four.
        AttackIcon.SetActive(bladeType == Ability.AbilityType.ATTACK);
        StaminaIcon.SetActive(bladeType == Ability.AbilityType.STAMINA);
        DefenseIcon.SetActive(bladeType == Ability.AbilityType.DEFEND);
        BalanceIcon.SetActive(bladeType == Ability.AbilityType.BALANCED);
    }

	public void MarkComplete(float delay)
	{
		// Alphas are zeroed first so the fades below rise from transparent.
		Dimmer.alpha = 0;
		SpiritDimmer.alpha = 0;

		Dimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, delay);

		if (boss)
		{
			BossDimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, delay);
		}

		SpiritDimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, delay);

		// The check appears 0.25 s after the fades begin, once they have finished.
		CompletedCheck.delay = delay + 0.25f;
		CompletedCheck.gameObject.SetActive(true);
	}

	public void Reveal(float delay)
	{
		Dimmer.gameObject.FadeOut(0.25f, EaseMode.Out, EaseType.Quadratic, delay);
		if (boss)
		{
			BossDimmer.gameObject.FadeOut(0.25f, EaseMode.Out, EaseType.Quadratic, delay);
		}
	}
}
