/*
 * Simulates a ten-battle avatar track run for the local blade, pays out its coins and part
 * experience, then shows the results and fills one experience meter per part, one after another.
 * Init runs PlayRun, which sets results and parts and saves, and loads the results scene; Open
 * reads those fields, so it must come after Init. Filling starts when the last meter raises
 * "open": FillNextMeter steps currentMeter, listens to that meter's "levelUp" and "complete", and
 * each "complete" moves on until the screen raises "complete". OnReturnFromLevelUp refills the
 * current meter after a level-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results of a finished avatar (battle) track run. Init plays out the run's battles for the
/// local blade, awards the coins and the parts' experience, records the run as
/// DataManager.LastSimulation and raises "init". Open shows the run over the results scene and
/// fills one experience meter per part; a meter crossing a level raises "levelUp" (the part is
/// CurrentBladePart) and goes on when the dialog calls OnReturnFromLevelUp. "complete" follows the
/// last meter.
/// </summary>
public class AvatarTrackResultsScreen : MonoBehaviour
{
    // A run is ten battles; the gift and Beymaster rewards count on that.
    public const int k_BattlesPerRun = 10;
    public const float k_WinChance = 0.6f;
    public const int k_WinExp = 30;
    public const int k_LossExp = 10;
    public const int k_WinCoins = 50;
    public const int k_LossCoins = 10;

    public Text HeadlineText;
    public Text BladeNameText;
    public Text WinsText;
    public Text ExperienceText;
    public Text CoinsText;
    public GameObject GiftStamp;
    /// <summary>
    /// Only the first parts.Count meters are used; a part beyond Meters.Length gets no meter.
    /// </summary>
    public AvatarResultsMeter[] Meters = new AvatarResultsMeter[0];
    public float meterStagger = 0.15f;

    private AvatarTrackResults scene;
    private DataManager.BattleResults results;
    /// <summary>
    /// Per-part results in Top, Middle, Bottom order; AddPart drops null results.
    /// </summary>
    private List<MatchResultModel.PartResult> parts = new List<MatchResultModel.PartResult>();
    private List<AvatarResultsMeter> activeMeters = new List<AvatarResultsMeter>();
    /// <summary>
    /// -1 before filling starts; CurrentBladePart returns null for any value outside activeMeters.
    /// </summary>
    private int currentMeter = -1;
    private bool _open;
    private EventDispatcher _dispatch;

    public EventDispatcher Dispatch
    {
        get
        {
            if (_dispatch == null)
            {
                _dispatch = new EventDispatcher();
            }
            return _dispatch;
        }
    }

    /// <summary>
    /// The part whose meter is filling (the one that just levelled up).
    /// </summary>
    public BladePart CurrentBladePart
    {
        get
        {
            if (currentMeter < 0 || currentMeter >= activeMeters.Count)
            {
                return null;
            }
            return activeMeters[currentMeter].BladePart;
        }
    }

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    public void Init()
    {
        _open = false;
        currentMeter = -1;
        // Cleared here because Open appends to it; the stamp and meters are hidden so a reused
        // screen starts blank.
        activeMeters.Clear();
        GiftStamp.SetActive(false);
        for (int i = 0; i < Meters.Length; i++)
        {
            Meters[i].gameObject.SetActive(false);
        }

        SelroTor blade = BladeManager.Instance.GetLocalBlade();
        PlayRun(blade);

        // The scene is loaded only while none is held; Kill nulls it so the next Init loads it
        // again. Without a local blade no scene is made.
        if (scene == null && blade != null)
        {
            GameObject prefab = Resources.Load("Scenes/AvatarTrackResults") as GameObject;
            if (prefab != null)
            {
                GameObject sceneObject = GameObject.Instantiate(prefab);
                scene = sceneObject.GetComponent<AvatarTrackResults>();
                scene.Init(blade);
            }
        }

        Dispatch.DispatchEvent(EventDispatcher.INIT);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        _open = true;
        if (scene != null)
        {
            scene.Open();
        }

        HeadlineText.text = Translator.Instance.Token("avatar_track_results_earnings");
        SelroTor blade = BladeManager.Instance.GetLocalBlade();
        BladeNameText.text = blade != null && blade.Top != null ? blade.Top.PartName.ToUpper() : string.Empty;
        // Wins out of the run's battles, e.g. "6 / 10".
        WinsText.text = results.wins.ToString() + " / " + k_BattlesPerRun.ToString();
        ExperienceText.text = "+" + results.experience.ToString("#,##0");
        CoinsText.text = "+" + results.points.ToString("#,##0");

        for (int i = 0; i < Meters.Length; i++)
        {
            if (i < parts.Count)
            {
                Meters[i].Init(parts[i].part, parts[i].expEarned, parts[i].expTotal);
                // Each meter gets a later value: 0, 0.15 and 0.3 for three meters at the default
                // meterStagger.
                Meters[i].Open(i * meterStagger);
                activeMeters.Add(Meters[i]);
            }
        }

        // Without parts (no local blade) no meter would ever raise "open", so "complete" is raised
        // at once.
        if (activeMeters.Count == 0)
        {
            Dispatch.DispatchEvent(EventDispatcher.COMPLETE);
            return;
        }
        // Only the last meter is listened to, as it is given the largest stagger value.
        activeMeters[activeMeters.Count - 1].Dispatch.AddEventListener("open", OnMetersOpen);
    }

    public void OnReturnFromLevelUp()
    {
        if (currentMeter < 0 || currentMeter >= activeMeters.Count)
        {
            return;
        }
        AvatarResultsMeter meter = activeMeters[currentMeter];
        meter.BuildMeterTween();
        // Refills the same meter instead of stepping on; its "complete" listener, still attached,
        // then leads to the next meter.
        meter.FillMeter(false);
    }

    /// <summary>
    /// The run's coins went to a friend: the coin reward is stamped as a gift.
    /// </summary>
    public void MarkAsGift()
    {
        GiftStamp.SetActive(true);
        // Only the display changes; PlayRun already added the coins to the player's points.
        CoinsText.text = "0";
    }

    public void Close()
    {
        // Detaches from every meter so a closed screen ignores their later events.
        RemoveMeterListeners();
        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Drops the results scene with the blade in it.
    /// </summary>
    public void Kill()
    {
        if (scene != null)
        {
            scene.Close();
            scene = null;
        }
        activeMeters.Clear();
        parts.Clear();
    }

    /// <summary>
    /// Plays out the run's battles, each won at k_WinChance, and awards what they earned.
    /// </summary>
    private void PlayRun(SelroTor blade)
    {
        results = new DataManager.BattleResults();
        int wins = 0;
        for (int i = 0; i < k_BattlesPerRun; i++)
        {
            if (Random.Range(0f, 1f) < k_WinChance)
            {
                wins++;
            }
        }
        int losses = k_BattlesPerRun - wins;
        results.wins = wins;
        // Each battle is won when the random value is below 0.6. Example: 6 wins and 4 losses give
        // 6*30 + 4*10 = 220 experience and 6*50 + 4*10 = 340 coins.
        results.experience = wins * k_WinExp + losses * k_LossExp;
        results.points = wins * k_WinCoins + losses * k_LossCoins;

        // Added before SavePlayerData below, so the saved data includes the coins.
        PlayerSaveDataManager.Instance.ModifyPoints(results.points);

        parts.Clear();
        if (blade != null)
        {
            AddPart(MatchResultModel.AwardPartExp(blade.Top, results.experience));
            // A middle that is null or named like the placeholder middle gets no experience,
            // leaving the blade with two meters.
            if (blade.Middle != null && blade.Middle.GetBladePartId().ObjectName != ChooseBlade.PlaceholderMiddle.ObjectName)
            {
                AddPart(MatchResultModel.AwardPartExp(blade.Middle, results.experience));
            }
            AddPart(MatchResultModel.AwardPartExp(blade.Bottom, results.experience));
        }

        DataManager.Instance.LastSimulation = results;
        PlayerSaveDataManager.Instance.SavePlayerData(true);
    }

    private void AddPart(MatchResultModel.PartResult part)
    {
        if (part != null)
        {
            parts.Add(part);
        }
    }

    private void OnMetersOpen()
    {
        // Detached at once so filling starts a single time.
        activeMeters[activeMeters.Count - 1].Dispatch.RemoveEventListener("open", OnMetersOpen);
        FillNextMeter();
    }

    private void FillNextMeter()
    {
        // Stepping before the bound check makes the first call pick meter 0; after the last meter
        // currentMeter equals Count and CurrentBladePart returns null.
        currentMeter++;
        if (currentMeter >= activeMeters.Count)
        {
            Dispatch.DispatchEvent(EventDispatcher.COMPLETE);
            return;
        }
        AvatarResultsMeter meter = activeMeters[currentMeter];
        meter.Dispatch.AddEventListener("levelUp", OnMeterLevelUp);
        meter.Dispatch.AddEventListener("complete", OnMeterComplete);
        meter.FillMeter(true);
    }

    private void OnMeterLevelUp()
    {
        // Listeners read CurrentBladePart to learn which part levelled up.
        Dispatch.DispatchEvent("levelUp");
    }

    private void OnMeterComplete()
    {
        AvatarResultsMeter meter = activeMeters[currentMeter];
        // The finished meter is detached before moving on, so a late event from it cannot be
        // counted against the next meter.
        meter.Dispatch.RemoveEventListener("levelUp", OnMeterLevelUp);
        meter.Dispatch.RemoveEventListener("complete", OnMeterComplete);
        FillNextMeter();
    }

    private void RemoveMeterListeners()
    {
        for (int i = 0; i < activeMeters.Count; i++)
        {
            activeMeters[i].Dispatch.RemoveEventListener("levelUp", OnMeterLevelUp);
            activeMeters[i].Dispatch.RemoveEventListener("complete", OnMeterComplete);
            activeMeters[i].Dispatch.RemoveEventListener("open", OnMetersOpen);
        }
    }
}
