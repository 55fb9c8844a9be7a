/*
 * Shows the avatar render texture in a square image sized to the height of another rect. Each time
 * SwitchAvatar is called, the image fades from black to white over a short tween.
 * ExecuteInEditMode keeps the sizing running in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BladeSelectAvatar : MonoBehaviour
{
	public RectTransform AvatarRect;
	public RectTransform ScreenHeightRect;

	public RawImage AvatarImage;

	private BasicTween tintTween;

	public void Init(RenderTexture avatarTexture)
	{
		AvatarImage.texture = avatarTexture;
	}
	
	public void Update()
	{
		float height = ScreenHeightRect.rect.height;
 		AvatarRect.sizeDelta = new Vector2(height, height);

		if(tintTween != null)
		{
			AvatarImage.color = Color.Lerp(Color.black, Color.white, tintTween.value);
			tintTween.Update();
			if(tintTween.IsComplete)
			{
				AvatarImage.color = Color.Lerp(Color.black, Color.white, tintTween.to);
				tintTween = null;
			}
		}
	}

	public void SwitchAvatar()
	{
		tintTween = new BasicTween(0,1,.5f, Ease.QuadEaseIn);
		AvatarImage.color = Color.Lerp(Color.black, Color.white, tintTween.from);
	}
}
