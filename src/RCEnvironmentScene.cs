/*
 * Draws the backdrop behind the battle: a background sized to the camera, fog layers, a spirit
 * avatar shown as a Spine animation, and a grid of hexes that light up at random. Awake measures
 * the visible world area; SetAvatar and PlayAvatarAttack then start tweens, and Update advances
 * them each frame and writes their values into the skeleton, tint and scale. SetAvatar also
 * rebuilds the hex grid, and from then on Update starts a random chain of adjacent hexes every 0.5
 * to 1 second. The list of spawned RCHexController objects is shared by the grid builder and the
 * chain search.
 */
using Spine;
using UnityEngine;
using System.Collections.Generic;

public class RCEnvironmentScene : MonoBehaviour
{
    public Camera SceneCamera;

    public GameObject AvatarContainer;
    public SkeletonAnimation Avatar;

    public SpriteRenderer BackgroundSprite;
    public SpriteRenderer BackgroundFogSprite;
    public SpriteRenderer BackgroundFogSprite2;

    public GameObject BackgroundContainer;
    public GameObject BackgroundScaleContainer;
    public SpriteRenderer BackgroundTint;
    
    public Transform HexContainer;
    public HexGrid HexGrid;

    private TrackEntry track;

    private string currAvatar;
    private Color mBackgroundColor;

    private BasicTween trackTimeTween;
    private BasicTween avatarTintTween;
    private BasicTween backgroundScaleTween;
    private BasicTween backgroundTintTween;

    /// <summary>
    /// Names passed to SetAvatar, used to decide when to unload unused resources.
    /// </summary>
    private HashSet<string> loadedAvatars;

    /// <summary>
    /// World-space size of the scaled background, set in Awake and used to lay out the hex grid.
    /// </summary>
    private float mEnvironmentWidth;
    private float mEnvironmentHeight;

    private List<RCHexController> mHexList;
    private float mHexTimer;

    private const float HEX_INTERVAL_MAX = 1f;
    private const float HEX_INTERVAL_MIN = .5f;

    private bool mHexGridBuilt = false;

    private float mBackgroundFogYAngle = 0f;
    private float mBackgroundFogXAngle = 0f;

    public void Awake()
    {
        float width = BackgroundSprite.sprite.bounds.size.x;
        float height = BackgroundSprite.sprite.bounds.size.y;

        // For an orthographic camera the visible height is twice orthographicSize, and the width
        // follows the screen's aspect; for example size 5 on 1920×1080 gives 10 by 17.78 world
        // units.
        float worldHeight = SceneCamera.orthographicSize * 2;
        float worldWidth = (worldHeight / (float)Screen.height) * (float)Screen.width;
        
        // Stretches the background sprite so it fills exactly the camera's view on both axes,
        // independently.
        float widthRatio = worldWidth / width;
        float heightRatio = worldHeight / height;

        BackgroundContainer.transform.localScale = new Vector3(widthRatio, heightRatio, 1);
        BackgroundTint.transform.localScale = new Vector3(widthRatio, heightRatio, 1);

        // Screen point (0, 0) is the bottom-left corner, so the avatar is anchored there in world
        // space.
        AvatarContainer.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(0, 0));

        loadedAvatars = new HashSet<string>();

        mEnvironmentWidth = width * widthRatio;
        mEnvironmentHeight = height * heightRatio;
    }

    public void SetAvatar(string avatarName, Color backgroundColor)
    {
        // Repeating the current name does nothing, so colours, tweens and the hex grid stay as
        // they are.
        if(currAvatar == avatarName)
        {
            return;
        }

        if(!string.IsNullOrEmpty(avatarName))
        {
            GameObject prefab = Resources.Load("Abilities/Spirits/" + avatarName) as GameObject;
            SpiritAbility ability = prefab.GetComponent<SpiritAbility>();
            // Uses the skeleton from the spirit prefab's idle animation.
            Avatar.skeletonDataAsset = ability.SpiritAnimation.IdleAnimation.skeletonDataAsset;

            Avatar.Reset();
            // With timeScale 0 the animation does not advance by itself; Update sets the track
            // time from trackTimeTween instead.
            Avatar.timeScale = 0;

            track = Avatar.state.SetAnimation(0, "animation", false);
            AvatarContainer.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(0, 0));

            float scale = 1f + ability.UIScaleOffset;
            Avatar.transform.localScale = new Vector3(scale, scale, 1f);
            Avatar.transform.localPosition = new Vector3(ability.UIPositionOffset.x,
                ability.UIPositionOffset.y, 0);
        }
        
        mBackgroundColor = backgroundColor;

        // The base background is a dark version of the colour, 35% of the way from black.
        BackgroundSprite.color = Color.Lerp(Color.black, backgroundColor, .35f);

        Color color = mBackgroundColor;
        color.a = .5f;
        BackgroundFogSprite.color = color;
        color = mBackgroundColor;
        color.a = .25f;
        BackgroundFogSprite2.color = color;

        // The tint starts fully opaque in the new colour; backgroundTintTween then fades its alpha
        // from 1 to 0.
        BackgroundTint.color = mBackgroundColor;

        if(!string.IsNullOrEmpty(avatarName))
        {
            // Starts the skeleton black; avatarTintTween lightens it toward white.
            Avatar.skeleton.SetColor(Color.black);
        }

        if(!string.IsNullOrEmpty(avatarName))
        {
            // Scrubs the animation from time 0 to its end instead of letting it play.
            trackTimeTween = new BasicTween(0, track.EndTime, 5f, Ease.QuadEaseOut, 0f);
            avatarTintTween = new BasicTween(0f, 1f, 1f, Ease.QuartEaseOut, .2f);
        }

        backgroundTintTween = new BasicTween(1f, 0f, 1f, Ease.SineEaseOut, .2f);
        // Starts the background 30% larger and eases it back to normal size.
        backgroundScaleTween = new BasicTween(1.3f, 1f, 2.5f, Ease.ExpoEaseOut, 0f);

        currAvatar = avatarName;

        // Once more than 4 names have been seen, the set is reset to just the current one and
        // unused resources are unloaded. An empty or null name also counts as an entry.
        loadedAvatars.Add(currAvatar);

        if(loadedAvatars.Count > 4)
        {
            loadedAvatars.Clear();
            loadedAvatars.Add(currAvatar);

            Resources.UnloadUnusedAssets();
        }

        if(!string.IsNullOrEmpty(avatarName))
        {
            // The avatar stays hidden after loading; PlayAvatarAttack shows it and restarts its
            // animation and tweens.
            Avatar.gameObject.SetActive(false);
        }

        // The grid is rebuilt on every avatar change so the hex tint matches the new background
        // colour.
        BuildHexGrid();
    }

    public void PlayAvatarAttack()
    {
        Avatar.gameObject.SetActive(true);
        // Rewinds the skeleton and sets up the same scrub, lighten, tint-fade and zoom tweens that
        // SetAvatar uses.
        Avatar.Reset();
        Avatar.timeScale = 0;

        track = Avatar.state.SetAnimation(0, "animation", false);

        trackTimeTween = new BasicTween(0, track.EndTime, 5f, Ease.QuadEaseOut, 0f);
        avatarTintTween = new BasicTween(0f, 1f, 1f, Ease.QuartEaseOut, .2f);
        backgroundTintTween = new BasicTween(1f, 0f, 1f, Ease.SineEaseOut, .2f);

        backgroundScaleTween = new BasicTween(1.3f, 1f, 2.5f, Ease.ExpoEaseOut, 0f);
    }

    public void KillAvatarAttack()
    {
        Avatar.gameObject.SetActive(false);
    }

    public void Update()
    {
        Vector3 offset = CameraManager.Instance.ImpactOffset;
        // Each frame the camera takes CameraManager's impact offset as its local position, with
        // local Z set to 0.
        SceneCamera.transform.localPosition = new Vector3(offset.x, offset.y);

        if(trackTimeTween != null)
        {
            trackTimeTween.Update();
            // Moves the paused track to the tweened time; on completion the exact end time is
            // written and the tween is cleared.
            track.Time = trackTimeTween.value;

            if(trackTimeTween.IsComplete)
            {
                track.Time = trackTimeTween.to;
                trackTimeTween = null;
            }
        }

        if(avatarTintTween != null)
        {
            avatarTintTween.Update();
            // Blends the skeleton colour from black to white by the tween value.
            Avatar.skeleton.SetColor(Color.Lerp(Color.black, Color.white, avatarTintTween.value));

            if(avatarTintTween.IsComplete)
            {
                Avatar.skeleton.SetColor(Color.Lerp(Color.black, Color.white, avatarTintTween.to));
                avatarTintTween = null;
            }
        }

        if(backgroundTintTween != null)
        {
            backgroundTintTween.Update();

            Color color = BackgroundTint.color;
            color.a = backgroundTintTween.value;
            BackgroundTint.color = color;

            if(backgroundTintTween.IsComplete)
            {
                color.a = backgroundTintTween.to;
                BackgroundTint.color = color;

                backgroundTintTween = null;
            }
        }

        if(backgroundScaleTween != null)
        {
            backgroundScaleTween.Update();
            BackgroundScaleContainer.transform.localScale = new Vector3(backgroundScaleTween.value,
                backgroundScaleTween.value, 1f);

            if(backgroundScaleTween.IsComplete)
            {
                BackgroundScaleContainer.transform.localScale = new Vector3(backgroundScaleTween.to,
                    backgroundScaleTween.to, 1f);
                backgroundScaleTween = null;
            }
        }

        if(mHexGridBuilt)
        {
            // The timer starts at 0, so the first chain appears once a frame's decrement pushes it
            // below zero.
            if(mHexTimer < 0f)
            {
                ShowHex();
                mHexTimer = Random.Range(HEX_INTERVAL_MIN, HEX_INTERVAL_MAX);
            }
            else
            {
                mHexTimer -= Time.deltaTime;
            }
        }

        // Slow sine wobble on the second fog layer: X scale stays between 1.3 and 1.7 and Y
        // between -1.75 and -1.25. The negative Y flips the sprite vertically. The angles step
        // once per frame, so the speed follows frame rate.
        float yScale = Mathf.Sin(mBackgroundFogYAngle) * 0.25f - 1.5f;
        float xScale = Mathf.Sin(mBackgroundFogXAngle) * .2f + 1.5f;

        BackgroundFogSprite2.transform.localScale = new Vector3(xScale, yScale, 1f);

        mBackgroundFogYAngle += .01f;
        mBackgroundFogXAngle += .015f;
    }

    private void ShowHex()
    {
        RCHexController hex = mHexList[Random.Range(0, mHexList.Count)];

        // Integer Random.Range excludes the upper bound, so a chain aims for 3 to 11 hexes.
        int count = Random.Range(3, 12);

        // If the random start hex is already lit, nothing is shown until the timer fires again.
        if(!hex.IsShowing)
        {
            List<RCHexController> showHexList = new List<RCHexController>();

            showHexList.Add(hex);

            // Walks outward from the last added hex, adding an unlit neighbour not yet in the
            // chain, and stops early at a dead end.
            for(int i = showHexList.Count; i < count; i++)
            {
                RCHexController showHex = FindAjacentHex(hex, showHexList);

                if(showHex == null)
                {
                    break;
                }

                showHexList.Add(showHex);

                hex = showHex;
            }
            
            float delay = 0f;

            // Every hex in a chain shares one lit duration of 2 to 5 s, while each start is 0.05 s
            // later than the last, so the chain ripples on and off.
            float showTime = Random.Range(2f, 5f);

            for (int i = 0; i < showHexList.Count; i++)
            {
                showHexList[i].Show(delay, showTime);

                delay += .05f;
            }
        }
    }

    private RCHexController FindAjacentHex(RCHexController hex, List<RCHexController> currentList)
    {
        List<RCHexController> ajacentList = new List<RCHexController>();

        // Scans every hex in the grid, so each step costs time in proportion to the grid's size.
        for (int i = 0; i < mHexList.Count; i++)
        {
            RCHexController ajHex = mHexList[i];

            if (ajHex.IsAjacentTo(hex) && HexIsValid(ajHex, currentList))
            {
                ajacentList.Add(ajHex);
            }
        }

        // No unlit, unused neighbour means the chain stops here.
        if (ajacentList.Count == 0)
        {
            return null;
        }

        return ajacentList[Random.Range(0, ajacentList.Count - 1)];
    }

    private bool HexIsValid(RCHexController hex, List<RCHexController> currentList)
    {
        if (hex.IsShowing)
        {
            return false;
        }

        for(int i = 0; i < currentList.Count; i++)
        {
            // The hex itself is within the adjacency distance of itself; it is rejected here
            // because it is already in currentList.
            if (hex.Row == currentList[i].Row && hex.Column == currentList[i].Column)
            {
                return false;
            }
        }

        return true;
    }
    
    private void BuildHexGrid()
    {
        float alpha = 0.15f;
        
        // Grid lines use the background colour at 15% alpha.
        HexGrid.color = new Color(mBackgroundColor.r, mBackgroundColor.g, mBackgroundColor.b, alpha);
        HexGrid.Reset();

        mHexList = new List<RCHexController>();

        GameObject eztemp = Resources.Load("UI/RCHex") as GameObject;
        SpriteRenderer temp = eztemp.GetComponent<SpriteRenderer>();

        float width = temp.sprite.bounds.size.x;
        float height = temp.sprite.bounds.size.y;
        
        float hSpacingMult = 3f;

        float left = -mEnvironmentWidth / 2f;
        float top = mEnvironmentHeight / 2f;

        // Columns are 1.5 hex widths apart and rows half a hex height apart, and odd rows shift
        // right by 0.75 width, so alternate rows interleave.
        float pWidth = width / 2 * hSpacingMult;
        float pHeight = height / 2;
        float oddRowIndent = width / 4f * 3f;

        // One extra column and row beyond the rounded fit makes sure the grid reaches the edges;
        // for example a width of 17.78 with hexes 1 wide gives round(11.85) + 1 = 13 columns.
        int cols = Mathf.RoundToInt(mEnvironmentWidth / pWidth) + 1;
        int rows = Mathf.RoundToInt(mEnvironmentHeight / pHeight) + 1;

        bool oddRowsSame = true;

        // If a full odd row would stick out past the environment width, odd rows get one hex
        // fewer; with the numbers above, 1.5 × 13 - 0.75 - 0.5 = 18.25 > 17.78.
        if(pWidth * cols - oddRowIndent - (width / 2) > mEnvironmentWidth)
        {
            oddRowsSame = false;
        }

        int totalHexs = cols * rows;

        int remove = 0;

        if(!oddRowsSame)
        {
            // find out how many rows are odd
            for(int row = 0; row < rows; row++)
            {
                // Counts the odd rows, each of which loses one hex; 21 rows give 10 odd rows, so
                // 13 × 21 - 10 = 263 hexes.
                if(row % 2 > 0)
                {
                    remove++;
                }
            }

            totalHexs -= remove;
        }
        
        int c = 0;
        int r = 0;

        for(int i = 0; i < totalHexs; i++)
        {
            GameObject go = Object.Instantiate(eztemp);
            // Hexes are drawn in the background colour darkened halfway toward black, and start
            // invisible.
            Color hexColor = Color.Lerp(Color.black, mBackgroundColor, .5f);

            RCHexController hexCont = go.GetComponent<RCHexController>();
            hexCont.Init(r, c, hexColor);

            mHexList.Add(hexCont);

            go.transform.SetParent(HexContainer);
            go.transform.localScale = new Vector3(1, 1, 1);
            go.layer = HexContainer.gameObject.layer;
            
            float xp = pWidth * c + left;
            float yp = r * -pHeight + top;

            bool odd = false;

            if(r % 2 > 0)
            {
                xp += oddRowIndent;
                odd = true;
            }

            go.transform.localPosition = new Vector3(xp, yp);

            c++;

            // Wraps to the next row after a full row of cols hexes.
            if(c == cols)
            {
                c = 0;
                r++;
            }

            // On odd rows that are one short, wraps after cols - 1 hexes, which keeps the layout
            // in step with the count removed above.
            if(!oddRowsSame && c == cols - 1 && odd)
            {
                c = 0;
                r++;
            }
        }

        mHexGridBuilt = true;
    }
}
