/*
 * Plays a two-step text tween: a 0.25-second scale from 1 to 1.1, then a 0.75-second bounce back
 * to 1.
 */
using Spine;
using UnityEngine;
using UnityEngine.Events;

public class IntroIntructionsController : MonoBehaviour {
	private static float WAIT_TIME = 3.5f;
	[SerializeField]
	private GameObject container;
	private float waitTimer = WAIT_TIME;
	private BasicTween scaleTween;
	private BasicTween bounceTween;
	private bool scaling;
	private bool bouncing;

	void Update() {
		
	}

	void AnimateText() {
		scaleTween = new BasicTween(1, 1.1f,0.25f, Ease.QuartEaseInOut);
		scaleTween.AddEventListener("complete", onScaleComplete);
		scaling = true;
		bouncing = false;
	}

	/// <summary>
	/// Detaches itself before the bounce starts. The flags mark which tween phase is current.
	/// </summary>
	void onScaleComplete() {
		scaleTween.RemoveEventListener("complete", onScaleComplete);
		bounceTween = new BasicTween(1.1f, 1.0f, 0.75f, Ease.BounceEaseOut);
		scaling = false;
		bouncing = true;
	}
}
