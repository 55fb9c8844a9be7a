/*
 * Shows a full-screen background sprite behind a camera and swaps it with a short animation. Awake
 * sizes the container and a backing sprite to the camera's view and hides the container.
 * UpdateBackground resizes for a new sprite and calls ChangeSprite. ChangeSprite fades the first
 * sprite in; for later sprites it scales up and fades out, and OnScaleUpComplete swaps the image
 * and eases back. RemoveTweens runs before each new animation and on destroy, so old scale and
 * alpha components stop running.
 */
using UnityEngine;


public class VideoSceneController : MonoBehaviour
{
    public Camera SceneCamera;
    public SpriteRenderer BackgroundSprite;
    public SpriteRenderer BackgroundBacking;
    public GameObject BackgroundContainer;

    private Sprite mCurrentSprite;
    private Sprite mNextSprite;


    // Use this for initialization
    public void Awake ()
    {
        BackgroundContainer.SetActive(false);

        //Size the background to fit the camera
        float spriteSizeY = BackgroundSprite.sprite.bounds.size.y;
        float spriteSizeX = BackgroundSprite.bounds.size.x;
        float backingSpriteSizeX = BackgroundBacking.sprite.bounds.size.x;
        float backingSpriteSizeY = BackgroundBacking.sprite.bounds.size.y;

        // The view height in world units is twice the orthographic size, and the width follows the
        // screen's aspect ratio: size 5 on a 1920x1080 screen gives 10 by about 17.78.
        float cameraScreenSizeY = SceneCamera.orthographicSize * 2.0f;
        float cameraScreenSizeX = (cameraScreenSizeY / Screen.height) * Screen.width;

        // Taking the larger ratio scales the sprite to cover the whole view and crops the other
        // axis: a 20 by 10 sprite in that 17.78 by 10 view gets max(0.89, 1) = 1.
        float scale = Mathf.Max(cameraScreenSizeX / spriteSizeX, cameraScreenSizeY / spriteSizeY);

        // The backing is stretched separately on each axis so that it exactly fills the view.
        float backingScaleX = cameraScreenSizeX / backingSpriteSizeX;
        float backingScaleY = cameraScreenSizeY / backingSpriteSizeY;

        BackgroundContainer.transform.localScale = new Vector3(scale, scale, 1);
        BackgroundBacking.transform.localScale = new Vector3(backingScaleX, backingScaleY, 1.0f);
    }

    public void OnDestroy()
    {
        RemoveTweens();

        mCurrentSprite = null;
        mNextSprite = null;
    }

    public void UpdateBackground(Sprite sprite)
    {
        mNextSprite = sprite;

        //Size the background to fit the camera
        var ratio = mNextSprite.bounds.size.x / mNextSprite.bounds.size.y;
        float sizeXDivisor = 1.0f;
        // Sprites narrower than 1.5 to 1, e.g. 4 by 3 with a ratio of 1.33, have their width
        // halved before the scale is worked out.
        if (ratio < 1.5f)
        {
            sizeXDivisor = 0.5f;
        }
        float spriteSizeX = mNextSprite.bounds.size.x * sizeXDivisor;
        float spriteSizeY = mNextSprite.bounds.size.x;

        float backingSpriteSizeX = BackgroundBacking.sprite.bounds.size.x;
        float backingSpriteSizeY = BackgroundBacking.sprite.bounds.size.y;

        float cameraScreenSizeY = SceneCamera.orthographicSize * 2.0f;
        float cameraScreenSizeX = (cameraScreenSizeY / Screen.height) * Screen.width;

        float scale = Mathf.Max(cameraScreenSizeX / spriteSizeY, cameraScreenSizeY / spriteSizeX);

        float backingScaleX = cameraScreenSizeX / backingSpriteSizeX;
        float backingScaleY = cameraScreenSizeY / backingSpriteSizeY;

        BackgroundContainer.transform.localScale = new Vector3(scale, scale, 1);
        BackgroundBacking.transform.localScale = new Vector3(backingScaleX, backingScaleY, 1.0f);

        // mNextSprite holds the new sprite until the swap, and a call made while a swap is pending
        // overwrites it.
        ChangeSprite();
    }

    private void ChangeSprite()
    {
        // DestroyImmediate removes the old tween components at once, before the new animations are
        // started in the same call.
        RemoveTweens();

        if (mCurrentSprite == null)
        {
            BackgroundSprite.sprite = mNextSprite;
            mCurrentSprite = mNextSprite;
            mNextSprite = null;
            BackgroundContainer.SetActive(true);

            //First sprite scales down and fades in
            BackgroundSprite.gameObject.AnimateScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 1.5f, EaseMode.Out, EaseType.Quartic, new Vector3(1.25f, 1.25f, 1.0f));
            BackgroundSprite.gameObject.AnimateSpriteAlphaTo(1f, 1.5f, EaseMode.Out, EaseType.Quartic, 0f);
        }
        else
        {
            // Scales up to 1.1 and fades out over 0.15 seconds; OnScaleUpComplete is passed as the
            // finish callback and does the actual swap.
            BackgroundSprite.gameObject.AnimateScaleTo(new Vector3(1.1f, 1.1f, 1.0f), 0.15f, EaseMode.In, EaseType.Quartic, null, 0f, OnScaleUpComplete);
            BackgroundSprite.gameObject.AnimateSpriteAlphaTo(0f, 0.15f, EaseMode.In, EaseType.Quartic, 1f);
        }
    }

    private void OnScaleUpComplete()
    {
        RemoveTweens();

        //Instantly switch out the graphic
        BackgroundSprite.sprite = mNextSprite;

        //Scale back down for a cool effect
        BackgroundSprite.gameObject.AnimateScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, EaseMode.Out, EaseType.Quartic);
        BackgroundSprite.gameObject.AnimateSpriteAlphaTo(1f, 0.5f, EaseMode.Out, EaseType.Quartic);

        mCurrentSprite = mNextSprite;
        mNextSprite = null;
    }

    private void RemoveTweens()
    {
        AnimateScale tweenA = BackgroundSprite.gameObject.GetComponent<AnimateScale>();
        if (tweenA != null)
        {
            GameObject.DestroyImmediate(tweenA);
        }

        AnimateSpriteAlpha tweenB = BackgroundSprite.gameObject.GetComponent<AnimateSpriteAlpha>();
        if (tweenB != null)
        {
            GameObject.DestroyImmediate(tweenB);
        }
    }
}
