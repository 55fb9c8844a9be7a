/*
 * Fills a scrolling dialog with one panel per recorded battle and shows win and burst percentages
 * above them. Enter chooses the list: the global recent history when the parameter is
 * ALL_RECENT_BATTLES, otherwise the current blade slot's own battles (parameter -1) or its spirit
 * battles (any other value). BuildResults instantiates result, level-up and tournament panels into
 * contentRect, stacking them downward from a running Y offset. UpdateStats then fills the texts
 * and collapses the stats container to zero width. Update lays the stat icons out in a row from
 * their measured widths each frame and tweens the container open whenever that row's width
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------------------------
public static class BattleHistoryType
{
  public static string MY_BATTLES = "myBattles";
  public static string SPIRIT_TRACK_BATTLES = "spiritTrackBattles";
}

public class BattleHistoryDialog : DialogController
{
  /// <summary>
  /// Both lists are read from the save data in Enter; OnBattleHistoryChange rebuilds from whichever
  /// one matches the requested type.
  /// </summary>
  public List<PlayerSaveDataManager.BladeBattle> battles;
  public List<PlayerSaveDataManager.BladeBattle> spiritBattles;
  /// <summary>
  /// Recreated by every BuildResults call; AddTournamentResult searches it to extend an adjacent
  /// panel of the same tournament.
  /// </summary>
  public List<BattleHistoryTournamentPanel> tournamentPanels;
  public int bladeSlot;

  public GameObject FilterNavigationContainer;

  [SerializeField] private RectTransform contentRect;
  [SerializeField] private GameObject winPrefab;
  [SerializeField] private GameObject lossPrefab;
  [SerializeField] private GameObject drawPrefab;
  [SerializeField] private GameObject levelUpPrefab;
  [SerializeField] private GameObject tournamentPanelPrefab;
  [SerializeField] private GameObject statsContainer;
  [SerializeField] private GameObject trophyIcon;
  [SerializeField] private GameObject burstIcon;
  [SerializeField] private Text winPercent;
  [SerializeField] private Text burstPercent;
  [SerializeField] private Text battleCount;
  [SerializeField] private BattleHistoryToggle toggle;
  [SerializeField] private CanvasGroup myBattlesIcon;
  [SerializeField] private CanvasGroup spiritBattlesIcon;
  [SerializeField] private GameObject noHistory;


  [SerializeField] private GameObject battleTypeLabel;
  private float resultSpacing = 101f;
  private float contentBuffer = 8f;
  private float contentMargin = 10f;
  /// <summary>
  /// Sentinel Parameter value that switches the dialog to the global history and hides the filter
  /// navigation.
  /// </summary>
  public const int ALL_RECENT_BATTLES = -99;
  /// <summary>
  /// Type currently built into the content; OnBattleHistoryChange compares against it to skip
  /// rebuilding the same list.
  /// </summary>
  private string historyType = string.Empty;
  private List<BattleHistoryResult> results;

  private BasicTween maskTween;
  /// <summary>
  /// Last stats row width measured in Update; a differing value restarts the width tween.
  /// </summary>
  private float _statsContentWidth;

  private bool showingAllBattles;
  /// <summary>
  /// Index of the last tournament battle handled by AddTournamentResult, used to decide whether a
  /// new panel directly follows another tournament battle.
  /// </summary>
  private int lastTournamentIndex;

  public override void Enter()
  {
    base.Enter();

    if (Parameter == ALL_RECENT_BATTLES)
    {
      // Set before BuildResults, which checks it to skip tournament grouping and level-up markers.
      this.showingAllBattles = true;
      this.battles = PlayerSaveDataManager.Instance.GetGlobalBattleHistory();
      BuildResults(this.battles);
      ShowMyBattles();
      FilterNavigationContainer.SetActive(false);

    }
    else
    {
      FilterNavigationContainer.SetActive(true);
      bladeSlot = PlayerSaveDataManager.Instance.CurrentBlade;
      battles = PlayerSaveDataManager.Instance.GetBladeSlot(bladeSlot).mBattles;
      spiritBattles = PlayerSaveDataManager.Instance.GetBladeSlot(bladeSlot).mSpiritBattles;

      // Destroys panels left from a previous opening before building.
      ClearResults();

      if (Parameter == -1)
      {
        // Setting historyType before ShowMyBattles makes OnBattleHistoryChange return early, so
        // the show call only sets the icon alphas and the list is built once.
        this.historyType = BattleHistoryType.MY_BATTLES;
        toggle.Init(BattleHistoryToggle.MY_BATTLES_X);
        BuildResults(battles);
        ShowMyBattles();
      }
      else
      {
        this.historyType = BattleHistoryType.SPIRIT_TRACK_BATTLES;
        toggle.Init(BattleHistoryToggle.SPIRIT_BATTLES_X);
        BuildResults(spiritBattles);
        ShowSpiritBattles();
      }

      // Hidden again after BuildResults enabled it through UpdateStats; Update toggles it back on
      // when the measured stats width differs from _statsContentWidth.
      statsContainer.SetActive(false);
    }

    Entered();
  }



  //------------------------------------------------------------------------------

  public void Update()
  {
    // Chains the stat elements left to right from battleCount's position: each X is the previous
    // element's X plus its width plus a fixed gap.
    var battleCountWidth = battleCount.GetComponent<RectTransform>().sizeDelta.x;
    var battleCountBuffer = 25;
    var battleCountStatsBuffer = 10;

    var trophyIconWidth = trophyIcon.GetComponent<RectTransform>().sizeDelta.x;
    var winPercentWidth = winPercent.GetComponent<RectTransform>().sizeDelta.x;
    var winBurstBuffer = 25;

    var burstIconWidth = burstIcon.GetComponent<RectTransform>().sizeDelta.x;
    var burstPercentWidth = burstPercent.GetComponent<RectTransform>().sizeDelta.x;
    var rightMargin = 20;

    // Example: battleCount at x 0 with width 200 puts the trophy at 225; a 40-wide trophy then
    // puts the win text at 275, and so on along the row.
    var trophyIconX = battleCount.transform.localPosition.x + battleCountWidth + battleCountBuffer;
    var winPercentX = trophyIconX + trophyIconWidth + battleCountStatsBuffer;
    var burstIconX = winPercentX + winPercentWidth + winBurstBuffer;
    var burstPercentX = burstIconX + burstIconWidth + battleCountStatsBuffer;

    trophyIcon.transform.localPosition = new Vector3(trophyIconX, trophyIcon.transform.localPosition.y, 0);
    winPercent.transform.localPosition = new Vector3(winPercentX, winPercent.transform.localPosition.y, 0);
    burstIcon.transform.localPosition = new Vector3(burstIconX, burstIcon.transform.localPosition.y, 0);
    burstPercent.transform.localPosition = new Vector3(burstPercentX, burstPercent.transform.localPosition.y, 0);
    // Row width is the right edge of the burst text plus a 20-unit margin; it becomes the tween
    // target for the container width.
    var statsContentWidth = burstPercent.transform.localPosition.x + burstPercentWidth + rightMargin;

    var statsContainerRect = statsContainer.GetComponent<RectTransform>();

    if(this._statsContentWidth != statsContentWidth)
    {
      // Starts from zero, so the container expands over 0.75 seconds each time the row width
      // changes.
      this.maskTween = new BasicTween(0, statsContentWidth, 0.75f, Ease.ExpoEaseOut, 0f);
      this._statsContentWidth = statsContentWidth;

      // For whatever reason, the components under child's of this element are not
      // updating the position accurately, but using the repaint works
      this.statsContainer.SetActive(false);
      this.statsContainer.SetActive(true);
    }

    if(maskTween != null)
    {
      // The value is read before the tween steps, so the first frame after a restart applies the
      // start width of zero.
      var width = maskTween.value;

      statsContainerRect.sizeDelta = new Vector2( width, statsContainerRect.sizeDelta.y );
      maskTween.Update();
    }
  }

  /// <summary>
  /// Rebuilds results and tournamentPanels from scratch; callers clear old content first with
  /// ClearResults. A null or empty list shows the noHistory placeholder and still updates the
  /// stats, which then read zero percent.
  /// </summary>
  public void BuildResults(List<PlayerSaveDataManager.BladeBattle> battles)
  {
    results = new List<BattleHistoryResult>();
    tournamentPanels = new List<BattleHistoryTournamentPanel>();

    if (battles == null || battles.Count == 0)
    {
      this.contentRect.gameObject.SetActive(false);
      this.noHistory.SetActive(true);

      this.UpdateStats();

      return;
    }
    else
    {
      this.contentRect.gameObject.SetActive(true);
      this.noHistory.SetActive(false);
    }

    var positionIndex = 0;
    var topLevel = 0;
    if(!this.showingAllBattles)
    {
      // Starts from the slot's current top level; as the loop walks the list, each drop to a
      // battle's lower level inserts level-up markers.
      topLevel = PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(battles[0].Slot.mIndex);
    }

    // Running Y offset, moving downward (more negative) as each panel is placed.
    var resultY = -contentBuffer;

    var hasTournamentResult = false;
    var lastNonTournamentIndex = 0;

    for (var i = 0; i < battles.Count; i++)
    {
      GameObject resultPrefab;
      // Result codes 3 and 4 use the loss prefab and 2 the draw prefab; every other value falls
      // through to the win prefab.
      if (battles[i].Result == 3
          || battles[i].Result == 4)
      {
        resultPrefab = this.lossPrefab;
      }
      else if (battles[i].Result == 2)
      {
        resultPrefab = this.drawPrefab;
      }
      else
      {
        resultPrefab = this.winPrefab;
      }

      var bladeName = battles[i].Slot.mTop.ObjectName;
      var result = GameObject.Instantiate(resultPrefab);
      var battleResult = result.GetComponent<BattleHistoryResult>();

      battleResult.Init(battles[i], bladeName, battles[i].Slot.mIndex);

      if (!this.showingAllBattles)
      {
        // Tournament
        if (battles[i].TournamentName != string.Empty)
        {
          hasTournamentResult = true;

          // The returned flag is true when a new tournament panel was opened, so that branch
          // leaves 50 units for it, while the else branch records in lastNonTournamentIndex each
          // battle appended to an existing panel.
          var addedToExisting = this.AddTournamentResult(battleResult, i, resultY);
          if (addedToExisting)
          {
            resultY -= 50f;

            // Extra 30-unit gap when the new panel starts right after a battle that extended
            // another panel, separating adjacent tournaments.
            if ((i - lastNonTournamentIndex == 1) && lastNonTournamentIndex != 0)
            {
              resultY -= 30f;
            }

          }
          else
          {
            lastNonTournamentIndex = i;
          }
        }
        else if (hasTournamentResult)
        {
          // The first non-tournament battle after a tournament group gets a 30-unit gap below the
          // group.
          resultY -= 30f;
          hasTournamentResult = false;
        }

        // Level ups
        var currentLvl = battles[i].Level;
        // Example: topLevel 5 and a battle at level 3 insert markers for levels 5 and 4 above that
        // battle, then topLevel becomes 3; a battle at an equal or higher level inserts none.
        for (; topLevel > currentLvl; topLevel--)
        {
          var levelUpPrefab = GameObject.Instantiate(this.levelUpPrefab);
          var levelUpPanel = levelUpPrefab.GetComponent<BattleHistoryLevelUp>();
          levelUpPanel.SetLevel(topLevel);

          this.AddResultPanel(positionIndex, resultY, levelUpPrefab);

          resultY -= this.contentMargin + levelUpPanel.GetComponent<RectTransform>().sizeDelta.y;

          positionIndex++;
        }

        topLevel = currentLvl;
      }

      this.AddResultPanel(positionIndex, resultY, result);

      results.Add(battleResult);
      // Example: with contentBuffer 8, margin 10 and a result height of 91, the first result sits
      // at -8 and the next at -109.
      resultY -= this.contentMargin + battleResult.Height;
      positionIndex++;
    }

    if(hasTournamentResult)
    {
      // Content height is the used extent minus the trailing margin plus bottom padding, 40 when
      // the last battle ended inside a tournament group; e.g. two 91-high results leave resultY at
      // -210, giving 210 - 10 + 8 = 208 in the else branch.
      this.contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, - resultY - contentMargin + 40f);
    }
    else
    {
      this.contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, - resultY - contentMargin + contentBuffer);
    }

    this.contentRect.gameObject.transform.localPosition = new Vector3( 0, - 600, 0 );

    UpdateStats();
  }

  /// <summary>
  /// Appends the battle to a panel of the same tournament whose EndIndex is directly before index,
  /// or else creates a new panel; returns true only when a new panel was created.
  /// </summary>
  private bool AddTournamentResult(BattleHistoryResult result, int index, float resultY)
  {
    var eventName = result.battleData.TournamentName;
    var newPanel = true;
    for(var i = 0; i < tournamentPanels.Count; i++)
    {
      if(tournamentPanels[i].TournametName == eventName && (index - tournamentPanels[i].EndIndex) == 1)
      {
        newPanel = false;
        tournamentPanels[i].AddResult(result, resultY);
      }
    }

    if(newPanel)
    {
      // Adjusts only this local copy, so the extra 30 units shift where the new panel is placed
      // and the Y passed to its AddResult, not the caller's running offset.
      if((index - lastTournamentIndex) == 1 && lastTournamentIndex != 0)
      {
        resultY -= 30f;
      }

      var tournamentPanelObject = GameObject.Instantiate(this.tournamentPanelPrefab);
      var rectTransform = tournamentPanelObject.GetComponent<RectTransform>();
      rectTransform.transform.SetParent(this.contentRect);
      // First sibling so the panel draws behind the result panels parented to contentRect.
      rectTransform.transform.SetAsFirstSibling();

      rectTransform.localScale = this.contentRect.localScale;
      tournamentPanelObject.transform.localPosition = new Vector3( 0, resultY - 10, 0 );

      var tournamentPanel = tournamentPanelObject.GetComponent<BattleHistoryTournamentPanel>();
      tournamentPanel.TournametName = eventName;
      tournamentPanel.StartIndex = index;

      tournamentPanel.AddResult(result, resultY);
      tournamentPanels.Add(tournamentPanel);
    }

    lastTournamentIndex = index;
    return newPanel;
  }

  private void UpdateStats()
  {
    statsContainer.SetActive(true);

    // Singular label by default; kept as is for zero or one result.
    var battleCount = Translator.Instance.Token(localizeTerm: "battle_history_last_battle");

    if (results.Count > 1)
    {
      var battleTemplate = Translator.Instance.Token(localizeTerm: "battle_history_last_battles");
      // The plural template must contain #num_battles, since the parts on both sides of it are
      // read.
      var components = battleTemplate.Split(new string[1]{"#num_battles"}, StringSplitOptions.None);
      
      // The shown count is capped at 25 while the percentages use every result; e.g. 40 results
      // read as 25 battles.
      battleCount = components[0] + Mathf.Min(25, results.Count) + components[1];
    }

    this.battleCount.text = battleCount;
    this.winPercent.text = GetWinPercent() + "%";
    this.burstPercent.text = GetBurstPercent() + "%";

    // Move all these calculations to the update method since the text width may not be accurate yet

    var statsContainerRect = statsContainer.GetComponent<RectTransform>();

    // Zero width hides the row until Update's tween expands the container to the measured width.
    statsContainerRect.sizeDelta = new Vector2( 0, statsContainerRect.sizeDelta.y );
  }

  private void AddResultPanel(int index, float yPosition, GameObject result)
  {
    var rectTransform = result.GetComponent<RectTransform>();
    rectTransform.SetParent(this.contentRect);
    rectTransform.localScale = this.contentRect.localScale;
    result.transform.localPosition = new Vector3(0, yPosition, 0);
  }

  private void AddLevelUpPanel(int index, BattleHistoryLevelUp levelUpPanel)
  {
    var rectTransform = levelUpPanel.GetComponent<RectTransform>();
    rectTransform.SetParent(this.contentRect);
    rectTransform.localPosition = new Vector3(0, index * -resultSpacing, 0);
    rectTransform.localScale = this.contentRect.localScale;
  }

  public void OnBack()
  {
    DialogManager.Instance.Hide("BattleHistory");
  }

  public void ShowMyBattles()
  {
    this.spiritBattlesIcon.alpha = .5f;
    this.myBattlesIcon.alpha = 1;

    OnBattleHistoryChange(BattleHistoryType.MY_BATTLES);
  }

  public void ShowSpiritBattles()
  {
    this.spiritBattlesIcon.alpha = 1;
    this.myBattlesIcon.alpha = .5f;

    OnBattleHistoryChange(BattleHistoryType.SPIRIT_TRACK_BATTLES);
  }

  /// <summary>
  /// Destroys the panels before Exited so nothing built for this opening remains.
  /// </summary>
  public override void Exit(bool terminate)
  {
    base.Exit(terminate);
    ClearResults();
    Exited();
  }

  private void ClearResults()
  {
    foreach (Transform child in this.contentRect.transform)
    {
      // Destroy is deferred to the end of the frame, so old panels remain until then while new
      // ones can be added in the same frame.
      GameObject.Destroy(child.gameObject);
    }

    // Resets the scroll offset of the content.
    this.contentRect.localPosition = new Vector3(0, 0,0 );
  }

  /// <summary>
  /// Rebuilds the list for the given type unless it is already the shown one; an unrecognized type
  /// only clears the content and is still stored.
  /// </summary>
  public void OnBattleHistoryChange(string battleHistoryType)
  {

    if (this.historyType == battleHistoryType)
    {
      return;
    }

    ClearResults();
    if (battleHistoryType == BattleHistoryType.MY_BATTLES)
    {
      BuildResults(this.battles);
    }

    if (battleHistoryType == BattleHistoryType.SPIRIT_TRACK_BATTLES)
    {
      BuildResults(this.spiritBattles);
    }

    this.historyType = battleHistoryType;
  }

  private int GetWinPercent()
  {
    if (results.Count == 0)
    {
      return 0;
    }

    float total = 0;
    float wins = 0;

    for (var i = 0; i < results.Count; i++)
    {
      var result = results[i];

      if (result.Win)
      {
        wins += 1f;
      }

      total += 1f;
    }

    var win = wins / total;

    // Floored, so 2 wins out of 3 shows 66 percent; the empty check above keeps total from being
    // zero.
    return Mathf.FloorToInt(win * 100f);
  }

  private int GetBurstPercent()
  {
    if (results.Count == 0)
    {
      return 0;
    }

    float total = 0;
    float bursts = 0;

    for (var i = 0; i < results.Count; i++)
    {
      var result = results[i];

      if (result.Burst)
      {
        bursts += 1f;
      }

      total += 1f;
    }

    var burst = bursts / total;

    // Same floor rounding as the win percent; a battle counts as a burst only through
    // result.Burst.
    return Mathf.FloorToInt(burst * 100f);
  }
}
