using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the tournaments (Resources/Tournaments): the challenges, always open, and the weekly
/// tournament, one of the weekly ones chosen by the week of the year and open until the week
/// ends. Completions are kept by PlayerSaveDataManager.
/// </summary>
public class TournamentManager
{
    public enum RestrictionType
    {
        None = 0,
        Spirit,
        Level,
        BladeType
    }

    private static TournamentManager s_Instance;
    public static TournamentManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TournamentManager();
                s_Instance.LoadData();
            }
            return s_Instance;
        }
    }

    private List<Tournament> mChallenges = new List<Tournament>();
    private List<Tournament> mWeekly = new List<Tournament>();

    void LoadData()
    {
        Tournament[] tournaments = Resources.LoadAll<Tournament>("Tournaments");
        if (tournaments != null)
        {
            for (int i = 0; i < tournaments.Length; i++)
            {
                if (tournaments[i] == null)
                {
                    continue;
                }
                if (tournaments[i].weekly)
                {
                    mWeekly.Add(tournaments[i]);
                }
                else
                {
                    mChallenges.Add(tournaments[i]);
                }
            }
        }
        mChallenges.Sort((a, b) => a.id.CompareTo(b.id));
        mWeekly.Sort((a, b) => a.id.CompareTo(b.id));
    }

    public Tournament[] GetChallenges()
    {
        return mChallenges.ToArray();
    }

    /// <summary>
    /// This week's tournament, with expires set to the end of the week (Monday 00:00 local). Null
    /// when there is no weekly tournament.
    /// </summary>
    public Tournament GetWeeklyTournament()
    {
        if (mWeekly.Count == 0)
        {
            return null;
        }
        DateTime weekStart = GetWeekStart(DateTime.Now);
        Tournament tournament = mWeekly[GetWeekNumber(weekStart) % mWeekly.Count];
        tournament.expires = weekStart.AddDays(7);
        return tournament;
    }

    public Tournament GetTournament(int id)
    {
        for (int i = 0; i < mChallenges.Count; i++)
        {
            if (mChallenges[i].id == id)
            {
                return mChallenges[i];
            }
        }
        for (int i = 0; i < mWeekly.Count; i++)
        {
            if (mWeekly[i].id == id)
            {
                if (mWeekly[i].expires == null)
                {
                    mWeekly[i].expires = GetWeekStart(DateTime.Now).AddDays(7);
                }
                return mWeekly[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Records that the player won the tournament and saves.
    /// </summary>
    public void MarkTournamentComplete(int id)
    {
        Tournament tournament = GetTournament(id);
        if (tournament == null)
        {
            return;
        }
        PlayerSaveDataManager.Instance.SetTournamentCompleted(GetCompletionKey(tournament));
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    /// <summary>
    /// A challenge is completed once; a weekly tournament once per week.
    /// </summary>
    public string GetCompletionKey(Tournament tournament)
    {
        if (tournament.weekly)
        {
            return "T" + tournament.id + "_W" + GetWeekNumber(GetWeekStart(DateTime.Now));
        }
        return "T" + tournament.id;
    }

    static DateTime GetWeekStart(DateTime time)
    {
        int sinceMonday = ((int)time.DayOfWeek + 6) % 7;
        return time.Date.AddDays(-sinceMonday);
    }

    static int GetWeekNumber(DateTime weekStart)
    {
        // weeks since Monday 1 January 2001
        return (int)((weekStart - new DateTime(2001, 1, 1)).TotalDays / 7);
    }
}
