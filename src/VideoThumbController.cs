/*
 * Drives one video thumbnail cell in a scrolling grid. Init binds a playlist item, reads whether
 * the player has watched it, and creates an empty texture at the item's thumbnail size. LoadThumb
 * runs as a coroutine afterwards: it downloads the image into that texture, wraps it in a sprite
 * and resizes the image. Update shows the reward panel only for a focused, unwatched, non-ad cell,
 * and OnClick reports a selection only while the cell is focused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Coroutine = System.Collections.IEnumerator;
using System;



public class VideoThumbController : MonoBehaviour
{
    public Text TitleText;
    public Image Thumb;
    public GameObject EarnPanel;
    public GameObject EarnFX;
    public Text RewardText;
    public GameObject WatchedLabel;
    public RectTransform ThumbContainer;
    public bool IsAd;

    private YouTubePlaylistItem mData;
    private bool mThumbLoaded;
    private Texture2D mTexture;
    private Sprite mThumbSprite;
    private ScrollGridCell mCell;
    private int mIndex;
    private RectTransform mRectTrans;

    private bool mHasWatched;
    private int mCoinReward = 2500;

    public event Action<VideoThumbController> OnVideoSelect;

    public void Init(YouTubePlaylistItem data, int index)
    {
        mData = data;
        mIndex = index;

        mCell = GetComponent<ScrollGridCell>();

        
        mHasWatched = PlayerSaveDataManager.Instance.HasPlayerWatchedVideo(mData.VideoId);
        WatchedLabel.SetActive(mHasWatched);
        // The format adds group separators, so 2500 shows as 2,500.
        RewardText.text = mCoinReward.ToString("#,##0");



        TitleText.text = data.Title.ToUpper();

        Thumb.gameObject.SetActive(false);
        // OptimizedThumbnail picks the standard or the medium thumbnail by system memory. The
        // texture is destroyed in OnDestroy because Unity does not release a created texture along
        // with the component.
        mTexture = new Texture2D(mData.OptimizedThumbnail.width, mData.OptimizedThumbnail.height, TextureFormat.RGB24, false);
    }

    public bool ThumbLoaded
    {
        get { return mThumbLoaded; }
    }

    public void OnDestroy()
    {
        UnityEngine.GameObject.DestroyImmediate(mTexture);
    }

    /// <summary>
    /// Coroutine is an alias for IEnumerator here, so this must be started with StartCoroutine, and
    /// only after Init has set mData and mTexture.
    /// </summary>
    public Coroutine LoadThumb()
    {
        WWW thumbLoader = new WWW(mData.OptimizedThumbnail.url);
        yield return thumbLoader;
        thumbLoader.LoadImageIntoTexture(mTexture);
        // The sprite rect uses the metadata size, clamped to the decoded texture size.
        mThumbSprite = Sprite.Create(mTexture, new Rect(0, 0, Mathf.Min(mData.OptimizedThumbnail.width, mTexture.width), Mathf.Min(mData.OptimizedThumbnail.height, mTexture.height)), new Vector2(0.5f, 0.5f));

        Thumb.sprite = mThumbSprite;

        Thumb.gameObject.SetActive(true);

        mThumbLoaded = true;

        ScaleThumb();
    }

    private void ScaleThumb()
    {
        RectTransform thumbTrans = Thumb.GetComponent<RectTransform>();

        // Example: a layout width of 320 and a 640 by 480 thumbnail give a scale of 0.5. The size
        // is then set to 640 by 480, so the thumbnail still draws at 320 by 240.
        float scale = thumbTrans.sizeDelta.x / mData.OptimizedThumbnail.width;

        thumbTrans.localScale = new Vector3(scale, scale, 1);

        thumbTrans.sizeDelta = new Vector2(mData.OptimizedThumbnail.width, mData.OptimizedThumbnail.height);
    }

    public void Update()
    {
        if(mCell.Focused && !mHasWatched && !IsAd)
        {
            EarnPanel.SetActive(true);
        }
        else
        {
            EarnPanel.SetActive(false);
        }
    }

    public int CoinReward
    {
        get { return mCoinReward; }
    }

    public void PlayEarnFX()
    {
        EarnFX.SetActive(true);

        EarnPanel.AnimateUIPositionTo(new Vector2(0, -80), 0.35f, EaseMode.In, EaseType.Quartic, null, 0.5f, OnEarnPanelSlideOut);
        WatchedLabel.SetActive(true);
    }

    private void OnEarnPanelSlideOut()
    {
        // Set only after the slide-out finishes, so Update does not hide the earn panel for being
        // watched while it is still sliding.
        mHasWatched = true;
    }

    public YouTubeThumbnail Thumbnail
    {
        get { return mData.StandardThumbnail; }
    }

    public Sprite ThumbSprite
    {
        get { return mThumbSprite; }
    }

    public YouTubePlaylistItem Data
    {
        get { return mData; }
    }

    public int Index
    {
        get { return mIndex; }
    }

    public RectTransform RectTrans
    {
        get
        {
            if (mRectTrans == null)
            {
                mRectTrans = GetComponent<RectTransform>();
            }

            return mRectTrans;
        }
    }

    public void OnClick()
    {
        if (mCell.Focused && OnVideoSelect != null)
        {
            OnVideoSelect(this);
        }
    }
}
