/*
 * Shows floating damage numbers for one player's blade by polling its hit points and spirit damage
 * each frame. A drop since the previous frame is added to a running total and restarts a
 * 1.2-second timer. When that timer runs out, the total clears and the text hides. ApplyAnimation
 * turns the remaining time into alpha and scale for the pop-in and fade-out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitTracker : MonoBehaviour {

	public Text Damage;
	public Text BurstDamage;
	public int Player = 1;

	public const float ANIMATION_DELAY = 1.2f;
	public const float ANIMATE_IN = 0.25f;
	public const float ANIMATE_OUT = 0.25f;

	private CanvasGroup damageCanvas;
	private CanvasGroup burstDamageCanvas;

	/// <summary>
	/// These stay null until the first frame with a blade, so the starting value is recorded
	/// without counting as damage.
	/// </summary>
	private float? lastHitPoints;
	private float? lastBurstHitPoints;

	private float counter;
	private float burstCounter;
	private bool  firstBurst;

	private int damage;
	private int burstDamage;

	void OnEnable() {
		lastHitPoints = null;
		lastBurstHitPoints = null;
		counter = 0;
		damage = 0;
		firstBurst = true;
		damageCanvas = Damage.GetComponent<CanvasGroup>();
		burstDamageCanvas = BurstDamage.GetComponent<CanvasGroup>();
	}

	SelroTor GetBlade() {
		if (Player == 1) return BladeManager.Instance.GetLocalBlade();
		if (Player == 2) return BladeManager.Instance.GetRemoteBlade();
		return null;
	}

	/// <summary>
	/// The counter counts down from 1.2. Above 0.95 with the intro, t runs from 0 to 1, so scale
	/// shrinks from 1.2 to 1.0 while alpha rises from 0 to 1. Below 0.25, t = counter / 0.25
	/// shrinks and fades the text to nothing. In between, the text is fully shown.
	/// </summary>
	static void ApplyAnimation(Text text, CanvasGroup canvas, float counter, bool showIntro = true) {
		float inTime = ANIMATION_DELAY - ANIMATE_IN;
		if (showIntro && counter > inTime) {
			float t = 1 - (counter - inTime) / ANIMATE_IN;
			float scale = ANIMATION_DELAY - Mathf.Pow(t,2) * 0.2f;
			canvas.alpha = 1 - Mathf.Pow(1-t,4);
			text.rectTransform.localScale = new Vector3(scale,scale,1);
		}
		else if (counter < ANIMATE_IN) {
			float t = counter / ANIMATE_IN;
			float scale = Mathf.Pow(t,2);
			canvas.alpha = Mathf.Pow(t,4) ; 
			text.rectTransform.localScale = new Vector3(scale,scale,1);
		}
		else {
			canvas.alpha = 1;
			text.rectTransform.localScale = new Vector3(1,1,1);
		}
	}
	void Update() {
		var blade = GetBlade();
		if (blade == null) return;
		float hitPoints = blade.Attributes.GetHitPoints();
		// Inverted so that rising spirit damage reads as a drop, like lost hit points.
		float burstHitPoints = 1 - blade.Attributes.GetSpiritDamage();

		if (lastHitPoints.HasValue && hitPoints < lastHitPoints) {
			// Loss is counted in floored hundredths. A hit during the animation adds to the total
			// and restarts the timer, so the number keeps growing.
			damage += Mathf.FloorToInt((lastHitPoints.Value - hitPoints) * 100);
			counter = ANIMATION_DELAY;
		}
		lastHitPoints = hitPoints;

		if (lastBurstHitPoints.HasValue && burstHitPoints < lastBurstHitPoints) {
			firstBurst = burstDamage == 0;
			burstDamage += Mathf.FloorToInt((lastBurstHitPoints.Value - burstHitPoints) * 100);
			burstCounter = ANIMATION_DELAY;
		}
		lastBurstHitPoints = burstHitPoints;

		if (counter > 0) {
			counter -= Time.deltaTime;
			if (counter <= 0) {
				damage = 0;
				counter = 0;
			}
		}

		if (burstCounter > 0) {
			burstCounter -= Time.deltaTime;
			if (burstCounter <= 0) {
				burstDamage = 0;
				burstCounter = 0;
			}
		}

		if (damage == 0) {
			damageCanvas.alpha = 0;
		}
		else {
			Damage.text = "-" + damage;
			ApplyAnimation(Damage, damageCanvas, counter);
		}

		if (burstDamage == 0) {
			burstDamageCanvas.alpha = 0;
		}
		else {
			BurstDamage.text = "-" + burstDamage;
			ApplyAnimation(BurstDamage, burstDamageCanvas, burstCounter, false);
		}
	}

}
