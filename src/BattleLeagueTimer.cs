/*
 * Counts down to an expiry time as two-digit days, hours and minutes, refreshing every frame while
 * updating is enabled. Each label is rewritten only when its own component changes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BattleLeagueTimer : MonoBehaviour
{
    [SerializeField]
    private Text _days = null;
    [SerializeField]
    private Text _hours = null;
    [SerializeField]
    private Text _minutes = null;
    private TimeSpan _lastSpan;
    private DateTime _expireDate;
    private bool _update;

    public void SetExpireDate(DateTime expireDate, bool update)
    {
        // Resetting the last span to zero matches the "00" labels written below, so the first
        // UpdateTime only rewrites components that are nonzero.
        _lastSpan = new TimeSpan();
        _expireDate = expireDate;
        _update = false;
        _days.text = "00";
        _hours.text = "00";
        _minutes.text = "00";
        _update = update;
        UpdateTime();
    }

    private void Update()
    {
        if (_update)
        {
            UpdateTime();
        }
    }

    private void UpdateTime()
    {
        DateTime now = DateTime.Now;
        TimeSpan span = new TimeSpan();
        if (now < _expireDate)
        {
            span = _expireDate - now;
            // Adding half a second rounds to the nearest second; e.g. 2h 4m 59.6s left becomes 2h
            // 5m 0.1s and shows 00, 02, 05. Past the expiry the span stays zero.
            span = span.Add(TimeSpan.FromSeconds(0.5f));
        }

        if (_lastSpan.Days != span.Days)
        {
            _days.text = span.Days.ToString("00");
        }

        if (_lastSpan.Hours != span.Hours)
        {
            _hours.text = span.Hours.ToString("00");
        }

        if (_lastSpan.Minutes != span.Minutes)
        {
            _minutes.text = span.Minutes.ToString("00");
        }

        _lastSpan = span;
    }
}
