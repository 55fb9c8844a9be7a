/*
 * Runs the pre-battle intro as a game state. StartState puts both blades off to the sides in
 * exhibit mode, shows the versus spirit effects, sets a fixed look-at camera and fades in. Update
 * then moves through an Enter phase, where the blades ease toward the centre and clash, and a Wait
 * phase, where the camera zooms out once and everything fades out after a hold. FadeOutComplete
 * restores the blades and switches to LAUNCH unless the killed flag was set first by a disconnect
 * or by NextState.
 */
using UnityEngine;

public class BattleIntro : BaseState
{
    private const float k_XOffset = 0.235f;
    private const float k_EnterDuration = 0.65f;
    private const float k_ZoomWait = 0.5f;
    private const float k_ZoomTime = 0.2f;
    private const float k_WaitTime = 4f;

    /// <summary>
    /// Once the zoom reaches its end, this stops the Wait phase from setting the camera again each
    /// call.
    /// </summary>
    private bool zoomed = false;
    /// <summary>
    /// When this is set, FadeOutComplete skips restoring the blades and switching to LAUNCH, so the
    /// transition that set it is not overridden.
    /// </summary>
    private bool killed = false;

    private float mRemotePos = 2.0f;
    private float mRemoteSpeed = 3.0f;
    private float mPlayerZPos = 5.0f;
    private Vector3 mEnterPlayerStart;
    private Vector3 mEnterPlayerEnd;
    private Vector3 mEnterOpponentStart;
    private Vector3 mEnterOpponentEnd;
    private SpiritVs spiritLeft;
    private SpiritVs spiritRight;
    private Effect stadiumLights;

    private SelroTor mLocalBlade;
    private SelroTor mRemoteBlade;
    private TimingManager.Token mSlowMotionToken;

    private float hitSFXDelay;
    private const float HIT_SFX_DELAY = 0.5f;
    private bool hitSFXPlayed = false;

    private enum IntroState
    {
        Enter,
        ShowVersus,
        Bounce,
        Wait,
        Finsihed
    }
    
    private float mTime;
    private IntroState mState;

    /// <summary>
    /// mTime advances by a fixed 0.02 per call and not by dTime, so the entry ends after about 33
    /// calls (0.65 / 0.02) and the wait after about 200. The two phase checks are not else-linked,
    /// so the call that finishes Enter also runs one Wait step.
    /// </summary>
    public override void Update(float dTime)
    {
        if (mState == IntroState.Enter)
        {
            // The VS cue plays once, after hitSFXDelay has counted down from 0.5 by Time.deltaTime
            // and dropped below zero.
            if (hitSFXDelay < 0 && !hitSFXPlayed)
            {
                hitSFXPlayed = true;
                AudioManager.Instance.PlayCue("Audio/Cues/VS_Full", 0, true);
            }
            else
            {
                hitSFXDelay -= Time.deltaTime;
            }

            mTime += 0.02f;
            if (mTime >= k_EnterDuration)
            {
                mTime = k_EnterDuration;
                mLocalBlade.SetPosition(mEnterPlayerEnd);

                mTime = 0;
                EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem", new Vector3(0, 0.25f, 0), Quaternion.identity);
                EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem", new Vector3(0, 0.25f, 0), Quaternion.identity);
                mLocalBlade.SetPosition(mEnterPlayerEnd);
                mRemoteBlade.SetPosition(mEnterOpponentEnd);
                mState = IntroState.Wait;
            }
            else
            {
                // For example, at mTime 0.325 the weight is 0.25, so the local blade sits at x =
                // -3 + 0.25 * 2.765 ≈ -2.31 and z = 0.75.
                mRemoteBlade.SetPosition(EaseEnd(mEnterOpponentStart, mEnterOpponentEnd, mTime, k_EnterDuration));
                mLocalBlade.SetPosition(EaseEnd(mEnterPlayerStart, mEnterPlayerEnd, mTime, k_EnterDuration));
            }
        }

        if (mState == IntroState.Wait)
        {
            mTime += 0.02f;
            // The zoom starts 0.5 after the clash and lasts 0.2. At mTime 0.6, t is 0.5, and the
            // 3.5 power turns that into about 0.09, so the camera barely moves at first and then
            // pulls back quickly.
            if( mTime >= k_ZoomWait && !zoomed )
            {
                float t = Mathf.Clamp01((mTime - k_ZoomWait) / k_ZoomTime);
                if( t >= 1.0f )
                {
                    zoomed = true;
                }
                Vector3 targetPos = Vector3.Lerp(new Vector3(0, 0.5f, -0.8f), new Vector3(0, 1.4f, -1.77f), Mathf.Pow(t,3.5f));
                Vector3 targetLookAt = Vector3.Lerp(new Vector3(0, k_ZoomTime, 0), new Vector3(0, k_ZoomTime, 1.0f), Mathf.Pow(t,3.5f));
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, targetPos , targetLookAt);
            }

            // mState is set to Finsihed before the fade, so EndState will not run FadeOutComplete
            // again. The rest of the exit continues from the fade callback.
            if (mTime >= k_WaitTime) { 
                mTime = 0;
                mState = IntroState.Finsihed;

                if (spiritLeft != null)
                {
                    spiritLeft.FadeOut(1f);
                }

                if (spiritRight != null)
                {
                    spiritRight.FadeOut(1f);
                }

                UIManager.Instance.FadeOut(true, true, 1f, FadeOutComplete);
            }
        }
    }

    /// <summary>
    /// Runs on connection loss in multiplayer. killed is set first, so a pending fade callback will
    /// not switch to LAUNCH.
    /// </summary>
    private void HandleDisconnect ()
    {
        killed = true;

        NetworkConnectionManager.Instance.SetConnectionLostDelegate (null);
        MatchManager.Instance.StartTournament (null, 0);
        GameStateManager.Instance.SwitchToState (StateType.CHOOSEBLADE, -1);
    }

    public override void StartState(int parameter)
    {
        killed = false;

        if (NetworkConnectionManager.Instance.IsMultiplayer ())
        {
            NetworkConnectionManager.Instance.SetConnectionLostDelegate (HandleDisconnect);
        }

        DialogManager.Instance.Show("IntroDialog");
        MusicManager.Instance.Play("Theme_BattleIntro");
        AmbientAudioManager.Instance.Play("Battle_Ambience");

        hitSFXDelay = HIT_SFX_DELAY;
        hitSFXPlayed = false;
        zoomed = false;

        mEnterPlayerStart = new Vector3(-3f, 0f, 1f);
        mEnterPlayerEnd = new Vector3(-k_XOffset, 0f, 0.0f);
        mEnterOpponentStart = new Vector3(3f, 0f, 1f);
        mEnterOpponentEnd = new Vector3(k_XOffset, 0.0f, 0.0f);

        mLocalBlade = BladeManager.Instance.GetLocalBlade();
        mLocalBlade.gameObject.SetActive(true);
        mLocalBlade.SetState(SelroTor.SelroTorState.EXHIBIT);
        mLocalBlade.SetPosition(mEnterPlayerStart);
        // Hit points drop to 0.1 for the intro and go back to 1.0 in FadeOutComplete.
        mLocalBlade.Attributes.SetHitPoints(.1f);

        mRemoteBlade = BladeManager.Instance.GetRemoteBlade();
        mRemoteBlade.gameObject.SetActive(true);
        mRemoteBlade.SetState(SelroTor.SelroTorState.EXHIBIT);
        mRemoteBlade.SetPosition(mEnterOpponentStart);
        mRemoteBlade.Attributes.SetHitPoints(.1f);

        spiritLeft = EffectManager.Instance.PlayEffect((Effect)Resources.Load<SpiritVs>("VFX/UI/SpiritVsLeft")) as SpiritVs;
        spiritLeft.SetId(mLocalBlade.Top.SpiritThumb);
        spiritRight = EffectManager.Instance.PlayEffect((Effect)Resources.Load<SpiritVs>("VFX/UI/SpiritVsRight")) as SpiritVs;
        spiritRight.SetId(mRemoteBlade.Top.SpiritThumb);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0, 0.5f, -0.8f), new Vector3(0, k_ZoomTime, 0));

        mState = IntroState.Enter;

        if (!NetworkConnectionManager.Instance.IsMultiplayer())
        {
            stadiumLights = EffectManager.Instance.PlayEffect("VFX/UI/StadiumLights");
        }
        // mTime is zeroed only in FadeInComplete, so the entry timing counts from the fade-in
        // callback.
        UIManager.Instance.FadeIn (true, true, 0f, FadeInComplete);
    }

    public override void EndState()
    {
        if (stadiumLights != null)
        {
            stadiumLights.Kill();
        }
        if( spiritLeft != null )
        {
            spiritLeft.Kill();
        }
        if( spiritRight != null )
        {
            spiritRight.Kill();
        }
        // If the intro is cut short, FadeOutComplete runs here. It must run before the blade
        // fields are nulled below, because when killed is false it uses them.
        if (mState != IntroState.Finsihed)
        {
            mTime = 0;
            mState = IntroState.Finsihed;
            FadeOutComplete();
        }

        mLocalBlade = null;
        mRemoteBlade = null;
        DialogManager.Instance.Hide("IntroDialog");
    }

    private void FadeInComplete()
    {
        mState = IntroState.Enter;
        mTime = 0;
    }

    /// <summary>
    /// This can be reached from the end-of-intro fade or from EndState. Only the killed check
    /// decides whether the blades are restored and LAUNCH is entered; the dialog hide and the asset
    /// unload happen either way.
    /// </summary>
    private void FadeOutComplete()
    {
        DialogManager.Instance.Hide("IntroDialog");

        if (!killed)
        {
            mLocalBlade.Attributes.SetHitPoints(1.0f);
            mLocalBlade.SetState(SelroTor.SelroTorState.INACTIVE);
            mRemoteBlade.Attributes.SetHitPoints(1.0f);
            mRemoteBlade.SetState(SelroTor.SelroTorState.INACTIVE);
            GameStateManager.Instance.SwitchToState(StateType.LAUNCH, 0);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// This is a quadratic ease-in: the weight is (t / duration) squared, giving 0 at the start,
    /// 0.25 at half time and 1 at the end.
    /// </summary>
    private Vector3 EaseEnd(Vector3 startVal, Vector3 endVal, float t, float duration)
    {
        float x = t / duration;
        return Vector3.Lerp(startVal, endVal, Mathf.Pow(x, 2.0f));
    }

    public override void NextState (StateType nextState, int nextStateParameter)
    {
        // killed is set before the fade, so if FadeOutComplete runs while the state is left, it
        // skips the LAUNCH switch and the requested state wins.
        killed = true;

        UIManager.Instance.FadeOut (true, true, 0.25f, () => {
            DialogManager.Instance.Hide ("IntroDialog");
            GameStateManager.Instance.SwitchToState (nextState, nextStateParameter);
            UIManager.Instance.FadeIn (true, true, 0.25f);
        });
    }
}
