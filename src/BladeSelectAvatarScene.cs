using UnityEngine;
using System;
using System.Collections.Generic;

/*
	Designed to display avatars from within a 2D rectangle according to the camera's aspect ratio.
	All background images should be tall enough to cover the entire vertical view, but wide enough to cover 16:9 ratios.
	
	Automatically destroys unused Resources after the number of avatars loaded is over 4.
*/
public class BladeSelectAvatarScene : MonoBehaviour 
{
	public Camera SceneCamera;
	public GameObject AvatarContainer;
	public SkeletonAnimation Avatar;
	public SpriteRenderer BackgroundSprite;
	public GameObject BackgroundContainer;
	public GameObject BackgroundScaleContainer;
	public SpriteRenderer BackgroundTint;

	private Spine.TrackEntry track;
	private string currAvatar;
	private Color backgroundColor;

	private BasicTween trackTimeTween;
	private BasicTween avatarTintTween;
	private BasicTween backgroundScaleTween;
	private BasicTween backgroundTintTween;

	private HashSet<string> loadedAvatars;

	/*
		Sets the size of the background sprite and container and positions the container at the bottom of the screen
	*/
	public void Awake()
	{
		// This reads the sprite width despite the name; the background is scaled uniformly to fill
		// the screen width.
		float bgheight = BackgroundSprite.sprite.bounds.size.x;
		float tintwidth = BackgroundTint.sprite.bounds.size.x;
		float tintheight = BackgroundTint.sprite.bounds.size.y;

		float fullHeight = SceneCamera.orthographicSize * 2;
		// World width from the orthographic height, e.g. size 5 on 1920x1080 gives height 10 and
		// width about 17.8.
		float fullWidth = ((fullHeight / Screen.height) * Screen.width);

		float bgscale = fullWidth / bgheight;
		float tiwscale = fullWidth / tintwidth;
		float tihscale = fullHeight / tintheight;

		BackgroundContainer.transform.localScale = new Vector3(bgscale, bgscale, 1);
		// The tint is stretched separately on each axis so it covers the whole view.
		BackgroundTint.transform.localScale = new Vector3(tiwscale, tihscale, 1);
		// Screen point (0,0) is the bottom-left corner, so the avatar is anchored there.
		AvatarContainer.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(0,0,0));

		loadedAvatars = new HashSet<string>();
	}

	/*
		Sets all avatar values and plays the starting animation for the avatar pose, fades the avatar from black and lightens the background from black
	*/
	public void SetAvatar(string avatarName, Color backgroundColor)
	{
		// Selecting the same avatar again does nothing, so its intro does not restart.
		if (currAvatar == avatarName)
			return;

		GameObject newAvatar = Resources.Load("Abilities/Spirits/" + avatarName) as GameObject;
		SpiritAbility spiritData = newAvatar.GetComponent<SpiritAbility>();

		Avatar.skeletonDataAsset = spiritData.SpiritAnimation.IdleAnimation.skeletonDataAsset;
		Avatar.Reset();

		// With time scale zero Spine does not advance the track; the tween below sets track time
		// by hand.
		Avatar.timeScale = 0;
		track = Avatar.state.SetAnimation(0, "animation", false);
		AvatarContainer.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(0,0,0));

		float scale = 1 + spiritData.UIScaleOffset;
		// A negative x scale mirrors the avatar while keeping the same size.
		float flip = scale; if (spiritData.FlipX) flip *= -1;
		Avatar.transform.localScale = new Vector3(flip, scale, 1);
		Avatar.transform.localPosition = new Vector3(spiritData.UIPositionOffset.x, spiritData.UIPositionOffset.y, 0);

		this.backgroundColor = backgroundColor;

		BackgroundSprite.color = backgroundColor;
		BackgroundTint.color = backgroundColor;

		Avatar.skeleton.SetColor(Color.black);

		// Plays the pose from start to end over 5 seconds, slowing toward the end.
		trackTimeTween = new BasicTween(0, track.EndTime, 5f, Ease.QuadEaseOut, 0f);
		avatarTintTween = new BasicTween(0, 1, 1f, Ease.QuartEaseOut, 0.2f);
		backgroundTintTween = new BasicTween(1.0f, 0.0f, 1f, Ease.SineEaseOut, 0.2f);
		// The background starts 30% zoomed in and settles to normal size.
		backgroundScaleTween = new BasicTween(1.3f, 1f, 2.5f, Ease.ExpoEaseOut, 0f);

		currAvatar = avatarName;
		if (!loadedAvatars.Contains(currAvatar))
			loadedAvatars.Add(currAvatar);

		//Cleans up unused resources if more than 4 avatars have been loaded
		if (loadedAvatars.Count > 4)
		{
			loadedAvatars.Clear();
			loadedAvatars.Add(currAvatar);
			Resources.UnloadUnusedAssets();
		}
	}

	public void Update()
	{
		if (trackTimeTween != null)
		{
			trackTimeTween.Update();
			// Track time is driven only while this tween exists, and left at its end value
			// afterwards.
			track.Time = trackTimeTween.value;

			//This reset is necessary to avoid small hitches at the end of the animation
			if (trackTimeTween.IsComplete)
			{
				track.Time = trackTimeTween.to;
				trackTimeTween = null;
			}
		}

		if (avatarTintTween != null)
		{
			avatarTintTween.Update();
			Avatar.skeleton.SetColor(Color.Lerp(Color.black, Color.white, avatarTintTween.value));
			if (avatarTintTween.IsComplete)
			{
				Avatar.skeleton.SetColor(Color.Lerp(Color.black, Color.white, avatarTintTween.to));
				avatarTintTween = null;
			}
		}

		if (backgroundTintTween != null)
		{
			backgroundTintTween.Update();
			Color tint = BackgroundTint.color;
			tint.a = backgroundTintTween.value;
			BackgroundTint.color = tint;

			//This reset is necessary to avoid small hitches at the end of the animation
			if (backgroundTintTween.IsComplete)
			{
				tint.a = backgroundTintTween.to;
				BackgroundTint.color = tint;
				backgroundTintTween = null;
			}
		}

		if (backgroundScaleTween != null)
		{
			backgroundScaleTween.Update();
			BackgroundScaleContainer.transform.localScale = new Vector3(backgroundScaleTween.value, backgroundScaleTween.value, 1);

			//This reset is necessary to avoid small hitches at the end of the animation
			if (backgroundScaleTween.IsComplete)
			{
				BackgroundScaleContainer.transform.localScale = new Vector3(backgroundScaleTween.to, backgroundScaleTween.to, 1);
				backgroundScaleTween = null;
			}
		}

		// Recomputed every frame so the layout follows screen size or orientation changes after
		// Awake.
		float bgheight = BackgroundSprite.sprite.bounds.size.x;
		float tintwidth = BackgroundTint.sprite.bounds.size.x;
		float tintheight = BackgroundTint.sprite.bounds.size.y;

		float fullHeight = SceneCamera.orthographicSize * 2;
		float fullWidth = ((fullHeight / Screen.height) * Screen.width);

		float bgscale = fullWidth / bgheight;
		float tiwscale = fullWidth / tintwidth;
		float tihscale = fullHeight / tintheight;

		BackgroundContainer.transform.localScale = new Vector3(bgscale, bgscale, 1);
		BackgroundTint.transform.localScale = new Vector3(tiwscale, tihscale, 1);
		AvatarContainer.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(0,0,0));
	}
}
