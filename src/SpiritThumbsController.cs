/*
 * Loads a spirit's thumbnail prefab into a container and plays an optional scale-in when opened.
 * Init instantiates the prefab named by the id, Open either makes both panels visible at once or
 * starts two scale tweens that Update drives each frame, and Close destroys the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Handles the loading and toggling of spirit thumb animations.
/// </summary>
public class SpiritThumbsController : UnityEngine.MonoBehaviour {
	
	[SerializeField] GameObject thumbContainer;
	[SerializeField] GameObject basePanel;

	private BasicTween basePanelTween;
	private BasicTween thumbTween;

	private bool _animate;
	private bool _open;

	private string _currentSpiritID = string.Empty;
	private GameObject thumb;

	public void Init ( string id ) {
		_currentSpiritID = id;
		// If no prefab exists at the path, thumb stays null but the id is still recorded.
		GameObject o = Resources.Load( "UI/SpiritThumbs/" + id ) as GameObject;
		if ( o != null ) {
			thumb = Instantiate( o );
			thumb.transform.SetParent( thumbContainer.transform );
			thumb.transform.localScale = thumbContainer.transform.localScale;
			thumb.transform.localPosition = new Vector3( 0, 0, 0 );
		}
	}

	public void Open ( bool animate ) {

		_animate = animate;

		if ( _animate ) {
			// Base panel scales from 0.1 to 1 over 0.25 s and the thumb container from 0.3 to 1
			// over 0.35 s; both start invisible and each becomes opaque once its tween reports
			// HasStarted in Update.
			basePanel.GetComponent<CanvasGroup>().alpha = 0;
			basePanelTween = new BasicTween( 0.1f, 1, 0.25f, Ease.ExpoEaseOut, 0 );
			basePanel.transform.localScale = new Vector3( basePanelTween.value, basePanelTween.value, 1 );

			thumbContainer.GetComponent<CanvasGroup>().alpha = 0;
			thumbTween = new BasicTween( 0.3f, 1, 0.35f, Ease.ExpoEaseOut, 0.05f );
			thumbContainer.transform.localScale = new Vector3( thumbTween.value, thumbTween.value, 1 );
			thumbTween.AddEventListener( "complete", OnOpen );
		} else {
			basePanel.GetComponent<CanvasGroup>().alpha = 1;
			thumbContainer.GetComponent<CanvasGroup>().alpha = 1;
			OnOpen();
		}
		_open = false;
	}

	/// <summary>
	/// Destroys only the instantiated thumb; the recorded id stays, and Init must run again before
	/// Open shows a thumb.
	/// </summary>
	public void Close () {

		if ( thumbTween != null ) {
			thumbTween.RemoveEventListener( "complete", OnOpen );
		}

		if ( thumb != null ) { Destroy( thumb ); }

		thumb = null;

		_open = false;
	}

	private void Update () {
		if ( _animate && !_open ) {

			float val = basePanelTween.Update();
			basePanel.transform.localScale = new Vector3( val, val, 1 );
			if ( basePanelTween.HasStarted ) {
				basePanel.GetComponent<CanvasGroup>().alpha = 1;
			}

			float val2 = thumbTween.Update();
			thumbContainer.transform.localScale = new Vector3( val2, val2, 1 );
			if ( thumbTween.HasStarted ) {
				thumbContainer.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}

	public string CurrentSpiritID {
		get{
			return _currentSpiritID;
		}
	}

	private void OnOpen () {
		_open = true;
		if ( thumbTween != null ) {
			thumbTween.RemoveEventListener( "complete", OnOpen );
		}
	}
}
