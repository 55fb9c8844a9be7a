/*
 * Runs the tournament menu. It has one weekly tournament panel, a list of challenge panels and
 * four training panels. Enter makes the weekly and challenge panels from one template and
 * subscribes TournamentStarted, and Exit unsubscribes and destroys them, so Exit depends on Enter
 * having run first. Choosing a tournament checks the blade requirement and the entry cost, then
 * fills a confirmation window, and ConfirmEntry charges the fee and starts the tournament. The
 * showingChallenges and showingTraining flags decide whether Back closes a sub-list or leaves for
 * the intro.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TournamentMenuDialog : DialogController
{
    public CurrencyPanel currencyPanel;
    public TournamentPanel panelTemplate;
    public PromptController insufficientFunds;
    public PromptController incompatibleBlade;
    public GameObject confirmEntry;

    public GameObject weeklyContainer;

    public GameObject challenges;
    public GameObject training;

    public GameObject challengeContainer;
    public GameObject trainingContainer;

    public Transform challengeContent;

    public Transform confirmOpponents;
    public Text confirmExperience;
    public Text confirmCurrencty;
    public Text confirmTournamentTitle;
    public Text confirmEntryText;
    public GameObject confirmWeekly;

    public OpponentContainer opponentPrefab;

    public TrainingPanel attackPanel;
    public TrainingPanel staminaPanel;
    public TrainingPanel defensePanel;
    public TrainingPanel balancePanel;

    /// <summary>
    /// These panels are recreated on each Enter and destroyed on each Exit.
    /// </summary>
    private TournamentPanel weeklyTournamentPanel;
    private TournamentPanel[] challengePanels;

    private bool showingChallenges = false;
    private bool showingTraining = false;

    private Tournament selectedTournament;

    /// <summary>
    /// Opponent rows shown in the confirmation window. They are destroyed before the next
    /// tournament's rows are added.
    /// </summary>
    private List<OpponentContainer> previousOpponents = new List<OpponentContainer>();

    // Use this for initialization
    void Start () 
    {
        // Unity calls Start once per component, so each training panel's handler is attached once
        // for the whole lifetime of the dialog.
        attackPanel.Started += TrainingStarted;
        staminaPanel.Started += TrainingStarted;
        defensePanel.Started += TrainingStarted;
        balancePanel.Started += TrainingStarted;
    }


    public override void Enter()
    {
        base.Enter();

        currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints());

        //load weekly tournament
        weeklyTournamentPanel = Instantiate(panelTemplate);
        weeklyTournamentPanel.transform.SetParent(weeklyContainer.transform, false);
        weeklyTournamentPanel.LoadTournament(TournamentManager.Instance.GetWeeklyTournament());
        weeklyTournamentPanel.Started += TournamentStarted;

        // Every entry begins on the main view with both sub-lists hidden.
        showingChallenges = false;
        showingTraining = false;
        challengeContainer.gameObject.SetActive(false);
        trainingContainer.gameObject.SetActive(false);

        //load challenge tournaments
        var startChallenges = TournamentManager.Instance.GetChallenges();
        // One panel per challenge, kept in an array so Exit can unsubscribe each one and destroy
        // it.
        challengePanels = new TournamentPanel[startChallenges.Length];
        
        for(int i = 0; i < startChallenges.Length; i++)
        {
            var temp = Instantiate(panelTemplate);
            temp.transform.SetParent(challengeContent, false);
            temp.LoadTournament(startChallenges[i]);
            temp.Started += TournamentStarted;

            challengePanels[i] = temp;
        }


        //reset animations

        weeklyContainer.SetActive(true);

        challenges.SetActive(true);
        training.SetActive(true);
        Entered();
    }

    /// <summary>
    /// Starts training only if the current blade's type matches the panel's type, where NONE counts
    /// as BALANCED. Otherwise it shows the incompatible prompt with a reason for the required type.
    /// </summary>
    void TrainingStarted(object sender, EventArgs e)
    {
        //determine if player has the correct blade
        BladeDescription currentBlade = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
        var desiredType = (sender as TrainingPanel).type;
        if (desiredType == Ability.AbilityType.NONE)
        {
            desiredType = Ability.AbilityType.BALANCED;
        }

        if (currentBlade.GetBladeType() != desiredType)
        {
            //incompatible blade

            string reason = string.Empty;
            // BALANCED and any other type share the balance message.
            switch(desiredType)
            {
                case Ability.AbilityType.ATTACK:
                    reason = Translator.Instance.Token("tournament_requirement_attack");
                    break;

                case Ability.AbilityType.DEFEND:
                    reason = Translator.Instance.Token("tournament_requirement_defense");
                    break;

                case Ability.AbilityType.STAMINA:
                    reason = Translator.Instance.Token("tournament_requirement_stamina");
                    break;

                default:
                case Ability.AbilityType.BALANCED:
                    reason = Translator.Instance.Token("tournament_requirement_balance");
                    break;
            }

            string headline = Translator.Instance.Token("tournament_incompatible_headline");
            string body = Translator.Instance.Token("tournament_incompatible_paragraph");
            // The placeholder token in the translated paragraph is replaced with the reason.
            body = body.Replace("#tournament_requirement", reason);

            incompatibleBlade.Init(headline, body);
            incompatibleBlade.Open();

            return;
        }
        else
        {
            //start training
            TrainingState.CurrentType = desiredType;

            GameStateManager.Instance.SwitchToState(BaseState.StateType.TRAINING, 0);
        }
    }

    /// <summary>
    /// Checks the tournament requirement before funds, so an incompatible blade is reported even
    /// when the player is also short of points. For example, with 400 points and an entry cost of
    /// 500, a compatible blade gets the insufficient funds prompt instead.
    /// </summary>
    void TournamentStarted(object sender, EventArgs e)
    {
        //show confirmation window
        selectedTournament = (sender as TournamentPanel).GetTournament();


        if (!selectedTournament.RequirementIsMet())
        {
            //incompatible blade

            string headline = Translator.Instance.Token("tournament_incompatible_headline");
            string body = Translator.Instance.Token("tournament_incompatible_paragraph");
            body = body.Replace("#tournament_requirement", selectedTournament.GenerateRequirementDescription());

            incompatibleBlade.Init(headline, body);
            incompatibleBlade.Open();

            return;
        }
        else if(PlayerSaveDataManager.Instance.GetNumPoints() < selectedTournament.entryCost)
        {
            //insufficient funds

            string headline = Translator.Instance.Token("store_insufficient_funds");
            string body = Translator.Instance.Token("tournament_insufficient_funds");

            insufficientFunds.Init(headline, body);
            insufficientFunds.Open();

            return;
        }

        //clear statuses from previous tournaments
        foreach(OpponentContainer prev in previousOpponents)
        {
            // Rows from an earlier selection are destroyed so the window lists only this
            // tournament's opponents.
            GameObject.Destroy(prev.gameObject);
        }
        previousOpponents.Clear();

        //display the opponents
        var opponents = selectedTournament.GetOpponents();
        foreach (var opponent in opponents)
        {
            var temp = Instantiate(opponentPrefab);
            temp.Load(opponent);
            temp.transform.SetParent(confirmOpponents, false);

            previousOpponents.Add(temp);
        }


        //display the rewards/requirements
        string confirmBody = Translator.Instance.Token("tournament_confirm_paragraph");
        // The N0 format adds group separators and no decimals. In an English culture, 12500
        // becomes "12,500".
        confirmBody = confirmBody.Replace("#tournament_cost", string.Format("{0:N0}", selectedTournament.entryCost));

        // The weekly marker is shown only for tournaments that have an expiry.
        confirmWeekly.SetActive(selectedTournament.expires != null);
        confirmTournamentTitle.text = selectedTournament.GenerateTitle("\n");
        confirmEntryText.text = confirmBody; //requires
        confirmCurrencty.text = selectedTournament.GetPoints(1).ToString("N0");
        confirmExperience.text = selectedTournament.GetExperience(1).ToString("N0");

        confirmEntry.SetActive(true);
    }


    void AnimatePartsOut()
    {
        weeklyContainer.SetActive(false);

        challenges.SetActive(false);
        training.SetActive(false);
    }

    /// <summary>
    /// Turning each container off and then on again makes an already active object go through
    /// deactivation and activation once more.
    /// </summary>
    void AnimatePartsIn()
    {
        //in condition, reset animation
        weeklyContainer.SetActive(false);
        weeklyContainer.SetActive(true);

        challenges.SetActive(false);
        challenges.SetActive(true);

        training.SetActive(false);
        training.SetActive(true);
    }


    /// <summary>
    /// When player selects the exit button on the gui
    /// </summary>
    public void Back()
    {
        // Back first closes an open sub-list and brings the main parts back. Only from the main
        // view does it switch to the intro.
        if (showingChallenges)
        {
            //undo challenge list
            AnimatePartsIn();

            challengeContainer.gameObject.SetActive(false);
            showingChallenges = false;
        }
        else if(showingTraining)
        {
            AnimatePartsIn();

            trainingContainer.gameObject.SetActive(false);
            showingTraining = false;
        }
        else
        {
            //back to start
            GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, -1);
        }
    }

    /// <summary>
    /// When player selects the challenge button on gui
    /// </summary>
    public void ShowChallenges()
    {
        showingChallenges = true;

        weeklyContainer.SetActive(false);
        AnimatePartsOut();

        challengeContainer.gameObject.SetActive(true);
        // A horizontal normalized position of 0 scrolls the list to its left end each time it is
        // shown.
        challengeContainer.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// When player selects the training button on the gui
    /// </summary>
    public void ShowTraining()
    {
        showingTraining = true;

        AnimatePartsOut();

        trainingContainer.gameObject.SetActive(true);
        trainingContainer.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }



    public void DismissIncompatible()
    {
        incompatibleBlade.Close();
    }

    public void DismissInsufficientFunds()
    {
        insufficientFunds.Close();
    }

    /// <summary>
    /// Relies on TournamentStarted having set selectedTournament and checked funds, because it does
    /// not check them again. The fee is deducted and saved before the tournament starts.
    /// </summary>
    public void ConfirmEntry()
    {
        //pay the fee
        PlayerSaveDataManager.Instance.ModifyPoints(-selectedTournament.entryCost);
        PlayerSaveDataManager.Instance.SavePlayerData(true);

        //start tournament
        MatchManager.Instance.StartTournament(selectedTournament, 0);

        GameStateManager.Instance.SwitchToState(BaseState.StateType.TOURNAMENTPROGRESS, 0);

        confirmEntry.SetActive(false);
    }

    public void CancelEntry()
    {
        confirmEntry.SetActive(false);
    }


    /// <summary>
    /// Reads the panels created in Enter, so it needs Enter to have run first. Unsubscribing before
    /// destroying means no removed panel still calls TournamentStarted.
    /// </summary>
    public override void Exit(bool terminate)
    {
        //unbind events and clean up weekly tournament panel
        weeklyTournamentPanel.Started -= TournamentStarted;
        GameObject.Destroy(weeklyTournamentPanel.gameObject);

        //unbind events and clean up tournament panels
        foreach(var panel in this.challengePanels)
        {
            panel.Started -= TournamentStarted;

            GameObject.Destroy(panel.gameObject);
        }

        base.Exit(terminate);

        Exited();
    }
}
