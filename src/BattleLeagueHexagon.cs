/*
 * Shows exactly one of four views for a league slot. The active view with its countdown timer is
 * used when the slot is joined and not complete, and the complete view when it is joined and
 * finished. An invites view shows the invite count when the slot is not joined but has invites;
 * otherwise the not-started view is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueHexagon : MonoBehaviour {
    [SerializeField] private GameObject _notStarted = null;
    [SerializeField] private GameObject _invites = null;
    [SerializeField] private GameObject _active = null;
    [SerializeField] private GameObject _complete = null;
    [SerializeField] private BattleLeagueTimer _timer = null;
    [SerializeField] private Text _notificationCount = null;

    public void Refresh(LeagueSlot slot)
    {
        // All four views are hidden first, so only the one chosen below stays active after a
        // refresh.
        _notStarted.SetActive(false);
        _invites.SetActive(false);
        _active.SetActive(false);
        _complete.SetActive(false);

        if (slot.IsJoined)
        {
            if (!slot.IsComplete)
            {
                _active.SetActive(true);
                _timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
            }
            else
            {
                _complete.SetActive(true);
            }
        }
        else if (slot.Invites.Count > 0)
        {
            _invites.SetActive(true);
            _notificationCount.text = slot.Invites.Count.ToString();
        }
        else
        {
            _notStarted.SetActive(true);
        }
    }
}
