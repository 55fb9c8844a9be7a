/*
 * Runs a localized tutorial slideshow before a training battle. Enter reads the training ability
 * type from TrainingState to decide how many slides apply and which text-token family to load. It
 * then fills the slide, try-it and try-again texts and opens on either the first slide or, on a
 * second try, the try-again panel. Continue steps through the slides with JumpToSlide until the
 * index reaches slideCount, then asks the current TrainingState to begin the battle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrainingDialog : DialogController
{
    //MAIN CONTENT PANEL
    public GameObject Slide1;
    public GameObject Slide2;
    public GameObject Slide3;
    public GameObject TryIt;
    public GameObject TryAgain;

    public Text SlideHeader1;
    public Text SlideParagraph1;
    public Text SlideHeader2;
    public Text SlideParagraph2;
    public Text SlideHeader3;
    public Text SlideParagraph3;
    public Text TryItHeader;
    public Text TryAgainHeader;
    public Text TryAgainParagraph;

    /// <summary>
    /// Number of slides the current training type uses, 2 or 3, so it never exceeds the three
    /// entries built in Awake; the index equal to it is the try-it step.
    /// </summary>
    private int slideCount;
    private int currentSlide;
    private List<Text> paragraphs = new List<Text>();
    private List<Text> headers = new List<Text>();
    private List<GameObject> slides = new List<GameObject>();

    void Awake()
    {
        slides.AddRange(new[]{ Slide1, Slide2, Slide3 });
        paragraphs.AddRange(new[] {SlideParagraph1, SlideParagraph2, SlideParagraph3});
        headers.AddRange(new[] { SlideHeader1, SlideHeader2, SlideHeader3 });
    }

    private void JumpToSlide(int slide)
    {
        currentSlide = slide;
        TryAgain.SetActive(false);
        // For balance, slideCount is 2: indexes 0 and 1 show Slide1 and Slide2, and JumpToSlide(2)
        // hides every slide, since 2 is not below slideCount, and shows TryIt instead.
        TryIt.SetActive(slide == slideCount);
        for (int i = 0; i < slides.Count; i++)
        {
            slides[i].SetActive(i == slide && i<slideCount);
        }
    }

    public override void Enter()
    {
        string type = string.Empty;
        switch (TrainingState.CurrentType)
        {
            case Ability.AbilityType.ATTACK:
                slideCount = 3;
                type = "attack";
                break;
            case Ability.AbilityType.DEFEND:
                slideCount = 3;
                type = "defense";
                break;
            case Ability.AbilityType.STAMINA:
                slideCount = 3;
                type = "stamina";
                break;
            case Ability.AbilityType.NONE:
            case Ability.AbilityType.BALANCED:
                slideCount = 2;
                type = "balance";
                break;
        }

        for (int i = 0; i < slideCount; i++)
        {
            // Token keys are numbered from 1, so index 0 reads training_attack_slide1_headline for
            // attack.
            headers[i].text  = Translator.Instance.Token($"training_{type}_slide{i+1}_headline");
            paragraphs[i].text = Translator.Instance.Token($"training_{type}_slide{i+1}_paragraph");
        }

        // The try-again texts use the slide number one past the last shown slide, for example
        // slide4 for attack or slide3 for balance.
        TryAgainHeader.text = Translator.Instance.Token($"training_{type}_slide{slideCount+1}_headline");
        TryAgainParagraph.text = Translator.Instance.Token($"training_{type}_slide{slideCount + 1}_paragraph");

        TryItHeader.text = Translator.Instance.Token($"training_{type}_battle_prompt");

        if (((TrainingState)GameStateManager.Instance.GetCurrentState()).IsSecondTry())
        {
            // An index of 3 is at or above slideCount for every type, so the next Continue begins
            // the battle instead of stepping into the slides.
            currentSlide = slides.Count;
            TryAgain.SetActive(true);
            TryIt.SetActive(false);
            for (int i = 0; i < slides.Count; i++)
            {
                slides[i].SetActive(false);
            }
        }
        else
        {
            JumpToSlide(0);
        }
        
        base.Enter();
        Entered();
    }

    public void Continue()
    {
        
        if (currentSlide < slideCount)
        {
            JumpToSlide(currentSlide+1);
        }
        else
        {
            (GameStateManager.Instance.GetCurrentState() as TrainingState).BeginBattle();
        }

    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

}
