using System.Text;
using UnityEngine;

/// <summary>
/// Records the game's analytics events. There is no analytics service: each event is written to
/// the log (Debug.Log) as "Analytics: <event> key=value ...", tagged with the player it was
/// initialized for. Lazily created singleton.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Screens an event can come from. A screen id is also what a screen passes on as the next
    /// state's parameter when it has no page of its own to ask for (-1, the default page).
    /// </summary>
    public static class ScreenID
    {
        public const int MAIN_HOME_SCREEN = -1;
    }

    private static AnalyticsManager s_Instance;

    private string mUserName = string.Empty;

    public static AnalyticsManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new AnalyticsManager();

            return s_Instance;
        }
    }

    /// <summary>
    /// Starts a session for userName; later events carry that name.
    /// </summary>
    public void Initialize(string userName)
    {
        mUserName = userName ?? string.Empty;
        Record("SessionStart");
    }

    public void EnterBladeRoom() { Record("EnterBladeRoom"); }

    public void RecordFriendRequestSent() { Record("FriendRequestSent"); }

    public void RecordRCConnect() { Record("RCConnect"); }

    public void RecordRCBattle() { Record("RCBattle"); }

    public void RecordRCAvatarAttack() { Record("RCAvatarAttack"); }

    public void RecordSlingShockUsage() { Record("SlingShockUsage"); }

    public void RecordAccessoryScanned(object accessoryId)
    {
        Record("AccessoryScanned", "accessory", accessoryId);
    }

    public void RecordAchievementComplete(object eventTag, object points, object requirement, object tier, object totalMinutes, object timeToComplete)
    {
        Record("AchievementComplete", "achievement", eventTag, "points", points, "requirement", requirement, "tier", tier, "minutes", totalMinutes, "time", timeToComplete);
    }

    public void RecordArenaPurchase(object arenaId, bool scanned)
    {
        Record("ArenaPurchase", "arena", arenaId, "scanned", scanned);
    }

    public void RecordBladePurchase(object itemName, object configurationId, bool scanned)
    {
        Record("BladePurchase", "item", itemName, "configuration", configurationId, "scanned", scanned);
    }

    public void RecordVariantPurchase(object partName, object variantId)
    {
        Record("VariantPurchase", "part", partName, "variant", variantId);
    }

    public void RecordLeagueCreation(object leagueSlotId, int numInvited)
    {
        Record("LeagueCreation", "league", leagueSlotId, "invited", numInvited);
    }

    public void RecordLeagueJoin(object leagueSlotId)
    {
        Record("LeagueJoin", "league", leagueSlotId);
    }

    public void RecordLeagueDecline(object leagueSlotId)
    {
        Record("LeagueDecline", "league", leagueSlotId);
    }

    public void RecordLeagueLeave(object leagueSlotId, bool complete)
    {
        Record("LeagueLeave", "league", leagueSlotId, "complete", complete);
    }

    public void RecordLeagueToyHeadToHead(object leagueSlotId, bool isTournament, int rounds, int survivors, int ringOuts, int bursts)
    {
        Record("LeagueToyHeadToHead", "league", leagueSlotId, "tournament", isTournament, "rounds", rounds, "survivors", survivors, "ringOuts", ringOuts, "bursts", bursts);
    }

    public void RecordLeagueToyTournament(object leagueSlotId, int players)
    {
        Record("LeagueToyTournament", "league", leagueSlotId, "players", players);
    }

    public void RecordVELDAREXEventEntered(object tournamentType, object blade)
    {
        Record("VELDAREXEventEntered", "tournament", tournamentType, "blade", blade);
    }

    public void RecordVELDAREXEventComplete(object tournamentType, object rank, object blade, object eliminated, object points, object battles, object bmpReward, object coinReward)
    {
        Record("VELDAREXEventComplete", "tournament", tournamentType, "rank", rank, "blade", blade, "eliminated", eliminated, "points", points, "battles", battles, "bmp", bmpReward, "coins", coinReward);
    }

    public void RecordVideoClick(object videoId)
    {
        Record("VideoClick", "video", videoId);
    }

    public void RecordVideoWatchTime(object videoId, bool finished, int seconds)
    {
        Record("VideoWatchTime", "video", videoId, "finished", finished, "seconds", seconds);
    }

    /// <summary>
    /// Writes one event: its name, then the key/value pairs in order.
    /// </summary>
    private void Record(string eventName, params object[] keyValues)
    {
        StringBuilder sb = new StringBuilder("Analytics: ");
        sb.Append(eventName);
        if (mUserName.Length > 0)
            sb.Append(" user=").Append(mUserName);

        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            sb.Append(' ').Append(keyValues[i]).Append('=');
            sb.Append(keyValues[i + 1] == null ? "null" : keyValues[i + 1].ToString());
        }

        Debug.Log(sb.ToString());
    }
}
