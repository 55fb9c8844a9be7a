/*
 * Animates a results screen. Init reparents the given blade under bladeContainer. Open fades the
 * UI in and starts three depth tweens: blade and glow move toward the camera and the stadium is
 * pushed back to z 10. Update advances those tweens each frame while open, writing their values
 * into local z positions. The fog is re-placed every frame whether or not the screen is open, and
 * Open needs Init first because it positions the blade.
 */
using UnityEngine;

public class AvatarTrackResults : MonoBehaviour
{

	public float fadeEaseTime = 0.75f;
	public float bladeEaseTime = 0.75f;
	public float stadiumEaseTime = 2.5f;

	public float beginGlowZ = 8;
	public float endGlowZ = 3.5f;

	public float beginBladeZ = 6;
	public float endBladeZ = 1.5f;

	public float beginStadiumZ = 1;

	[SerializeField]
	private GameObject bladeContainer;
	[SerializeField]
	private GameObject glow;
	[SerializeField]
	private GameObject stadium;
	[SerializeField]
	private GameObject fog;

	public float glowY;
	public float bladeFuse;
	public float glowFuse;

	private float bladeX;
	public float bladeY = -0.15f;
	private float glowX;
	public float glowEaseTime = 0.75f;

	private BasicTween bladeTween;
	private BasicTween glowTween;
	private BasicTween stadiumTween;

	private bool _open;

	private SelroTor blade;


	/// <summary>
	/// Easing with parameters t elapsed time, b start value, c total change and d duration; halfway
	/// (t = d/2) this quintic ease-in gives b + c/32.
	/// </summary>
	private static EaseFuntion quintEaseIn = delegate (float t,float b,float c,float d) {
		return c * (t /= d) * t * t * t * t + b;
	};

	/// <summary>
	/// Mirror of quintEaseIn: at t = d/2 the shifted t is -0.5, so the result is b + c * 0.96875.
	/// </summary>
	private static EaseFuntion quintEaseOut = delegate (float t,float b,float c,float d) {
		return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
	};

	/// <summary>
	/// Quintic ease-in over the first half of d and ease-out over the second; the two halves meet
	/// at b + c/2.
	/// </summary>
	private static EaseFuntion quintEaseInOut = delegate (float t,float b,float c,float d) {
		if ((t /= d / 2) < 1) {
			return c / 2 * t * t * t * t * t + b;
		}
		return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
	};

	// Opening sequence
	public void Init (SelroTor blade) {

		this.blade = blade;

		blade.transform.parent = bladeContainer.transform;

		_open = false;
	}

	public void Open () {
		UIManager.Instance.FadeIn(true, true, fadeEaseTime);

		// Blade tween in
		bladeTween = new BasicTween(beginBladeZ, endBladeZ, bladeEaseTime, Ease.ExpoEaseOut, bladeFuse);
		blade.SetPosition(new Vector3(bladeX, bladeY, bladeTween.value) );

		// Glow tween in
		glowTween = new BasicTween(beginGlowZ, endGlowZ, glowEaseTime, Ease.ExpoEaseOut, glowFuse);
		glow.transform.localPosition = new Vector3(glowX, glowY, glowTween.value);

		// Stadium repulse!
		stadiumTween = new BasicTween(beginStadiumZ, 10, stadiumEaseTime, Ease.QuartEaseOut);
		stadium.transform.localPosition = new Vector3(0, 0, stadiumTween.value);

		// Set only after all three tweens exist, because Update dereferences them whenever this
		// flag is true.
		_open = true;

	}

	public void Close () {
		// Deactivating first stops further Update calls before Destroy takes effect at the end of
		// the frame.
		gameObject.SetActive(false);
		blade = null;
		Destroy(gameObject);
	}

	public void Update () {

		if (_open) {
			float val = bladeTween.Update();
			blade.SetPosition (new Vector3 (bladeX, bladeY, val));

			float val1 = glowTween.Update();
			glow.transform.localPosition = new Vector3(glowX, glowY, val1);

			float val2 = stadiumTween.Update();
			stadium.transform.localPosition = new Vector3(0, 0, val2);
		}

		// Calculate Screen.width and Screen.height
		// so you can specify an explicit depth from the
		// near clip plane that you want (we're using 5)
		float width = Screen.width ;
		float height = Screen.height ;
		var depth = 5 ;

		// Use those and Depth to multiply against
		// a Viewport coordinate - which uses a
		// range from 0 to 1 - and that will give
		// you the relative x, y, z you need
		var position = Camera.main.ScreenToWorldPoint(
			new Vector3(
				width / 2,
				-height * 2,
				depth
			)
		);

		// The point is horizontally centred and two screen heights below the screen's bottom edge;
		// its world coordinates are written into the fog's local position.
		fog.gameObject.transform.localPosition = new Vector3 ( position.x, position.y, position.z)	;

	}

	public bool IsOpen {
		get {
			return _open;
		}
	}

}
