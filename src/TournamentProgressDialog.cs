/*
 * Builds a horizontal strip of opponent cards for the current tournament and animates progress
 * along it. Enter reads the tournament and round from MatchManager and passes them to
 * LoadTournament. LoadTournament rebuilds the cards and decorative branches from scratch and sizes
 * the connecting line. On later rounds it slides from the beaten opponent to the current one; on
 * the first round it sweeps the strip from the last opponent back to the first. Continue passes
 * the player's press to the active TournamentProgressState.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TournamentProgressDialog : DialogController
{
    public TournamentCard CardPrefab;
    public GameObject BranchPrefab1;
    public GameObject BranchPrefab2;
    public GameObject BranchPrefab3;

    public RectTransform CardContainer;
    public RectTransform CardParent;
    public RectTransform LineContainer;
    public RectTransform Branches;

    public Text Title;
    public Text Counter;
    public Fuse EffectFuse;

    /// <summary>
    /// Cards other than the focused one are drawn at this scale; the focused card is drawn at full
    /// size.
    /// </summary>
    private const float backgroundScale = 0.8f;
    /// <summary>
    /// Every horizontal position in this dialog steps by cardWidth + cardSpacer = 344 units per
    /// card, plus half a card (122) when centring one.
    /// </summary>
    private const float cardWidth = 244;
    private const float cardSpacer = 100;

    private int lastItem = -1;

    private List<TournamentCard> cards = new List<TournamentCard>();
    private List<GameObject> branches = new List<GameObject>();

    public override void Enter()
    {
        base.Enter();

        LoadTournament(MatchManager.Instance.GetCurrentTournament(), MatchManager.Instance.GetTournamentRound());

        Entered();
    }

    private void AddRandomBranch(float position, bool showOnLeft)
    {
        // With integer bounds Random.Range excludes the upper bound, so style is 0, 1 or 2 and one
        // of the three prefabs is always picked.
        int style = Random.Range(0, 3);
        GameObject branch = null;

        switch (style)
        {
            case 0:
                branch = Instantiate<GameObject>(BranchPrefab1);
                break;
            case 1:
                branch = Instantiate<GameObject>(BranchPrefab2);
                break;
            case 2:
                branch = Instantiate<GameObject>(BranchPrefab3);
                break;
        }

        bool mirror = Random.Range(0, 2) == 0;

        branch.transform.SetParent(Branches, false);
        // A negative X scale flips the branch to the left of its card; the random Y flip only
        // varies the look.
        branch.transform.localScale = new Vector3(showOnLeft ? -1 : 1, mirror ? -1 : 1, 1);
        branch.GetComponent<RectTransform>().anchoredPosition = new Vector2(position, 0f);

        // Kept so the next LoadTournament call can destroy it.
        this.branches.Add(branch);
    }

    /// <summary>
    /// place is a zero-based round index: card place is the opponent being revealed and card place
    /// - 1 the one just beaten.
    /// </summary>
    public void LoadTournament(Tournament tournament, int place)
    {
        // Delete all the cards from last time.
        foreach (TournamentCard card in cards)
        {
            GameObject.Destroy(card.gameObject);
        }
        cards.Clear();

        // Delete all the branches from last time.
        foreach (GameObject branch in this.branches)
        {
            GameObject.Destroy(branch);
        }
        this.branches.Clear();

        BladeDescription[] opponents = tournament.GetOpponents();

        for (int i = 0; i < opponents.Length; ++i)
        {
            TournamentCard card = Instantiate<TournamentCard>(CardPrefab);
            // The just-beaten card starts at full size so it can shrink later; on round 0 no index
            // matches, so every card starts small.
            bool showCurrent = i == place - 1;

            // The second flag is true only for the last card, and the fourth only for cards before
            // place - 1.
            card.LoadOpponent(opponents[i], i == opponents.Length - 1, !showCurrent, i < place - 1);
            card.transform.SetParent(CardParent, false);

            card.transform.localScale = showCurrent ? new Vector3(1, 1, 1) : new Vector3(TournamentProgressDialog.backgroundScale, TournamentProgressDialog.backgroundScale, 1);

            cards.Add(card);

            // The card at index place gets no branches; any other card gets one facing each
            // neighbour, so the first card gets only a right branch and the last only a left one.
            if (i != place)
            {
                float position = (cardWidth + cardSpacer) * i;

                // If this card is in the middle.
                if (i > 0)
                {
                    this.AddRandomBranch(position, true);
                }

                if (i < opponents.Length - 1)
                {
                    this.AddRandomBranch(position, false);
                }
            }
        }

        Title.text = tournament.GenerateTitle(" ");
        // One-based display, e.g. place 2 with 5 opponents reads 3/5.
        Counter.text = (place + 1).ToString() + "/" + opponents.Length;

        float currentY = CardContainer.anchoredPosition.y;

        // Spans from the first card's position to the last: 344 * (n - 1).
        LineContainer.sizeDelta = new Vector2((cardWidth + cardSpacer) * (opponents.Length - 1), 0);

        if (place > 0)
        {
            // For place 2, offsetIn = 344 + 122 = 466 centres the beaten card and offsetOut = 688
            // + 122 = 810 centres the new one; cards[place] requires place to be below the
            // opponent count.
            float offsetIn = (cardWidth + cardSpacer) * (place - 1) + (cardWidth / 2);
            float offsetOut = (cardWidth + cardSpacer) * place + (cardWidth / 2);

            CardContainer.anchoredPosition = new Vector2(-offsetIn, currentY);

            cards[place - 1].MarkComplete(1);
            // The shrink, the grow and the container slide all wait the same 2 seconds and last
            // 0.5 s, so they play as one move.
            cards[place - 1].gameObject.AnimateScaleTo(new Vector3(TournamentProgressDialog.backgroundScale, TournamentProgressDialog.backgroundScale, 1), 0.5f, EaseMode.InOut, EaseType.Cubic, null, 2f);
            cards[place].Reveal(2);
            cards[place].gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1), 0.5f, EaseMode.InOut, EaseType.Cubic, null, 2f);


            CardContainer.gameObject.AnimateUIPositionTo(new Vector2(-offsetOut, currentY), 0.5f, EaseMode.In, EaseType.Cubic, null, 2f);

            // Equals the end of that move, 2 + 0.5 seconds.
            EffectFuse.delay = 2.5f;
        }
        else
        {
            // On the first round the strip starts centred on the last card and slides back to card
            // 0 (offset 122) over 1 s after a 1 s wait. Card 0 begins growing at 1.5 s and is
            // revealed at 1.75 s.
            float offsetOut = (cardWidth + cardSpacer) * (opponents.Length - 1) + (cardWidth / 2);
            CardContainer.anchoredPosition = new Vector2(-offsetOut, currentY);

            CardContainer.gameObject.AnimateUIPositionTo(new Vector2(-(cardWidth / 2), currentY), 1f, EaseMode.InOut, EaseType.Quadratic, null, 1f);

            cards[0].Reveal(1.75f);
            cards[0].gameObject.AnimateScaleTo(new Vector3(1f, 1f, 1), 0.5f, EaseMode.InOut, EaseType.Cubic, null, 1.5f);

            EffectFuse.delay = 2;
        }
    }

    public void Continue()
    {
        // Forwards only when the active game state is a TournamentProgressState; otherwise the
        // press does nothing.
        if (GameStateManager.Instance.GetCurrentState() as TournamentProgressState != null)
        {
            ((TournamentProgressState)GameStateManager.Instance.GetCurrentState()).Continue();
        }
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
