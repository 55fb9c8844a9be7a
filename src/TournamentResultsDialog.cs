/*
 * Shows the end-of-tournament result. Enter picks a trophy prefab and its sound cue from the
 * player's final place, spawns the trophy and sets the localized headline. For first place only,
 * it also records the tournament as complete. Exit destroys the spawned trophy before closing, and
 * Continue hands control back to a TournamentResultsState.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentResultsDialog : DialogController
{
    /// <summary>
    /// Instantiated with no parent in Enter, so Exit has to destroy it itself.
    /// </summary>
    private GameObject trophy;
    public Text headlineText;

    public override void Enter()
    {
        base.Enter();

        int place = MatchManager.Instance.GetTournamentPlace();

        string trophyPath;

        // Load in the correct trophy based on your place.
        switch (place)
        {
            case 1:
                trophyPath = "UI/GoldTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Gold", 0, false);
                break;
            case 2:
                trophyPath = "UI/SilverTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Silver", 0, false);

                break;
            case 3:
                trophyPath = "UI/BronzeTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Bronze", 0, false);

                break;
            // Any place other than 1 to 3, including 0 or negative values, gets the rust trophy.
            default:
                trophyPath = "UI/RustTrophy";
                AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Rusty", 0, false);

                break;
        }

        trophy = Object.Instantiate<GameObject>(Resources.Load<GameObject>(trophyPath));
        // The key embeds the raw place number, so place 4 looks up common_place_4.
        headlineText.text = Translator.Instance.Token("common_place_" + place);

        AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);
        AudioManager.Instance.PlayCue("Audio/Cues/Trophy_Panel", 0, false);

        if (place == 1)
        {
            TournamentManager.Instance.MarkTournamentComplete(MatchManager.Instance.GetCurrentTournament().id);
        }

        Entered();
    }

    public void Continue()
    {
        if (GameStateManager.Instance.GetCurrentState() as TournamentResultsState != null)
        {
            ((TournamentResultsState)GameStateManager.Instance.GetCurrentState()).Continue();
        }
    }

    public override void Exit(bool terminate)
    {
        if (trophy != null)
        {
            Object.Destroy(trophy);
            trophy = null;
        }

        base.Exit(terminate);
        Exited();
    }
}
