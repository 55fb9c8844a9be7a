/*
 * Drives a horizontally scrolling strip of arena thumbnails. Init builds one thumb per arena, 380
 * units apart under ThumbContainer, and centres the saved current arena. OnPointerDown,
 * OnPointerUp and the per-frame Update turn a drag into direct container movement, then on release
 * pick a quick swipe to the neighbouring thumb, a tap on one side, or a decaying throw that
 * settles on the nearest thumb through a tween. SetNearestArena keeps the name panel and confirm
 * button in step with the thumb under the centre. SetCurrentArena also switches the scene arena,
 * the scoreboard and the fly-by camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArenaSelectController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform ContainerRect;
    public RectTransform ThumbContainer;
    public GameObject ArenaThumbPrefab;
    public GameObject EnvironmentTint;
    public Image ArenaPanelBacking;
    public GameObject ArenaNameMask;
    public Text StadiumNameText;
    public Text StadiumNameHeadlineText;
    public SnappyButton2 ConfirmButton;
    public SlidePanel ConfirmButtonSlide;
    public BattleLeagueArenaScoreboard Scoreboard;

    /// <summary>
    /// List order is the on-screen left-to-right order, and GetNextThumb and GetPrevThumb step
    /// through it by index.
    /// </summary>
    private List<ArenaThumbController> arenaThumbs;
    /// <summary>
    /// The selected arena; during a drag nearestArenaThumb can differ from it, because it only
    /// tracks the thumb under the centre.
    /// </summary>
    private ArenaThumbController currThumb;
    private ArenaThumbController nearestArenaThumb;
    private BasicTween dropTween;
    private BasicTween swipeTween;
    private bool dragging;
    private bool wasThrown;
    private float lastPointerX;
    private float lastContainerX;
    /// <summary>
    /// Container x change over the last dragged frame, reused as the throw velocity after release.
    /// </summary>
    private float dragSpeed;
    private float dragTime;
    private float dragDistance;
    /// <summary>
    /// X of the last thumb, so the valid container x range is -containerWidth to 0.
    /// </summary>
    private float containerWidth;

    public bool PreventSelect { get; set; }

    public void Init()
    {
        // Ordering by a bool descending puts unlocked arenas first, and the stable sort keeps
        // their listed order within each group.
        List<ArenaDesc> arenaDescs = ArenaManager.Instance.GetArenaDescs().OrderByDescending(arena => PlayerSaveDataManager.Instance.IsArenaUnlocked(arena.Id)).ToList();
        int i = 0;
        arenaThumbs = new List<ArenaThumbController>();
        foreach (ArenaDesc desc in arenaDescs)
        {
            // Hidden arenas are still shown once unlocked.
            if (desc.ShouldHide)
            {
                if (!PlayerSaveDataManager.Instance.IsArenaUnlocked(desc.Id))
                {
                    continue;
                }
            }

            GameObject thumbObj = Instantiate(ArenaThumbPrefab);
            thumbObj.transform.SetParent(ThumbContainer);
            // Thumb.Init runs the thumb's Update, which replaces this scale with a distance-based
            // one.
            thumbObj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            // i counts only placed thumbs, so skipped arenas leave no gap, e.g. the third placed
            // thumb sits at x 760.
            thumbObj.transform.localPosition = new Vector3(i * 380, 0, 0);

            ArenaThumbController thumb = thumbObj.GetComponent<ArenaThumbController>();
            thumb.Init(desc);
            arenaThumbs.Add(thumb);
            i++;
        }

        ConfirmButtonSlide.Init(0, 0, 50, -150);
        ConfirmButton.Init();

        // Clearing currThumb stops the equality check in SetCurrentArena from skipping the arena,
        // panel and camera setup.
        currThumb = null;
        SetCurrentArena(GetArenaThumbById(PlayerSaveDataManager.Instance.CurrentArena), 1);

        // Container x is minus the thumb's x, e.g. a thumb at 760 needs the container at -760 to
        // be centred.
        ThumbContainer.localPosition = new Vector3(-currThumb.transform.localPosition.x, 0, 0);

        // Refreshes scale, height and colour at once for the new container position rather than on
        // the next frame.
        foreach (var thumb in arenaThumbs)
        {
            thumb.Update();
        }

        // Here and in GetArenaThumbById the code indexes the list, so at least one thumb must have
        // been placed.
        containerWidth = arenaThumbs[arenaThumbs.Count - 1].transform.localPosition.x;
    }

    public ArenaThumbController CurrArenaThumb
    {
        get
        {
            return currThumb;
        }
    }

    public int CurrentArenaId
    {
        get
        {
            return currThumb.Description.Id;
        }
    }

    public void Update()
    {
        if (dragging)
        {
            Vector2 mousePos;
            // Pointer position in ContainerRect space, so deltas are in the same units as thumb
            // spacing.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ContainerRect, Input.mousePosition, UIManager.Instance.UICamera, out mousePos);

            float thumbDelta = mousePos.x - lastPointerX;

            lastPointerX = mousePos.x;

            // Rubber band past either end: movement is halved, and beyond 500 units of overflow
            // further outward movement stops, e.g. at x 600 a rightward drag gives 0 while a
            // leftward one is halved.
            float scrollOverflow = GetScrollOverflow(ThumbContainer.localPosition.x);
            if (Mathf.Abs(scrollOverflow) > 0)
            {
                if (scrollOverflow > 500 && thumbDelta > 0)
                {
                    thumbDelta = 0;
                }
                else if (scrollOverflow < -500 && thumbDelta < 0)
                {
                    thumbDelta = 0;
                }
                else
                {
                    thumbDelta = thumbDelta * 0.5f;
                }
            }

            ThumbContainer.localPosition = ThumbContainer.localPosition + (Vector3.right * thumbDelta);

            // Sums the damped deltas; OnPointerUp uses it to tell a swipe from a tap or a throw.
            dragDistance += thumbDelta;
            dragTime += Time.deltaTime;

            dragSpeed = ThumbContainer.localPosition.x - lastContainerX;
            lastContainerX = ThumbContainer.localPosition.x;

            // A drag only previews the nearest thumb; the selection changes on release.
            SetNearestArena(GetNearestArenaThumb());
        }

        if (wasThrown)
        {
            // Velocity decays by a quarter each frame, e.g. 40, 30, 22.5, and is halved again
            // while out of range.
            dragSpeed *= 0.75f;

            // While overflow, dont slide so fast. Fall back into bounds lazily
            float scrollOverflow = GetScrollOverflow(ThumbContainer.localPosition.x);
            if (Mathf.Abs(scrollOverflow) > 0)
            {
                dragSpeed *= 0.5f;
            }

            ThumbContainer.localPosition = new Vector3(ThumbContainer.localPosition.x + dragSpeed, 0, 0);

            // Below 0.5 units a frame the throw ends. Subtracting DistaceFromCenter (container x
            // plus thumb x) from container x puts that thumb at 0.
            if (Mathf.Abs(dragSpeed) < 0.5f)
            {
                wasThrown = false;

                ArenaThumbController nearestThumb = GetNearestArenaThumb();
                SetCurrentArena(nearestThumb);

                dropTween = new BasicTween(ThumbContainer.localPosition.x, ThumbContainer.localPosition.x - nearestThumb.DistaceFromCenter(), 0.35f, Ease.QuartEaseInOut);
            }
        }

        if (dropTween != null)
        {
            // The current value is applied before advancing, and on completion the exact target is
            // set so easing leaves no residue.
            ThumbContainer.localPosition = new Vector3(dropTween.value, 0, 0);

            dropTween.Update();
            if (dropTween.IsComplete)
            {
                ThumbContainer.localPosition = new Vector3(dropTween.to, 0, 0);
                dropTween = null;
            }
        }

        if (swipeTween != null)
        {
            ThumbContainer.localPosition = new Vector3(swipeTween.value, 0, 0);

            swipeTween.Update();
            if (swipeTween.IsComplete)
            {
                ThumbContainer.localPosition = new Vector3(swipeTween.to, 0, 0);
                swipeTween = null;
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Cancels a settling tween so the finger takes over; the stored pointer and container
        // positions make the first dragged frame start from here.
        dragging = true;
        Vector2 mousePos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(ContainerRect, Input.mousePosition, UIManager.Instance.UICamera, out mousePos);
        lastPointerX = mousePos.x;
        lastContainerX = ThumbContainer.localPosition.x;
        dropTween = null;
    }

    public void OnPointerUp(PointerEventData data)
    {
        dragging = false;

        // A flick moving 15 to 450 units in under 0.2 seconds steps one thumb. A drag left
        // (negative) goes to the next one.
        if (Mathf.Abs(dragDistance) > 15f && Mathf.Abs(dragDistance) < 450 && dragTime < 0.2f)
        {
            if (dragDistance < 0) SwipeLeft();
            else SwipeRight();
        }
        else if (Mathf.Abs(dragDistance) < 10f)
        {
            Vector2 mousePos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ContainerRect, Input.mousePosition, UIManager.Instance.UICamera, out mousePos);

            bool decided = false;

            if (mousePos.x > 250)
            {
                SwipeLeft();
                decided = true;
            }

            if (mousePos.x < -250)
            {
                SwipeRight();
                decided = true;
            }

            if (!decided) wasThrown = true;
        }
        else
        {
            wasThrown = true;
        }

        // Per-gesture totals must start at zero for the next press.
        dragDistance = 0;
        dragTime = 0;
    }

    /// <summary>
    /// Tweens the container so the next thumb lands at centre and starts an arena root rotation
    /// animation with -90 on y, mirrored by SwipeRight. At the last thumb it falls back to a throw,
    /// which settles on the nearest thumb.
    /// </summary>
    private void SwipeLeft()
    {
        ArenaThumbController next = GetNextThumb();

        if (next != null)
        {
            float distance = next.DistaceFromCenter();
            swipeTween = new BasicTween(ThumbContainer.localPosition.x, ThumbContainer.localPosition.x - distance, 0.35f, Ease.QuartEaseOut);

            ArenaManager.Instance.ArenaRoot.AnimateRotationTo(new Vector3(0, 0, 0), 0.75f, EaseMode.Out, EaseType.Exponential, new Vector3(0, -90, 0));
            
            SetCurrentArena(next);
        }
        else
        {
            wasThrown = true;
        }
    }

    private void SwipeRight()
    {
        ArenaThumbController prev = GetPrevThumb();

        if (prev != null)
        {
            float distance = prev.DistaceFromCenter();
            swipeTween = new BasicTween(ThumbContainer.localPosition.x, ThumbContainer.localPosition.x - distance, 0.35f, Ease.QuartEaseOut);

            ArenaManager.Instance.ArenaRoot.AnimateRotationTo(new Vector3(0, 0, 0), 0.75f, EaseMode.Out, EaseType.Exponential, new Vector3(0, 90, 0));

            // -1 mirrors the camera's x offset in UpdateArenaCamera.
            SetCurrentArena(prev, -1);
        }
        else
        {
            wasThrown = true;
        }
    }

    private void SetCurrentArena(ArenaThumbController arenaThumb, int rotationDir = 1)
    {
        // Returning on the same thumb avoids reloading the arena and resetting the camera.
        if (currThumb == arenaThumb) return;

        if (EnvironmentTint != null)
        {
            // Toggling the object off and on around the colour change re-runs its components'
            // enable callbacks.
            EnvironmentTint.SetActive(false);
            EnvironmentTint.GetComponent<Image>().color = arenaThumb.Description.UIColor;
            EnvironmentTint.SetActive(true);
        }

        SetNearestArena(arenaThumb);

        ArenaManager.Instance.SetCurrentArena(arenaThumb.Description.Id);
        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.DarkenArena();
        ArenaManager.Instance.PlayIntroAnim(0.75f);

        if (Scoreboard != null)
        {
            Scoreboard.LoadScores();
        }

        // Must be set before UpdateArenaCamera, which reads currThumb.
        currThumb = arenaThumb;

        UpdateArenaCamera(rotationDir);
    }

    /// <summary>
    /// Starts from the arena's orbit position and probes ground height at an x offset of camPos.y
    /// from ArenaRoot. It sets x to ±0.025 by direction and lifts z to at least half a unit above
    /// ground, e.g. ground 1.2 and z 0.9 give 1.7. An active fly-by camera is adjusted; otherwise a
    /// new one is installed.
    /// </summary>
    public void UpdateArenaCamera(int rotationDir = 1)
    {
        // Position the camera in the orbit
        Vector3 camPos = currThumb.Description.ArenaOrbitPosition;
        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(ArenaManager.Instance.ArenaRoot.transform.position + new Vector3(camPos.y, 0, 0));

        camPos.x = 0.025f * rotationDir;
        camPos.z = Mathf.Max(groundY + 0.5f, camPos.z);

        FlyByCamera flyByCam = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
        if (flyByCam != null)
        {
            flyByCam.ModifyParams(camPos, 0.2f, 0.0f);
        }
        else
        {
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0.0f, camPos, camPos);
            (CameraManager.Instance.GetActiveCamera() as FlyByCamera).SetAtOffset(0);
        }
    }

    /// <summary>
    /// Falls back to the first thumb when no thumb has the id, such as a hidden locked arena.
    /// </summary>
    private ArenaThumbController GetArenaThumbById(int id)
    {
        foreach (ArenaThumbController thumb in arenaThumbs)
        {
            if (thumb.Description.Id == id) return thumb;
        }

        return arenaThumbs[0];
    }

    private void SetNearestArena(ArenaThumbController arena)
    {
        // Repeated calls every drag frame do nothing until a different thumb reaches the centre.
        if (nearestArenaThumb == arena) return;

        ArenaNameMask.SetActive(false);
        ArenaPanelBacking.gameObject.SetActive(false);

        string arenaName = arena.ArenaName.ToUpper();

        // The upper-cased name loses its "BLADER " and "DIGITAL " prefixes and " BEYSTADIUM"
        // suffix, and the headline shows the removed words, e.g. "Digital Blader Storm" gives
        // "STORM" under "DIGITAL BLADER".
        if (arenaName.Contains("BLADER"))
        {
            arenaName = arenaName.Replace("BLADER ", string.Empty);
            StadiumNameHeadlineText.text = "DIGITAL BLADER";
        }
        else
        {
            StadiumNameHeadlineText.text = "DIGITAL";
        }

        arenaName = arenaName.Replace("DIGITAL ", string.Empty);
        arenaName = arenaName.Replace(" BEYSTADIUM", string.Empty);

        StadiumNameText.text = arenaName;
        StadiumNameText.color = arena.Description.UIColor;
        ArenaPanelBacking.color = arena.Description.UIColor;

        ArenaNameMask.SetActive(true);
        ArenaPanelBacking.gameObject.SetActive(true);

        nearestArenaThumb = arena;

        // PreventSelect keeps the confirm button disabled and its slide closed whatever the unlock
        // state.
        if (PreventSelect)
        {
            ConfirmButton.Disable(false);

            if (ConfirmButtonSlide.IsOpen)
            {
                ConfirmButtonSlide.Close(0, 0, true);
            }

            return;
        }

        // Only unlocked arenas can be confirmed.
        if (PlayerSaveDataManager.Instance.IsArenaUnlocked(arena.Description.Id))
        {
            ConfirmButton.Enable();

            if (ConfirmButtonSlide.IsOpen == false)
            {
                ConfirmButtonSlide.Open();
            }
        }
        else
        {
            ConfirmButton.Disable(false);

            if (ConfirmButtonSlide.IsOpen)
            {
                ConfirmButtonSlide.Close(0, 0, true);
            }
        }
    }

    private bool IsScrollInRange(float scrollX)
    {
        if (scrollX < -containerWidth || scrollX > 0) return false;
        return true;
    }

    private ArenaThumbController GetNextThumb()
    {
        if (arenaThumbs.IndexOf(currThumb) == arenaThumbs.Count - 1) return null;
        return arenaThumbs[arenaThumbs.IndexOf(currThumb) + 1];
    }

    private ArenaThumbController GetPrevThumb()
    {
        if (arenaThumbs.IndexOf(currThumb) == 0) return null;
        return arenaThumbs[arenaThumbs.IndexOf(currThumb) - 1];
    }

    /// <summary>
    /// Linear scan; with a strict comparison the earlier thumb wins a tie.
    /// </summary>
    private ArenaThumbController GetNearestArenaThumb()
    {
        ArenaThumbController nearestArena = null;
        float nearestDist = 100000000;

        for (int i = 0; i < arenaThumbs.Count; ++i)
        {
            float dist = Mathf.Abs(arenaThumbs[i].DistaceFromCenter());

            if (dist < nearestDist)
            {
                nearestArena = arenaThumbs[i];
                nearestDist = dist;
            }
        }

        return nearestArena;
    }

    /// <summary>
    /// Positive when scrolled past the first thumb, negative past the last, e.g. with
    /// containerWidth 760 an x of -900 gives -140.
    /// </summary>
    private float GetScrollOverflow(float scrollX)
    {
        if (scrollX > 0) return scrollX;
        if (scrollX < -containerWidth) return scrollX + containerWidth;
        return 0;
    }
}
