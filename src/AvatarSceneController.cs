/*
 * Shows a spirit's Spine skeleton, loaded by name from a resource prefab, and plays its one
 * animation by setting the track time from a tween rather than letting Spine advance it. SetAvatar
 * must run before Update does anything. It swaps the skeleton data, freezes the time scale, starts
 * the track and creates the tween. Update then steps that tween each frame and copies its value
 * into the track time until it completes.
 */
using UnityEngine;

public class AvatarSceneController : MonoBehaviour 
{
    public Transform AvatarTransform;
    public SkeletonAnimation Avatar;
    public Camera AvatarCamera;
    public float BoomerangPerc = 0.1f;

    private Spine.TrackEntry track;
    private bool isBoomeranging;
    private float angle;
    private float boomerangStartTime;
    private float boomerangTime;
    private float BoomerangSpeed;

    public bool Boomerang;

    private BasicTween tween;

    public void SetAvatar(string avatarName)
    {
        //Load Prefab
        GameObject obj = Resources.Load("Abilities/Spirits/" + avatarName) as GameObject;
        // If no prefab exists under that path, Resources.Load returns null and this line throws.
        SpiritAbility spirit = obj.GetComponent<SpiritAbility>();
        Avatar.skeletonDataAsset = spirit.SpiritAnimation.IdleAnimation.skeletonDataAsset;
        Avatar.Reset();
        // A time scale of zero stops Spine from moving the track on its own, so the tween in
        // Update is the only thing that changes its time.
        Avatar.timeScale = 0;

        track = Avatar.state.SetAnimation(0, "animation", false);

        boomerangTime = track.endTime * BoomerangPerc;
        boomerangStartTime = track.endTime - boomerangTime - (track.endTime * .025f);
        isBoomeranging = false;
        BoomerangSpeed = boomerangTime / 30.0f;

        // Eases the track time from zero to the animation end over 5 tween time units, fast at
        // first and slowing at the end.
        tween = new BasicTween(0.0f, track.EndTime, 5.0f, Ease.QuartEaseOut);

        Avatar.transform.localPosition = new Vector3(spirit.UIPositionOffset.x, spirit.UIPositionOffset.y);
        // A scale offset of 0.1 gives 0.6 on x and y, while z stays 1.
        Avatar.transform.localScale = new Vector3(0.5f + spirit.UIScaleOffset, 0.5f + spirit.UIScaleOffset, 1.0f);
    }

    public RenderTexture GetTargetTexture()
    {
        return AvatarCamera.targetTexture;
    }

    public void Update()
    {
        if (tween != null)
        {
            tween.Update();
            track.Time = tween.value;

            if (tween.IsComplete)
            {
                track.Time = tween.to;
                tween = null;
            }
        }
    }

    private void DoBoomerang()
    {
        float x = boomerangStartTime + Mathf.Sin(angle) * boomerangTime;
        track.Time = x;

        angle += BoomerangSpeed;
    }
}
