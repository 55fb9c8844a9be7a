/*
 * Runs the tutorial battle overlay. Enter resets the flags, parks the HUD, buttons and top and
 * bottom bars at hidden offsets, and subscribes to the two ability trackers. Update polls both
 * blades every frame and slides the buttons and HUD in or out only when their visibility changes.
 * While a help prompt is up, time is frozen through a single pause token. Prompts appear as they
 * are needed: spirit and basic ability when their meters reach 1, and orbs one second after the
 * ability is first used. ActivateSpirit, ActivateAbility and ContinueFromOrb close a prompt and
 * release the pause, and Exit unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : DialogController
{
    public GameObject SpiritAttackHelp;
    public GameObject BasicAbilityHelp;

    public GameObject OrbHelp;

    public Text RoundTime;
    public Text RoundText;
    public GameObject ButtonContainer;

    public GameObject HUD;

    public SpriteSheet AbilityActivator;
    public SpriteSheet SpiritActivator;

    public GameObject topBar;
    public GameObject bottomBar;

    public ValueTracker basicAbilityTracker;
    public ValueTracker avatarAttackTracker;

    /// <summary>
    /// Scales the bar height and offsets so they follow the screen's aspect ratio.
    /// </summary>
    private float screenScale;

    private bool wasShowingButtons = false;
    private bool HUDIsShowing = false;
    private bool activatedSpirit = false;
    private bool activatedAbility = false;
    private bool showedOrbs = false;

    private float orbTimer = 0;

    /// <summary>
    /// Non-null while a prompt holds time at zero; every prompt check requires it to be null, so
    /// only one prompt can pause at a time.
    /// </summary>
    private TimingManager.Token pauseToken;

    public override void Enter()
    {
        base.Enter();

        // Removed again in Exit; without that, each Enter would add another handler.
        basicAbilityTracker.Dispatch.AddEventListener("change", OnBasicAbilityActiveChanged);
        avatarAttackTracker.Dispatch.AddEventListener("change", OnAvatarAttackAbilityChanged);

        RoundText.text = Translator.Instance.Token("battle_round") + " 1";

        float idealRatio = 1.333333333f;
        float ratio = (float)Screen.width / (float)Screen.height;

        // Ratio of 4:3 to the actual aspect, e.g. on 16:9 it is 1.333 / 1.778 = 0.75, making the
        // bars 85 * 0.75 = 63.75 units tall.
        screenScale = (idealRatio / ratio);

        SpiritAttackHelp.SetActive(false);
        BasicAbilityHelp.SetActive(false);
        OrbHelp.SetActive(false);

        orbTimer = 0;

        BladeManager.Instance.GetLocalBlade().AddBuff(BaseBuff.BuffType.TUTORIAL, 1, 1000);

        // START OFF SCREEN
        RectTransform topRect = topBar.GetComponent<RectTransform>();
        RectTransform bottomRect = bottomBar.GetComponent<RectTransform>();

        topRect.sizeDelta = new Vector2(topRect.sizeDelta.x, 85 * screenScale);
        bottomRect.sizeDelta = new Vector2(bottomRect.sizeDelta.x, 85 * screenScale);

        topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 85 * screenScale);
        bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -85 * screenScale);

        // These are the same hidden offsets Update animates back to, so the first show slides in
        // from here.
        ButtonContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
        HUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 200);

        HUDIsShowing = false;
        wasShowingButtons = false;
        activatedSpirit = false;
        activatedAbility = false;
        showedOrbs = false;

        Entered();
    }

    private void OnBasicAbilityActiveChanged()
    {
        // Plays on every change event while the value is at or above 1, not only when it first
        // crosses 1.
        if (basicAbilityTracker.GetValue() >= 1)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyBasic", 0, true);
        }
    }

    private void OnAvatarAttackAbilityChanged()
    {
        if (avatarAttackTracker.GetValue() >= 1)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyAvatar", 0, true);
        }
    }

    private void Update()
    {
        SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
        SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();

        // Counts only after the ability prompt is closed and while no pause is held, so the orb
        // prompt appears one unpaused second later.
        if (activatedAbility && !showedOrbs && pauseToken == null)
        {
            orbTimer += Time.deltaTime;

            if (orbTimer > 1)
            {
                OrbHelp.SetActive(true);
                pauseToken = TimingManager.Instance.ModifyTime(0);
            }
        }

        // Buttons show only while both blades exist and are ACTIVE and neither has its spirit
        // active.
        bool showButtons = localBlade != null && localBlade.GetState() == SelroTor.SelroTorState.ACTIVE && remoteBlade != null && remoteBlade.GetState() == SelroTor.SelroTorState.ACTIVE;
        bool showHUD = true;

        if (localBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing || remoteBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing)
        {
            showHUD = false;
        }

        if (localBlade.IsSpiritActive() || remoteBlade.IsSpiritActive())
        {
            showButtons = false;
        }

        // Acting only when visibility changes starts each slide once, instead of restarting it
        // every frame.
        if (showButtons && !wasShowingButtons)
        {
            ButtonContainer.AnimateUIPositionTo(new Vector2(0, 0), 0.35f, EaseMode.Out, EaseType.Exponential);
            wasShowingButtons = true;
        }
        else if (!showButtons && wasShowingButtons)
        {
            ButtonContainer.AnimateUIPositionTo(new Vector3(0, -250), 0.35f, EaseMode.In, EaseType.Quartic);
            wasShowingButtons = false;
        }

        if (showHUD && !HUDIsShowing)
        {
            HUD.AnimateUIPositionTo(new Vector2(0, 0), 0.35f, EaseMode.Out, EaseType.Exponential);

            // The bars snap back to their hidden offsets as soon as the HUD returns; when the HUD
            // hides, they slide to 0 after a 0.5 s delay.
            topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 85 * screenScale);
            bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -85 * screenScale);

            HUDIsShowing = true;
        }
        else if (!showHUD && HUDIsShowing)
        {
            HUD.AnimateUIPositionTo(new Vector2(0, 200), 0.35f, EaseMode.In, EaseType.Quartic);

            topBar.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);
            bottomBar.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);

            HUDIsShowing = false;
        }

        // Counts down from 90 and rounds up, e.g. 12.3 s elapsed shows 78; the clamp keeps it from
        // going below 0.
        RoundTime.text = ((int)Mathf.Max(0, Mathf.Ceil(90f - MatchManager.Instance.GetRoundTime()))).ToString();

        // Checked before the ability prompt, so if both meters reach 1 in the same frame the
        // spirit prompt takes the pause and the ability prompt waits.
        if (!activatedSpirit && pauseToken == null && BladeManager.Instance.GetLocalBlade().Attributes.GetSpirit() >= 1)
        {
            SpiritAttackHelp.SetActive(true);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 3f, new Vector3(1.5f, 0.75f, 0f), new Vector3(7f, 3.5f, 0f));

            pauseToken = TimingManager.Instance.ModifyTime(0);
        }

        if (!activatedAbility && pauseToken == null && BladeManager.Instance.GetLocalBlade().Attributes.GetAbilityCharge() >= 1)
        {
            BasicAbilityHelp.SetActive(true);

            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 3f, new Vector3(1.5f, 0.75f, 0f), new Vector3(7f, 3.5f, 0f));

            pauseToken = TimingManager.Instance.ModifyTime(0);
        }
    }

    public void ActivateSpirit()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/BasicAttackTrigger", 0, true);
        SelroTor blade = BladeManager.Instance.GetLocalBlade();

        // If the spirit ability isn't usable, only the sound plays; the prompt and the pause stay.
        if (AIBrain.Instance.IsSpiritAbiltyUsable())
        {
            SpiritAttackHelp.SetActive(false);

            if (pauseToken != null)
            {
                pauseToken.Dispose();
                pauseToken = null;
            }

            activatedSpirit = true;
            // Unlike ActivateAbility, which only plays the local sprite sheet, this sends an
            // activation message carrying the local blade's id.
            NetworkMessageManager.Instance.SendMessage(NetMsgType.ACTIVATE_ABILITY, new ActivateAbilityMessage(blade.Id, 0, 0), true);
        }
    }

    public void ContinueFromOrb()
    {
        OrbHelp.SetActive(false);

        if (pauseToken != null)
        {
            pauseToken.Dispose();
            pauseToken = null;
        }

        // Keeps the orb prompt from appearing again.
        showedOrbs = true;
    }

    public void ActivateAbility()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/BasicAttackTrigger", 0, true);

        BasicAbilityHelp.SetActive(false);

        if (pauseToken != null)
        {
            pauseToken.Dispose();
            pauseToken = null;
        }

        AbilityActivator.Play();

        // Starts the orb timer in Update.
        activatedAbility = true;
    }

    public override void Exit(bool terminate)
    {
        // Mirrors the registrations made in Enter.
        basicAbilityTracker.Dispatch.RemoveEventListener("change", OnBasicAbilityActiveChanged);
        avatarAttackTracker.Dispatch.RemoveEventListener("change", OnAvatarAttackAbilityChanged);

        base.Exit(terminate);
        Exited();
    }
}
