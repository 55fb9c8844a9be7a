using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results of a match over the results scene: the headline, the coins and bonus coins earned,
/// and one experience meter for each part of the local blade. The meters fill one after another;
/// a meter crossing a level asks MatchResultModel to show the level-up and goes on filling when
/// the dialog calls OnReturnFromLevelUp. Raises "complete" through Dispatch when all are full.
/// </summary>
public class MatchResultsScreen : MonoBehaviour
{
    public Text HeadlineText;
    public GameObject VictoryHeadline;
    public GameObject DefeatHeadline;
    public Text CoinsText;
    public Text BonusCoinsText;
    public GameObject BonusCoinsContainer;
    public AvatarResultsMeter[] Meters = new AvatarResultsMeter[0];
    // Seconds between the meters popping in.
    public float meterStagger = 0.15f;

    private MatchResultModel model;
    private List<AvatarResultsMeter> activeMeters = new List<AvatarResultsMeter>();
    private List<int> meterExpTotals = new List<int>();
    private int currentMeter = -1;
    private bool _open;
    private bool _complete;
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

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    public bool IsComplete
    {
        get
        {
            return _complete;
        }
    }

    public void Init()
    {
        model = MatchResultModel.Instance;
        RemoveMeterListeners();
        activeMeters.Clear();
        meterExpTotals.Clear();
        currentMeter = -1;
        _open = false;
        _complete = false;
        for (int i = 0; i < Meters.Length; i++)
        {
            Meters[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the texts from the model and opens the meters; with instant they all pop in at once
    /// instead of one after another.
    /// </summary>
    public void Open(bool instant)
    {
        gameObject.SetActive(true);
        _open = true;

        ResultInfo result = model.Result;
        bool defeat = result.headlineID == ResultInfo.DEFEAT;
        HeadlineText.text = Translator.Instance.Token(result.headlineID);
        VictoryHeadline.SetActive(!defeat);
        DefeatHeadline.SetActive(defeat);

        CoinsText.text = "+" + model.Coins.ToString("#,##0");
        BonusCoinsText.text = "+" + model.BonusCoins.ToString("#,##0");
        BonusCoinsContainer.SetActive(model.BonusCoins > 0);

        List<MatchResultModel.PartResult> parts = model.Parts;
        for (int i = 0; i < Meters.Length; i++)
        {
            if (i < parts.Count)
            {
                Meters[i].Init(parts[i].part, parts[i].expEarned, parts[i].expTotal);
                Meters[i].Open(instant ? 0f : i * meterStagger);
                activeMeters.Add(Meters[i]);
                meterExpTotals.Add(parts[i].expTotal);
            }
            else
            {
                Meters[i].gameObject.SetActive(false);
            }
        }

        if (activeMeters.Count == 0)
        {
            Complete();
            return;
        }
        // Filling starts once the last meter has popped in.
        activeMeters[activeMeters.Count - 1].Dispatch.AddEventListener("open", OnMetersOpen);
    }

    public void Close()
    {
        RemoveMeterListeners();
        if (activeMeters.Count > 0)
        {
            activeMeters[activeMeters.Count - 1].Dispatch.RemoveEventListener("open", OnMetersOpen);
        }
        gameObject.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// The level-up has been shown: the meter that stopped at the level goes on filling.
    /// </summary>
    public void OnReturnFromLevelUp()
    {
        if (currentMeter < 0 || currentMeter >= activeMeters.Count)
        {
            return;
        }
        AvatarResultsMeter meter = activeMeters[currentMeter];
        meter.BuildMeterTween();
        meter.FillMeter(false);
    }

    private void OnMetersOpen()
    {
        activeMeters[activeMeters.Count - 1].Dispatch.RemoveEventListener("open", OnMetersOpen);
        FillNextMeter();
    }

    private void FillNextMeter()
    {
        currentMeter++;
        if (currentMeter >= activeMeters.Count)
        {
            Complete();
            return;
        }
        AvatarResultsMeter meter = activeMeters[currentMeter];
        meter.Dispatch.AddEventListener("levelUp", OnMeterLevelUp);
        meter.Dispatch.AddEventListener("complete", OnMeterComplete);
        meter.FillMeter(true);
    }

    private void OnMeterLevelUp()
    {
        AvatarResultsMeter meter = activeMeters[currentMeter];
        // The meter counts down the levels still to cross, so the level reached is the final level
        // less those.
        int finalLevel = PlayerSaveDataManager.GetLevelFromExpPoints(meterExpTotals[currentMeter]);
        model.LevelUp(meter.BladePart, finalLevel - meter.levelUpCount);
    }

    private void OnMeterComplete()
    {
        AvatarResultsMeter meter = activeMeters[currentMeter];
        meter.Dispatch.RemoveEventListener("levelUp", OnMeterLevelUp);
        meter.Dispatch.RemoveEventListener("complete", OnMeterComplete);
        FillNextMeter();
    }

    private void Complete()
    {
        _complete = true;
        Dispatch.DispatchEvent(EventDispatcher.COMPLETE);
    }

    private void RemoveMeterListeners()
    {
        for (int i = 0; i < activeMeters.Count; i++)
        {
            activeMeters[i].Dispatch.RemoveEventListener("levelUp", OnMeterLevelUp);
            activeMeters[i].Dispatch.RemoveEventListener("complete", OnMeterComplete);
        }
    }
}
