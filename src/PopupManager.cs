/*
 * Shows floating text popups that rise, tint, scale and fade in over a set duration, reusing their
 * objects through three singly linked lists chained by mNext: active, waiting and unused.
 * CreatePopup pushes a popup onto the active list, or queues it at the waiting tail when another
 * active popup under the same parent is still in the first 60% of its life, so popups sharing a
 * parent are staggered. Update advances active popups, returns finished ones to the unused pool,
 * then promotes waiting popups whose parent is clear. Initialize must run before the first popup
 * is created so the prefab is loaded.
 */
using UnityEngine;

public class PopupManager
{
		/// <summary>
		/// One popup's object and animation state; mNext links it into whichever of the three lists
		/// currently holds it, and every move unlinks it before relinking.
		/// </summary>
		public class Popup
		{
				public GameObject mGameObject;
				public TextMesh mTextMesh;
				public Vector3 mVel = Vector3.zero;
				public Color mStartColor;
				public Color mEndColor;
				public float mStartSize;
				public float mEndSize;
				public float mDuration;
				public Popup mNext;
				/// <summary>
				/// Elapsed seconds, advanced only while the popup is on the active list; a waiting
				/// popup keeps zero from creation.
				/// </summary>
				public float mETime;
		}


		static PopupManager s_Instance;
		public static PopupManager Instance
		{
				get
				{
						if ( s_Instance == null ) {
								s_Instance = new PopupManager();
						}
						return s_Instance;
				}
		}


		Effect[] mEffects;
		Popup mActivePopups;
		Popup mWaiting;
		Popup mUnusedPopups;
		GameObject mPopupPrefab;





		public void Initialize()
		{
				mPopupPrefab = Resources.Load<GameObject>("VFX/PopupPrefab");
		}





		public void Update( float dTime )
		{
				Popup p = mActivePopups;
				Popup prev = mActivePopups;

				// FIRST UPDATE ACTIVE POPUPS
				while ( p != null ) {

						// UpdatePopup returns false once elapsed time reaches the duration; the
						// object stays enabled but fully transparent, and is detached so it stops
						// following its old parent.
						if ( UpdatePopup( p, dTime ) == false ) {

								// THIS ALSO REMOVES PARENT
								p.mGameObject.transform.SetParent( null );

								// REMOVE IF PLAYED THROUGH
								if ( prev == p ) {
										// REMOVE HEAD
										prev = mActivePopups = mActivePopups.mNext;
										p.mNext = mUnusedPopups;
										mUnusedPopups = p;
										p = prev;
								} else {
										// REMOVE NEXT (NOT HEAD)
										prev.mNext = p.mNext;
										p.mNext = mUnusedPopups;
										mUnusedPopups = p;
										p = prev.mNext;
								}
						} else {
								prev = p;
								p = p.mNext;
						}
				}



				// MOVE POPUPS THAT SHOULD BE READY FOR UPDATE
				p = mWaiting;
				prev = mWaiting;
				while ( p != null ) {
						// A promoted popup lands at the active head with zero elapsed time, so a
						// later waiting popup with the same parent still sees it and keeps
						// waiting; with a positive duration at most one popup per parent is
						// promoted per Update.
						if ( ShouldPopupWait( p ) == false ) {
								if ( prev == p ) {
										// REMOVE HEAD
										prev = mWaiting = mWaiting.mNext;
										p.mNext = mActivePopups;
										mActivePopups = p;
										p = prev;
								} else {
										// REMOVE NEXT (NOT HEAD)
										prev.mNext = p.mNext;
										p.mNext = mActivePopups;
										mActivePopups = p;
										p = prev.mNext;
								}
						} else {
								prev = p;
								p = p.mNext;
						}
				}
		}
	
	
	
	
	public void CreatePopup( Transform parent, float startSize, float endSize, Color startColor, Color endColor, float duration, string text )
		{
				Popup p = GetNewPopup();
				// Passing false keeps the local offset as given, so the popup starts 0.2 units
				// above the parent's origin and rises at 0.5 units per second.
				p.mGameObject.transform.SetParent( parent, false );
		p.mGameObject.transform.localPosition = new Vector3( 0f, 0.2f, 0f );
				p.mGameObject.SetActive( true );

				Vector3 vel = new Vector3( 0f, 0.5f, 0f );
				p.mVel = vel;

				p.mDuration = duration;
				p.mEndColor = endColor;
				p.mStartColor = startColor;
				p.mStartSize = startSize;
				p.mEndSize = endSize;

				// The zero-time UpdatePopup call below applies the start colour at zero alpha and
				// the start scale before the first frame; with a duration of zero it sets
				// transparent white instead, and the next Update removes it.
				p.mETime = 0f;

				p.mTextMesh.text = text;

				// INITIALIZE
				UpdatePopup( p, 0f );

				// ACTIVE OR WAITING?
				if ( ShouldPopupWait( p ) ) {
						// Appending at the tail keeps popups for the same parent in creation
						// order.
						p.mNext = null;
						if ( mWaiting == null ) {
								mWaiting = p;
						} else {
								Popup q = mWaiting;
								while ( q.mNext != null ) {
										q = q.mNext;
								}
								q.mNext = p;
						}
				} else {
						p.mNext = mActivePopups;
						mActivePopups = p;
				}
		}







		Popup GetNewPopup()
		{
				Popup ret = null;
				if ( mUnusedPopups != null ) {
						ret = mUnusedPopups;
						mUnusedPopups = mUnusedPopups.mNext;
				} else {
						ret = new Popup();

						// Only new objects come from the prefab; the TextMesh must sit on its
						// first child.
						ret.mGameObject = GameObject.Instantiate<GameObject>( mPopupPrefab );
						ret.mTextMesh = ret.mGameObject.transform.GetChild(0).GetComponent<TextMesh>();
				}
				return ret;
		}

		bool UpdatePopup( Popup popup, float dTime )
		{
				Vector3 pos = popup.mGameObject.transform.localPosition;
				pos += popup.mVel * dTime;
				popup.mGameObject.transform.localPosition = pos;

				popup.mETime += dTime;

				// ROTATE TO CAMERA
				popup.mGameObject.transform.LookAt( Camera.main.transform.position );




				// AFTER DURATION, HIDE THIS POPUP
				if ( popup.mETime < popup.mDuration ) {
						// Colour follows normal linearly, but alpha = sin(normal·π/2) eases from 0
						// toward 1 and also drives scale; with sizes 1 to 2 at half the duration,
						// alpha ≈ 0.707, so scale ≈ 1.71 while colour is halfway.
						float normal = popup.mETime / popup.mDuration;
						float alpha = Mathf.Sin( 0.5f * normal * Mathf.PI );
						Color c = Color.Lerp( popup.mStartColor, popup.mEndColor, normal );
						c.a = alpha;
						popup.mTextMesh.color = c;
						float s = popup.mStartSize + ( popup.mEndSize - popup.mStartSize ) * alpha;
						popup.mGameObject.transform.localScale = new Vector3( s, s, s );
						return true;
				} else {
						popup.mTextMesh.color = new Color( 1f, 1f, 1f, 0f );
				}
				return false;
		}

		bool ShouldPopupWait( Popup popup )
		{
				// CHECK CURRENTLY ACTIVE POPUPS
				Popup active = mActivePopups;
				while ( active != null ) {
						// A duration of 2 seconds blocks same-parent popups until 1.2 seconds have
						// passed; the popup being tested is never on the active list here, so it
						// cannot block itself.
						if ( ( active.mGameObject.transform.parent == popup.mGameObject.transform.parent ) && ( active.mETime < ( active.mDuration * 0.6f ) ) ) {
								return true;
						}
						active = active.mNext;
				}
				return false;
		}

}
