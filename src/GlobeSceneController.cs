/*
 * Rotates a globe transform toward a chosen region, then shows the single marker dot for that
 * region once the globe arrives. Init must run first because every other method hides or shows
 * dots through the map it builds. Open, SetRegion and SetRightRegion each store the region, hide
 * all dots and set a start and an end rotation. Update then interpolates between the two over a
 * 0.75 second tween, snaps to the end, shows the dot and raises OnGlobeRotationComplete. With
 * easing off, SetRegion and SetRightRegion jump straight to the end rotation and show the dot
 * without raising the event.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobeSceneController : MonoBehaviour
{
    public Camera Cam;
    public Transform Globe;

    public GameObject AfricaDot;
    public GameObject AsiaDot;
    public GameObject EuropeDot;
    public GameObject NorthAmericaDot;
    public GameObject SouthAmericaDot;
    public GameObject AntarcticaDot;
    public GameObject AustraliaDot;

    public delegate void OnGlobeRotationCompleteDelegate();

    public event OnGlobeRotationCompleteDelegate OnGlobeRotationComplete;

    /// <summary>
    /// Filled by Init. Add throws if a region key repeats, and ShowDot throws for any region that
    /// is not one of the seven keys.
    /// </summary>
    Dictionary<ProfileRegion, GameObject> dots;

    RegionDesc currRegion;

    Quaternion startQ;
    Quaternion endQ;

    BasicTween rotationTween;

    public void Init()
    {
        dots = new Dictionary<ProfileRegion, GameObject>();

        dots.Add(ProfileRegion.Africa, AfricaDot);
        dots.Add(ProfileRegion.Asia, AsiaDot);
        dots.Add(ProfileRegion.Europe, EuropeDot);
        dots.Add(ProfileRegion.NorthAmerica, NorthAmericaDot);
        dots.Add(ProfileRegion.SouthAmerica, SouthAmericaDot);
        dots.Add(ProfileRegion.Antarctica, AntarcticaDot);
        dots.Add(ProfileRegion.Australia, AustraliaDot);

        HideDots();

    }

    public RenderTexture GetRenderTexture()
    {
        return Cam.targetTexture;
    }

    public void Open(RegionDesc region)
    {
        currRegion = region;
        HideDots();
        // Starts from the mirrored rotation, with each Euler angle negated, so opening sweeps
        // through the full span to the region instead of from wherever the globe already was.
        startQ = Quaternion.Euler(currRegion.ScreenLeftCoordinates * -1);
        endQ = Quaternion.Euler(currRegion.ScreenLeftCoordinates);

        rotationTween = new BasicTween(0, 1, 0.75f, Ease.ExpoEaseOut, 0);
    }

    public void SetRegion(RegionDesc region, bool ease = true)
    {
        currRegion = region;
        HideDots();

        // Starting from the current rotation means a call made while a tween is running continues
        // from the partly rotated pose.
        startQ = Globe.localRotation;
        endQ = Quaternion.Euler(currRegion.ScreenLeftCoordinates);

        if (ease)
        {
            rotationTween = new BasicTween(0, 1, 0.75f, Ease.QuartEaseInOut, 0);
        }
        else
        {
            Globe.localRotation = endQ;
            ShowDot(currRegion.Region);
        }
    }

    public void SetRightRegion(RegionDesc region, bool ease = true)
    {
        currRegion = region;
        HideDots();

        startQ = Globe.localRotation;
        // Same as SetRegion, except it targets the coordinates that put the region on the right of
        // the screen.
        endQ = Quaternion.Euler(currRegion.ScreenRightCoordinates);

        if (ease)
        {
            rotationTween = new BasicTween(0, 1, 0.75f, Ease.QuartEaseInOut, 0);
        }
        else
        {
            Globe.localRotation = endQ;
            ShowDot(currRegion.Region);
        }
    }

    public void Update()
    {
        if (rotationTween != null)
        {
            // The rotation is read from the tween value before it advances, so each frame shows
            // the previous step's progress. On the completing frame q is replaced by endQ, so the
            // globe lands exactly on the target.
            var q = Quaternion.Lerp(startQ, endQ, rotationTween.value);
            rotationTween.Update();

            if (rotationTween.IsComplete)
            {
                q = endQ;
                // The tween is cleared before the event is raised, so a handler that starts a new
                // rotation keeps its new tween. The assignment below then only sets endQ for this
                // frame.
                rotationTween = null;
                ShowDot(currRegion.Region);

                if (OnGlobeRotationComplete != null)
                {
                    OnGlobeRotationComplete();
                }
            }

            Globe.localRotation = q;
        }
    }

    void HideDots()
    {
        foreach (var dot in dots.Values)
        {
            dot.SetActive(false);
        }
    }

    void ShowDot(ProfileRegion region)
    {
        dots[region].SetActive(true);
    }
}
