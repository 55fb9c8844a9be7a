/*
 * Presents a level-up blade part inside a container. Open reparents and poses the part and starts
 * a scale-in and a two-turn spin. Update drives both tweens until the spin completes, and Close
 * hides the part. The part's first child keeps spinning slowly on its own.
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelUpPartController : MonoBehaviour {

	public GameObject container;
	
	private LevelUpPartObject levelUpPart;

	private BasicTween scaleTween;
	private BasicTween rotateTween;
	private bool _open;
	private bool _openComplete;
	private float rotationSpeed = 10f;
	private float rotationDirection = 1f;
    private GameObject bladePartGeo;
	
	/// <summary>
	/// Counter-spinning layers turn the other way, both in the 720-degree intro spin and in the
	/// idle spin.
	/// </summary>
	public void Open(LevelUpPartObject levelUpPart, float fuse) {
		this.levelUpPart = levelUpPart;

		if(levelUpPart.bladePart is BladeLayer)
		{
			if(((BladeLayer)levelUpPart.bladePart).CounterSpin)
			{
				rotationDirection = -1f;
			}
			else
			{
				rotationDirection = 1f;
			}
		}
		else
		{
			rotationDirection = 1f;
		}
        
        this.bladePartGeo = levelUpPart.gameObject.transform.GetChild(0).gameObject;
		
		this.levelUpPart.gameObject.SetActive(true);
		this.levelUpPart.gameObject.transform.SetParent(container.transform);
		this.levelUpPart.gameObject.transform.localPosition = new Vector3 (0, this.levelUpPart.offsetY, -100);
		this.levelUpPart.gameObject.transform.localScale = new Vector3 (500, 500, 500);
		this.levelUpPart.gameObject.transform.eulerAngles = new Vector3 (this.levelUpPart.tilt, 0, 0);
		Utility.SetLayer(this.levelUpPart.gameObject.transform, gameObject.layer);

		scaleTween = new BasicTween(0.1f, 1.0f, 0.35f, Ease.ExpoEaseOut, fuse);
		// Applies the tween's start value now so the container never shows at its previous scale.
		container.transform.localScale = new Vector3(scaleTween.value, scaleTween.value, 1);
		rotateTween = new BasicTween(0, 720 * rotationDirection, 1.25f, Ease.ExpoEaseOut, fuse);
		rotateTween.AddEventListener("complete", onOpenComplete);

		// Hidden until the scale tween reports it has started, so a fuse delay keeps the part out
		// of view.
		levelUpPart.gameObject.SetActive(false);

		_open = true;
		_openComplete = false;
	}

	public void Close() {
		if (levelUpPart != null) {
			levelUpPart.gameObject.SetActive(false);
		}
		_open = false;
		_openComplete = false;
		if(rotateTween != null)
		{
			rotateTween.RemoveEventListener("complete", onOpenComplete);
		}
	}

	public void Update() {
		if (_open && !_openComplete) {
			float scale = scaleTween.Update();
			container.transform.localScale = new Vector3(scale,scale,1);
			if (scaleTween.HasStarted) {
				levelUpPart.gameObject.SetActive(true);
			}

			float rot = rotateTween.Update();
			levelUpPart.gameObject.transform.eulerAngles = new Vector3(levelUpPart.gameObject.transform.eulerAngles.x, rot, levelUpPart.gameObject.transform.eulerAngles.z);
		}
        if(bladePartGeo != null){
			// Rotate takes degrees, so this turns 10 degrees per second, reversed for
			// counter-spin.
			bladePartGeo.transform.Rotate(0,rotationSpeed * Time.deltaTime * rotationDirection,0);
		}
		
	}
		
	void onOpenComplete() {
		rotateTween.RemoveEventListener("complete", onOpenComplete);
		_openComplete = true;
	}

}
