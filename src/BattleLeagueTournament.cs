/*
 * Builds a single-elimination bracket from tier prefabs and steps through its matches one at a
 * time. SetPlayers must run first. It pads the player list to a power of two, seeds it,
 * recursively instantiates nested tier objects and flattens them into a play order that runs from
 * first-round matches to the final. Each AdvanceTournament coroutine call resolves the current
 * match with the given winner, records the loser, moves the winner up into the parent tier, and
 * pans and zooms the shared root onto the next matchup. After the final, PlayerPlacement lists the
 * champion first, followed by the losers in reverse order of elimination.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class BattleLeagueTournament : MonoBehaviour
{
    [SerializeField]
    private BattleLeagueTournamentTier[] _tiers = new BattleLeagueTournamentTier[0];
    [SerializeField]
    private Transform _root = null;
    [SerializeField]
    private Vector3[] _tierScales = new Vector3[0];
    [SerializeField]
    private Vector2[] _tierPositions = new Vector2[0];
    [SerializeField]
    private ProfileDisplay _finalWinner = null;
    [SerializeField]
    private GameObject _trophyContainer = null;

    /// <summary>
    /// Battles in play order: every match of the deepest tier first, then each higher tier, with
    /// the final last.
    /// </summary>
    private List<BattleLeagueTournamentTier> _battleStack;
    private BattleLeagueTournamentTier _finalBattle;
    /// <summary>
    /// Index into _battleStack of the match currently shown; it is -1 until the first
    /// AdvanceTournament call.
    /// </summary>
    private int _battleIndex;

    /// <summary>
    /// Filled during play with each match's loser; it is reversed after the final so the champion
    /// comes first.
    /// </summary>
    public List<ProfileInfo> PlayerPlacement { get; private set; }

    public ProfileInfo CurrentPlayer1 { get; private set; }
    public ProfileInfo CurrentPlayer2 { get; private set; }

    public bool IsDone
    {
        get
        {
            // Reads _battleStack, so it needs SetPlayers to have run.
            return _battleIndex >= _battleStack.Count;
        }
    }

    public void SetPlayers(ProfileInfo[] players)
    {
        // A previous bracket is destroyed so that repeated calls don't stack trees under the root.
        if (_finalBattle != null)
        {
            Destroy(_finalBattle.gameObject);
            _finalBattle = null;
        }

        PlayerPlacement = new List<ProfileInfo>();
        _trophyContainer.SetActive(true);
        _finalWinner.gameObject.SetActive(false);

        // Determine what the test is size we need
        float tierCount = players.Length;
        int tierIndex = 0;
        int maxPlayers = 2;
        // Halves the count until it fits in two, doubling the slot count each time; e.g. 5 players
        // gives 2.5, then 1.25, so 8 slots and tierIndex 2.
        while (tierCount > 2)
        {
            tierCount /= 2;
            maxPlayers *= 2;
            tierIndex++;
        }

        // _tiers holds one prefab per bracket depth, so the depth must index into it; _tierScales
        // and _tierPositions are indexed the same way.
        if (tierIndex >= _tiers.Length)
        {
            throw new Exception("Too many players for tournament!");
        }

        Queue<ProfileInfo> q = new Queue<ProfileInfo>(players);
        ProfileInfo[] playerList = new ProfileInfo[maxPlayers];

        // First pass seed players: Forward pass
        for (int i = 0; i < maxPlayers; i += 2)
        {
            // Every even slot gets one player, so each first-round pair has a top seed. Whenever
            // any halving occurred, the list is longer than maxPlayers/2, so the queue does not
            // run dry here.
            playerList[i] = q.Dequeue();
        }

        // Second pass, we need to backfill empty spots in the final bracket
        int stepSize = maxPlayers / 2;
        // Remaining players fill odd slots at ever finer spacing: with 8 slots the first pass
        // tries indices 1 and 5, the next pass 1, 3, 5 and 7. For 5 players the list becomes p1,
        // p5, p2, empty, p3, empty, p4, empty, so only p1 and p5 play a first-round match.
        for (int stepDivisor = stepSize / 2; stepDivisor >= 1 && q.Count > 0; stepDivisor /= 2)
        {
            for (int i = 0; i < stepSize && q.Count > 0; i += stepDivisor)
            {
                int index = i * 2 + 1;
                if (playerList[index] == null)
                {
                    playerList[index] = q.Dequeue();
                }
            }
        }

        List<TournamentBattle> tierList = new List<TournamentBattle>();
        // Builds the whole tree recursively from the padded list; the returned root is the final
        // match.
        _finalBattle = BuildTournament(playerList, 0, playerList.Length, tierIndex, tierList);
        // Order records creation order, which is depth-first with the first half before the
        // second, so matches within a tier run left to right.
        _battleStack = tierList.OrderBy(x => x.TierIndex).ThenBy(x => x.Order).Select(x => x.Battle).ToList();
        _finalBattle.transform.SetParent(_root, false);

        _root.GetComponent<RectTransform>().anchoredPosition = _tierPositions[tierIndex];
        _root.transform.localScale = _tierScales[tierIndex];
        // A value of -1 makes the first AdvanceTournament call skip resolving a match and just
        // move to match 0.
        _battleIndex = -1;
    }

    public IEnumerator AdvanceTournament(ProfileInfo winner)
    {
        yield return new WaitForSeconds(1.0f);

        if (_battleIndex >= 0)
        {
            BattleLeagueTournamentTier battle = _battleStack[_battleIndex];

            ProfileInfo loser;
            // DeclareWinner yields null as the loser when the winner is neither player, and that
            // null is still recorded.
            battle.DeclareWinner(winner, out loser);
            PlayerPlacement.Add(loser);
            
            yield return new WaitForSeconds(1.0f);
            // Started without waiting, so the winner moves up into the parent slot 0.35 s in while
            // the view pans to the winner position.
            StartCoroutine(DelayedShowNext(battle, winner));

            yield return AnimateToLocation(battle.WinnerCenter, battle.OptimalScale, 0.25f, 0.001f, 0.0001f);

            yield return new WaitForSeconds(0.5f);

            // The final gets an extra second before the tournament ends.
            if (battle.Parent == null)
            {
                yield return new WaitForSeconds(1.0f);
            }
        }

        ++_battleIndex;
        if (!this.IsDone)
        {
            BattleLeagueTournamentTier battle = _battleStack[_battleIndex];

            CurrentPlayer1 = battle.Player1;
            CurrentPlayer2 = battle.Player2;

            AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Move", 0, true);
            yield return AnimateToLocation(battle.MatchupCenter, battle.OptimalScale, 0.25f, 0.001f, 0.0001f);
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            // After the final, the champion is appended and the list is reversed: for 4 players,
            // losers q1, q2 and final loser f, then champion c, give c, f, q2, q1.
            PlayerPlacement.Add(winner);
            PlayerPlacement.Reverse();
        }
    }

    private IEnumerator DelayedShowNext(BattleLeagueTournamentTier battle, ProfileInfo winner)
    {
        yield return new WaitForSeconds(0.35f);
        if (battle.Parent != null)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Advance", 0, true);
            battle.Parent.SetPlayerFromTier(battle, winner);
        }
        else
        {
            AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Trophy", 0, true);
            _finalWinner.SetProfile(winner);
            _trophyContainer.SetActive(false);
            _finalWinner.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Pans and zooms _root so that target ends at the world origin at the given uniform scale,
    /// easing position and scale separately with SmoothDamp until each is within its threshold.
    /// </summary>
    private IEnumerator AnimateToLocation(Transform target, float scale, float dampening, float distanceThreshold, float scaleThreshold)
    {
        // Target will be something in the view of the canvas, so we need to fake the scale and position
        // then put it back so the SmoothDamp works properly. We then set the location actually
        // on were we want it to be in the center of the screen (0,0)
        Vector3 oldScale = _root.localScale;
        Vector3 oldPosition = _root.position;
        // The root is briefly put at the origin with the final scale, so target.position reads the
        // offset target will have after zooming. Negating x and y gives the root position that
        // puts target at the origin, and depth keeps the root's current z.
        _root.localScale = new Vector3(scale, scale, scale);
        _root.position = new Vector3(0, 0, 0);
        Vector3 targetPosition = target.position;
        targetPosition.x *= -1;
        targetPosition.y *= -1;
        targetPosition.z = oldPosition.z;
        _root.localScale = oldScale;
        _root.position = oldPosition;

        Vector3 targetScale = new Vector3(scale, scale, scale);

        Vector3 scaleVelocity = new Vector3();
        Vector3 positionVelocity = new Vector3();

        bool scaleDone = false;
        bool positionDone = false;
        // Each loop iteration is one frame. Each value snaps to its exact target once it is within
        // threshold, and the loop ends only when both have.
        while (!scaleDone || !positionDone)
        {
            if (!scaleDone)
            {
                _root.localScale = Vector3.SmoothDamp(_root.localScale, targetScale, ref scaleVelocity, dampening);
                if ((_root.localScale - targetScale).magnitude < scaleThreshold)
                {
                    _root.localScale = targetScale;
                    scaleDone = true;
                }
            }

            if (!positionDone)
            {
                _root.position = Vector3.SmoothDamp(_root.position, targetPosition, ref positionVelocity, dampening);
                if ((_root.position - targetPosition).magnitude < distanceThreshold)
                {
                    _root.position = targetPosition;
                    positionDone = true;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Recursively instantiates the tier prefab for this depth over players[start .. start+count)
    /// and registers it in battles before its children. Depth 0 is a single pair, depth 1 resolves
    /// byes, and deeper levels split the range in half.
    /// </summary>
    private BattleLeagueTournamentTier BuildTournament(ProfileInfo[] players, int start, int count, int tierIndex, List<TournamentBattle> battles)
    {
        BattleLeagueTournamentTier tier = Instantiate(_tiers[tierIndex]);
        battles.Add(new TournamentBattle(tier, tierIndex, battles.Count));
        tier.Initialize();

        if (tierIndex == 0)
        {
            if (count != 2)
            {
                throw new Exception("Failed to generate bracket.");
            }

            tier.SetPlayer1(players[start], false);
            tier.SetPlayer2(players[start + 1], false);
        }
        else if (tierIndex == 1)
        {
            if (count != 4)
            {
                throw new Exception("Failed to generate bracket.");
            }

            // End Case 2x only
            if (players[start] == null)
            {
                // A pair with one empty slot is a bye: the present player goes straight into this
                // tier with no first-round match.
                tier.SetPlayer1(players[start + 1], false);
            }
            else if (players[start + 1] == null)
            {
                tier.SetPlayer1(players[start], false);
            }
            else
            {
                tier.AttachTier1(BuildTournament(players, start, 2, 0, battles));
            }

            if (players[start + 2] == null)
            {
                tier.SetPlayer2(players[start + 3], false);
            }
            else if (players[start + 3] == null)
            {
                tier.SetPlayer2(players[start + 2], false);
            }
            else
            {
                tier.AttachTier2(BuildTournament(players, start + 2, 2, 0, battles));
            }
        }
        else
        {
            // We build new tiers
            int halfCount = count / 2;
            // Deeper tiers only split the range; empty slots are resolved once the recursion
            // reaches depth 1.
            tier.AttachTier1(BuildTournament(players, start, halfCount, tierIndex - 1, battles));
            tier.AttachTier2(BuildTournament(players, start + halfCount, halfCount, tierIndex - 1, battles));
        }

        return tier;
    }

    /// <summary>
    /// Pairs a created tier with its depth and creation order so the flat battle order can be
    /// sorted.
    /// </summary>
    private class TournamentBattle
    {
        public TournamentBattle(BattleLeagueTournamentTier battle, int tierIndex, int order)
        {
            Battle = battle;
            TierIndex = tierIndex;
            Order = order;
        }

        public BattleLeagueTournamentTier Battle { get; private set; }
        public int TierIndex { get; private set; }
        public int Order { get; private set; }
    }
}
