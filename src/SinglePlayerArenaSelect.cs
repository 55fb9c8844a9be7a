/*
 * Shows one arena's thumbnail and name for the arena picker. NextArena and PrevArena slide the
 * thumbnail out to one side, swap the sprite when that exit tween completes, then slide it in from
 * the other side, with tweening true for the whole two-step run. Update drives the active tween
 * into the thumbnail's x position and, whenever the name text's width changes, restarts a tween
 * that widens the name mask from zero to reveal it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// This class handles the bits of the single player arena select that both the splash screen and the ingame versions use.
/// </summary>
public class SinglePlayerArenaSelect : UnityEngine.MonoBehaviour {

	[SerializeField] GameObject leftArrow;
	[SerializeField] GameObject rightArrow;
	[SerializeField] Image thumb;
	[SerializeField] GameObject headlineContainer;
	[SerializeField] RectTransform arenaNameMaskRect;
	[SerializeField] Text arenaName;
	[SerializeField] CanvasGroup arenaNameCanvasGroup;
	private bool _enabled = true;

	private ArenaDesc currentArena;

	private BasicTween exitRight;
	private BasicTween exitLeft;
	private BasicTween enterRight;
	private BasicTween enterLeft;
	private BasicTween maskTween;
	private BasicTween currentTween;

	/// <summary>
	/// True from NextArena or PrevArena until the enter tween completes; Update moves the thumbnail
	/// only while it is set.
	/// </summary>
	public bool tweening = false;

	/// <summary>
	/// Last name width seen by Update; the -1 set in UpdateArena guarantees a mismatch.
	/// </summary>
	private float currentArenaNameWidth;

	public void Init ( ArenaDesc arenaDescription ) {

		arenaName.text = arenaDescription.ArenaName.ToUpper();
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		// Exit tweens move the thumbnail 500 units off to one side in 0.15 s; enter tweens bring
		// it back from 500 units on the other side in 0.25 s.
		exitRight = new BasicTween(0, 500, 0.15f, Ease.QuartEaseIn, 0);
		exitLeft = new BasicTween(0, -500, 0.15f, Ease.QuartEaseIn, 0);
		enterRight = new BasicTween(500, 0, 0.25f, Ease.ExpoEaseOut, 0);
		enterLeft = new BasicTween(-500, 0, 0.25f, Ease.ExpoEaseOut, 0);

		currentArena = arenaDescription;
		ChangeThumbSprite();
	}

	/// <summary>
	/// Setting it shows or hides both arrow objects together; the getter only reports the last
	/// value set.
	/// </summary>
	public bool Enabled {
		get{
			return _enabled;
		}
		set{
			leftArrow.SetActive(value);
			rightArrow.SetActive(value);
			_enabled = value;
		}
	}

	public void NextArena () {
		tweening = true;
		exitLeft.Reset();
		currentTween = exitLeft;		
		currentTween.AddEventListener("complete", onExitLeftComplete);
	}

	public void PrevArena () {
		tweening = true;
		exitRight.Reset();
		currentTween = exitRight;		
		currentTween.AddEventListener("complete", onExitRightComplete);
	}

	private void ChangeThumbSprite () {
		Sprite i = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + currentArena.Thumbnail);
		thumb.sprite = i;
	}

	/// <summary>
	/// Only the name and stored arena change here; the thumbnail sprite is reloaded from
	/// currentArena when an exit tween completes, so the arena set here is the one that slides in.
	/// </summary>
	public void UpdateArena (ArenaDesc arenaDescription) {

		arenaName.text = string.Empty;
		arenaNameCanvasGroup.alpha = 0;
		// The name stays transparent until the next Update, which sees a changed width.
		currentArenaNameWidth = -1;
		arenaName.text = arenaDescription.ArenaName.ToUpper();
		currentArena = arenaDescription;
	}

	public void Update () {

		if ( tweening && currentTween != null ) {
			float val = currentTween.Update();
			thumb.transform.localPosition = new Vector3(val, 0, 0);
		}

		float t = arenaName.GetComponent<RectTransform>().sizeDelta.x;

		if ( t != currentArenaNameWidth ) {
			currentArenaNameWidth = t;
			// Mask target is the text width plus 10, e.g. a 240-wide name grows the mask to 250,
			// at a fixed height of 100.
			maskTween = new BasicTween(0, currentArenaNameWidth + 10, 0.5f, Ease.ExpoEaseOut, 0.1f);
			arenaNameMaskRect.sizeDelta = new Vector2( maskTween.value, 100 );
			arenaNameCanvasGroup.alpha = 1;
		}

		if ( maskTween != null ) {
			float val = maskTween.Update();
			arenaNameMaskRect.sizeDelta = new Vector2( val, 100 );
		}

	}

	/*
	 * PRIVATE METHODS BELOW
	 */

	private void onExitLeftComplete () {
		// Unsubscribes first, then places the thumbnail at the reset enter tween's value before
		// swapping the sprite, so the new image starts from the enter tween's starting offset
		// rather than the centre.
		currentTween.RemoveEventListener("complete", onExitLeftComplete);
		enterRight.Reset();
		currentTween = enterRight;
		thumb.transform.localPosition = new Vector3(currentTween.value, 0, 0);
		ChangeThumbSprite();
		
		currentTween.AddEventListener("complete", onEnterRightComplete);
	}

	/// <summary>
	/// Ends the sequence: clearing currentTween and tweening stops Update from moving the
	/// thumbnail.
	/// </summary>
	private void onEnterRightComplete () {
		currentTween.RemoveEventListener("complete", onEnterRightComplete);
		currentTween = null;
		tweening = false;
	}

	private void onExitRightComplete () {
		currentTween.RemoveEventListener("complete", onExitRightComplete);
		enterLeft.Reset();
		currentTween = enterLeft;
		thumb.transform.localPosition = new Vector3(currentTween.value, 0, 0);
		ChangeThumbSprite();

		currentTween.AddEventListener("complete", onEnterLeftComplete);
	}

	private void onEnterLeftComplete () {		
		currentTween.RemoveEventListener("complete", onEnterLeftComplete);
		currentTween = null;
		tweening = false;
	}


	float Alpha {
		get{
			return gameObject.GetComponent<CanvasGroup>().alpha;
		}set{
			gameObject.GetComponent<CanvasGroup>().alpha = value;
		}
	}
}
