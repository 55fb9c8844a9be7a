/*
 * Runs a video browser that pays coins for watching. Enter waits for VideoManager to sync, then
 * Build adds a background scene and BuildVideos creates one thumbnail per video and per ad, all
 * collected in mThumbs. Update polls until every thumbnail has loaded, then hides the loading
 * wheel and slides the grid in. Selecting a thumbnail slides it and its neighbours down, fades in
 * a tint, and resolves and plays the video full screen. It then slides them back and rewards a
 * first viewing that lasted over half the video's duration. The fields videoId and mCurrThumb
 * carry the selection through that chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class VideosDialog : DialogController
{
	public GameObject VideoThumbPrefab = null;
	public GameObject AdsThumb = null;
	public GameObject BackgroundScenePrefab = null;
	public ScrollGrid VideoGrid = null;
	public GameObject LoadingWheel = null;
	public Text LoadingWheelText = null;
	public GameObject PlayVideoTint = null;
	public Text VideoWatchResult = null;

	public GameObject AdsPopup = null;
	public ScrollGrid AdsVideoGrid = null;
	public GameObject Header = null;
	public Image AdsThumbImage = null;

	/// <summary>
	/// Background scene created in Build; its background follows the focused video, and Exit
	/// destroys it.
	/// </summary>
	private VideoSceneController mVideoScene = null;

	private bool mThumbsLoaded = false;
	private List<VideoThumbController> mThumbs = null;
	/// <summary>
	/// The selected thumbnail and its neighbours in mThumbs, moved out on selection and brought
	/// back in ReturnFromVideoPlayer.
	/// </summary>
	private VideoThumbController mPrevThumb = null;
	private VideoThumbController mCurrThumb = null;
	private VideoThumbController mNextThumb = null;

	private bool mAdMode = false;

	private int mVideoCoinReward = 1500;

	public override void Enter()
	{
		base.Enter ();

		AdsThumb.SetActive (false);
		AdsPopup.SetActive (false);

		StartCoroutine (LoadVideoData ());
	}

	private IEnumerator LoadVideoData()
	{
		// Building waits for the sync, so thumbnails are made from the synced video and ad lists.
		yield return VideoManager.Instance.SyncVideos ();
		Build ();
	}

	private void Build()
	{
		PlayVideoTint.SetActive (false);

		GameObject scene = (GameObject)Instantiate (BackgroundScenePrefab);
		scene.layer = SortingLayer.GetLayerValueFromName ("UI Background");
		mVideoScene = scene.GetComponent<VideoSceneController> ();

		LoadingWheel.SetActive (true);
		playerPanel.StoreButtonEnabled = false;

		if (PlayerSaveDataManager.Instance.NewVideosAvailable) 
		{
			PlayerSaveDataManager.Instance.NewVideosAvailable = false;
			PlayerSaveDataManager.Instance.SavePlayerData (false);
		}

		// Slide in off screen
		VideoGrid.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (1200.0f, 0.0f);

		// Entered is reported before any thumbnail exists; BuildVideos fills them in over the
		// following frames.
		StartCoroutine (BuildVideos ());
		Entered ();
	}

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);

		VideoGrid.OnFocusCellChange -= OnVideoFocusChange;
		if (mVideoScene != null)
			GameObject.DestroyImmediate (mVideoScene.gameObject);
		StopCoroutine (BuildVideos ());
		StopCoroutine (FadeOutForVideoLoading (0.0f));
		StopCoroutine (LoadVideo ());
		StopCoroutine (RewardPoints (0.0f));

		// mThumbs is still null if Exit runs before BuildVideos has created the list.
		for (int i = 0; mThumbs != null && i < mThumbs.Count; ++i) 
		{
			mThumbs [i].OnVideoSelect -= OnVideoSelect;
		}
		mThumbs = null;

		Exited ();
	}

	public void Update()
	{
		if(mThumbsLoaded == false)
		{
			// A null list means BuildVideos has not run yet; an empty list counts as loaded.
			bool loaded = true;

			if(mThumbs != null)
			{
				for(int i = 0; i < mThumbs.Count; ++i)
				{
					if(mThumbs[i].ThumbLoaded == false)
					{
						loaded = false;
					}
				}
			}
			else
			{
				loaded = false;
			}

			mThumbsLoaded = loaded;

			if(mThumbsLoaded == true)
			{
				// Make sure we have the ad authored
				Sprite thumbSprite = null;
				// The first ad thumbnail supplies the ad button's image; without any ad the button
				// stays hidden.
				for (int i = 0; i < mThumbs.Count; ++i) 
				{
					if (mThumbs [i].IsAd) 
					{
						thumbSprite = mThumbs [i].Thumb.sprite;
						break;
					}
				}

				if (thumbSprite != null) 
				{
					AdsThumb.SetActive (true);
					AdsThumbImage.sprite = thumbSprite;
				}
				else
				{
					AdsThumb.SetActive (false);
				}

				LoadingWheel.SetActive (false);
				VideoGrid.OnFocusCellChange += OnVideoFocusChange;
				// Called once directly so the background matches the focused cell before any focus
				// change happens.
				OnVideoFocusChange ();

				// Slide them in
				if (Parameter == 1 && thumbSprite != null) 
				{
					// With Parameter 1 and an ad present, the grid snaps in almost instantly after
					// 0.3 s and the ads popup opens; otherwise it slides in over half a second
					// after 0.5 s.
					VideoGrid.gameObject.AnimateUIPositionTo (new Vector2 (0.0f, 0.0f), 0.001f, EaseMode.Out, EaseType.Quartic, null, 0.3f);
					ShowAds ();
				}
				else
				{
					VideoGrid.gameObject.AnimateUIPositionTo (new Vector2 (0.0f, 0.0f), 0.5f, EaseMode.Out, EaseType.Quartic, null, 0.5f);
				}
			}
		}
	}

	public void OnBackClick()
	{
		((VideosState)GameStateManager.Instance.GetCurrentState ()).GoBack ();
	}

	public void CloseAds()
	{
		// Guarded by mAdMode, so repeated calls don't restart the header fade.
		if (mAdMode) 
		{
			Header.AnimateAlphaTo (1.0f, 0.1f, EaseMode.Out, EaseType.Quadratic, null, 0.0f);
			mAdMode = false;
			AdsPopup.SetActive (false);
		}
	}

	public void ShowAds()
	{
		// Hides the header while the ads popup is up; CloseAds reverses both.
		if (mAdMode == false) 
		{
			Header.AnimateAlphaTo (0.0f, 0.25f, EaseMode.In, EaseType.Quadratic, null, 0.0f);
			mAdMode = true;
			AdsPopup.SetActive (true);
		}
	}
	#region VIDEO_BUILD
	private IEnumerator BuildVideos()
	{
		// Give time for the scene to build
		yield return new WaitForSeconds (0.5f);

		// Videos go first and ads after them in the same list; each kind receives its own position
		// i, counted from zero, in Init.
		mThumbs = new List<VideoThumbController> ();
		for (int i = 0; i < VideoManager.Instance.VideoCount; ++i) 
		{
			GameObject thumb = (GameObject)Instantiate (VideoThumbPrefab);
			VideoThumbController control = thumb.GetComponent<VideoThumbController> ();
			control.Init (VideoManager.Instance.Videos [i], i);
			StartCoroutine (control.LoadThumb ());
			ScrollGridCell cell = thumb.GetComponent<ScrollGridCell> ();
			cell.Grid = VideoGrid;

			VideoGrid.AddCell (cell);
			mThumbs.Add (control);
			control.OnVideoSelect += OnVideoSelect;
		}

		for (int i = 0; i < VideoManager.Instance.AdCount; ++i) 
		{
			GameObject thumb = (GameObject)Instantiate (VideoThumbPrefab);
			VideoThumbController control = thumb.GetComponent<VideoThumbController> ();
			control.Init (VideoManager.Instance.Ads [i], i);
			StartCoroutine (control.LoadThumb ());
			control.IsAd = true;
			ScrollGridCell cell = thumb.GetComponent<ScrollGridCell> ();
			cell.Grid = AdsVideoGrid;

			AdsVideoGrid.AddCell (cell);
			mThumbs.Add (control);
			control.OnVideoSelect += OnVideoSelect;
		}
	}

	private void OnVideoFocusChange()
	{
		if (VideoGrid.FocusCell != null) 
		{
			VideoThumbController control = VideoGrid.FocusCell.GetComponent<VideoThumbController> ();
			mVideoScene.UpdateBackground (control.ThumbSprite);
		}
	}

	private string videoId;
	private DateTime videoStartTime;
	private DateTime videoEndTime;

	private void OnVideoSelect(VideoThumbController thumb)
	{
		Debug.Log ("PLAY VIDEO: " + thumb.Data.VideoId);
		AnalyticsManager.Instance.RecordVideoClick (thumb.Data.VideoId);
		AudioManager.Instance.PlayCue ("Audio/Cues/Button_Arrow", 0);

		videoId = thumb.Data.VideoId;
		// Slide them off screen
		int prevIndex = thumb.Index - 1;
		int nextIndex = thumb.Index + 1;

		mCurrThumb = thumb;
		mPrevThumb = null;
		mNextThumb = null;

		// Neighbours are taken from mThumbs by the thumb's Index; the first and last entries have
		// only one neighbour.
		if (prevIndex > -1) 
		{
			mPrevThumb = mThumbs [prevIndex];
		}
		if (nextIndex < mThumbs.Count) 
		{
			mNextThumb = mThumbs [nextIndex];
		}

		// Each slide starts 0.1 s after the one before. With both neighbours present, the previous
		// thumbnail starts at 0, the current at 0.1 and the next at 0.2, and 0.2 is passed on to
		// the fade.
		float delay = 0.0f;

		if (mPrevThumb != null) 
		{
			mPrevThumb.gameObject.AnimateUIPositionTo (new Vector2 (mPrevThumb.RectTrans.anchoredPosition.x, mPrevThumb.RectTrans.anchoredPosition.y - 1000.0f), 0.5f, EaseMode.In, EaseType.Quartic, null, delay);
			delay += 0.1f;
		}

		mCurrThumb.gameObject.AnimateUIPositionTo (new Vector2 (mCurrThumb.RectTrans.anchoredPosition.x, mCurrThumb.RectTrans.anchoredPosition.y - 1000.0f), 0.5f, EaseMode.In, EaseType.Quartic, null, delay);
		delay += 0.1f;

		if (mNextThumb != null) 
		{
			mNextThumb.gameObject.AnimateUIPositionTo (new Vector2 (mNextThumb.RectTrans.anchoredPosition.x, mNextThumb.RectTrans.anchoredPosition.y - 1000.0f), 0.5f, EaseMode.In, EaseType.Quartic, null, delay);
		}

		StartCoroutine (FadeOutForVideoLoading (delay));
	}

	private IEnumerator FadeOutForVideoLoading(float delay)
	{
		PlayVideoTint.SetActive (true);
		PlayVideoTint.transform.SetAsLastSibling();
		LoadingWheel.transform.SetAsLastSibling ();

		// The tint fades in over one second, starting 0.1 s after the last slide starts; the wait
		// of delay + 1.1 ends when that fade ends, for example 1.3 s for a delay of 0.2.
		PlayVideoTint.gameObject.AnimateAlphaTo (1.0f, 1.0f, EaseMode.Out, EaseType.Quartic, 0.0f, delay + 0.1f);

		yield return new WaitForSeconds (delay + 1.1f);

		LoadingWheelText.text = Translator.Instance.Token ("video_loading").ToUpper();
		LoadingWheel.SetActive (true);
		StartCoroutine (LoadVideo ());
	}

	private IEnumerator LoadVideo()
	{
		DownloadUrlResolver.GetDownloadUrlsCall videoCall = DownloadUrlResolver.GetDownloadUrls ("https://youtube.com/watch?v=" + videoId, false);
		yield return videoCall.Run ();

		LoadingWheel.SetActive (false);

		if(videoCall.Succeeded)
		{
			// Picks the highest MP4 stream at or below 720: offered 1080, 720 and 360, it takes
			// 720; if there is none, downloadUrl is null.
			string downloadUrl = videoCall.Results.Where(result => result.VideoType == VideoType.Mp4 && result.Resolution <= 720)
				.OrderByDescending(result => result.Resolution)
				.Select(result => result.DownloadUrl).FirstOrDefault();

			yield return null;

			// The start time is taken just before playback, so the span measured in
			// ReturnFromVideoPlayer includes the time the player was open.
			videoStartTime = DateTime.Now;
			Handheld.PlayFullScreenMovie (downloadUrl, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);

			// Wait for movie to end
			yield return new WaitForEndOfFrame();

			// Overcome an issue where letting a 3rd-party movie finish 
			// will crash the app (only for Fire and Kindle)
			yield return new WaitForSeconds(0.25f);

			yield return new WaitForEndOfFrame();

			ReturnFromVideoPlayer();
		}
		else
		{
			// A failed lookup still slides the thumbs back; the start time is taken here, so no
			// watch time is counted.
			videoStartTime = DateTime.Now;
			ReturnFromVideoPlayer ();
		}
	}

	private void ReturnFromVideoPlayer()
	{
		// The tint fades back out over one second while the thumbnails rise 1000 units with the
		// same 0.1 s stagger used to lower them.
		PlayVideoTint.gameObject.AnimateAlphaTo (0.0f, 1.0f, EaseMode.Out, EaseType.Quartic, 1.0f, 0.0f);

		float delay = 0.0f;

		if (mPrevThumb != null) 
		{
			mPrevThumb.gameObject.AnimateUIPositionTo (new Vector2 (mPrevThumb.RectTrans.anchoredPosition.x, mPrevThumb.RectTrans.anchoredPosition.y + 1000.0f), 0.5f, EaseMode.Out, EaseType.Quartic, null, delay);
			delay += 0.1f;
		}
		mCurrThumb.gameObject.AnimateUIPositionTo (new Vector2 (mCurrThumb.RectTrans.anchoredPosition.x, mCurrThumb.RectTrans.anchoredPosition.y + 1000.0f), 0.5f, EaseMode.Out, EaseType.Quartic, null, delay);
		delay += 0.1f;
		if (mNextThumb != null) 
		{
			mNextThumb.gameObject.AnimateUIPositionTo (new Vector2 (mNextThumb.RectTrans.anchoredPosition.x, mNextThumb.RectTrans.anchoredPosition.y + 1000.0f), 0.5f, EaseMode.Out, EaseType.Quartic, null, delay);
		}

		videoEndTime = DateTime.Now;

		TimeSpan time = videoEndTime - videoStartTime;

		int totalTime = mCurrThumb.Data.VideoDuration ();
		float watchedTime = (float)time.TotalSeconds;
		// The reward needs strictly more than half the duration: a 120-second video needs over 60
		// seconds between start and return.
		float minTime = totalTime * 0.5f;

		// Development builds show the measured watch time, duration and percentage on screen.
		if (Debug.isDebugBuild) 
		{
			VideoWatchResult.gameObject.SetActive (false);
			VideoWatchResult.text = "WATCH TIME: " + Mathf.RoundToInt (watchedTime).ToString () + " | VIDEO DURATION: " + totalTime + " | WATCHED " + Mathf.RoundToInt ((watchedTime / totalTime) * 100.0f) + "%";
			VideoWatchResult.gameObject.SetActive (true);
		}

		if (watchedTime > minTime) 
		{
			StartCoroutine (RewardPoints (watchedTime));
		}
	}

	private IEnumerator RewardPoints(float watchSeconds)
	{
		// By the end of this pause the return slides, which finish 0.7 s after the first one
		// starts, are done.
		yield return new WaitForSeconds (1.0f);

		// No points for re-watching
		if (PlayerSaveDataManager.Instance.HasPlayerWatchedVideo (videoId) == false) 
		{
			// Do our "point" effect here now
			mCurrThumb.PlayEarnFX();

			// The coin display is computed locally as the old balance plus the reward, read before
			// ModifyPoints changes it.
			int currPoints = PlayerSaveDataManager.Instance.GetNumPoints ();
			currPoints += mCurrThumb.CoinReward;

			PlayerSaveDataManager.Instance.ModifyPoints (mCurrThumb.CoinReward);
			playerPanel.SetCoins (currPoints);

			// Flagging and saving here is what makes a later viewing of the same video pay
			// nothing.
			PlayerSaveDataManager.Instance.FlagWatchedVideo (videoId);
			PlayerSaveDataManager.Instance.SavePlayerData (false);

			AudioManager.Instance.PlayCue ("Audio/Cues/Button_Small", 0);

			AnalyticsManager.Instance.RecordVideoWatchTime (mCurrThumb.Data.VideoId, true, (int)watchSeconds);
		} 
		else 
		{
			// Repeat viewings are still reported, with their watched seconds truncated to whole
			// numbers.
			AnalyticsManager.Instance.RecordVideoWatchTime (mCurrThumb.Data.VideoId, false, (int)watchSeconds);
		}
	}
	#endregion
}
