using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Represents a special event, such as a tournament, contest, etc.
/// </summary>
public class SpecialEventInfo
{
    /// <summary>
    /// Stores the underlying raw data for the special event.
    /// </summary>
    private DataManager.SpecialEventRawData m_RawData;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpecialEventInfo" /> class.
    /// </summary>
    /// <param name="rawData">Raw data.</param>
    public SpecialEventInfo(DataManager.SpecialEventRawData rawData)
    {
        // A null argument leaves every derived property (times, colours, ArenaId, Logo) at its
        // default and every string property returning the default of the new raw data.
        if (rawData == null)
        {
            m_RawData = new DataManager.SpecialEventRawData();
        }
        else
        {
            Init(rawData);
        }
    }

    /// <summary>
    /// Gets the special event ID.
    /// </summary>
    /// <value>The special event ID.</value>
    public string SpecialEventId
    {
        get { return m_RawData.id; }
    }

    /// <summary>
    /// Gets the QR code ID.
    /// </summary>
    /// <value>The QR code ID.</value>
    public string QRCodeId
    {
        get { return m_RawData.qr_code_id; }
    }

    /// <summary>
    /// Gets the league ID.
    /// </summary>
    /// <value>The league identifier.</value>
    public string LeagueId
    {
        get { return m_RawData.league; }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get { return m_RawData.event_name; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description
    {
        get { return m_RawData.event_description; }
    }

    /// <summary>
    /// Gets the host.
    /// </summary>
    /// <value>The host.</value>
    public string Host
    {
        get { return m_RawData.host; }
    }

    /// <summary>
    /// Gets the name of the first place reward.
    /// </summary>
    /// <value>The name of the first place reward.</value>
    public string FirstPlaceRewardName
    {
        get { return m_RawData.first_place_reward; }
    }

    /// <summary>
    /// Gets the first place reward identifier.
    /// </summary>
    /// <value>The first place reward identifier.</value>
    public string FirstPlaceRewardId
    {
        get { return m_RawData.first_place_reward_id; }
    }

    /// <summary>
    /// Gets the name of the second place reward.
    /// </summary>
    /// <value>The name of the second place reward.</value>
    public string SecondPlaceRewardName
    {
        get { return m_RawData.second_place_reward; }
    }

    /// <summary>
    /// Gets the second place reward identifier.
    /// </summary>
    /// <value>The second place reward identifier.</value>
    public string SecondPlaceRewardId
    {
        get { return m_RawData.second_place_reward_id; }
    }

    /// <summary>
    /// Gets the name of the third place reward.
    /// </summary>
    /// <value>The name of the third place reward.</value>
    public string ThirdPlaceRewardName
    {
        get { return m_RawData.third_place_reward; }
    }

    /// <summary>
    /// Gets the third place reward identifier.
    /// </summary>
    /// <value>The third place reward identifier.</value>
    public string ThirdPlaceRewardId
    {
        get { return m_RawData.third_place_reward_id; }
    }

    /// <summary>
    /// Gets the name of the consolation reward.
    /// </summary>
    /// <value>The name of the consolation reward.</value>
    public string ConsolationRewardName
    {
        get { return m_RawData.consolation_reward; }
    }

    /// <summary>
    /// Gets the consolation reward identifier.
    /// </summary>
    /// <value>The consolation reward identifier.</value>
    public string ConsolationRewardId
    {
        get { return m_RawData.consolation_reward_id; }
    }

    /// <summary>
    /// Gets the logo URL.
    /// </summary>
    /// <value>The logo URL.</value>
    public string LogoURL
    {
        get { return m_RawData.logo; }
    }

    /// <summary>
    /// Gets the logo cache path.
    /// </summary>
    /// <value>The logo cache path.</value>
    public string LogoCachePath
    {
        get { return m_RawData.logo_cache_path; }
    }

    /// <summary>
    /// Gets the start time.
    /// </summary>
    /// <value>The start time.</value>
    public DateTime StartTime { get; private set; }

    /// <summary>
    /// Gets the end time.
    /// </summary>
    /// <value>The end time.</value>
    public DateTime EndTime { get; private set; }

    /// <summary>
    /// Gets the color of the first color of the background.
    /// </summary>
    /// <value>The color of the first color.</value>
    public Color Color1 { get; private set; }

    /// <summary>
    /// Gets the color of the second color of the background.
    /// </summary>
    /// <value>The color of the second color.</value>
    public Color Color2 { get; private set; }

    /// <summary>
    /// Gets the arena ID.
    /// </summary>
    /// <value>The arena ID.</value>
    public int ArenaId { get; private set; }

    /// <summary>
    /// Gets the logo.
    /// </summary>
    /// <value>The logo.</value>
    public Texture2D Logo { get; private set; }

    /// <summary>
    /// Gets the raw data.
    /// </summary>
    /// <value>The raw data.</value>
    public DataManager.SpecialEventRawData RawData
    {
        get { return m_RawData; }
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <param name="rawData">Raw data.</param>
    public void Init(DataManager.SpecialEventRawData rawData)
    {
        m_RawData = rawData;

        // A single "." in a reward name is read as "no reward" and blanked, so the UI can test
        // with IsNullOrEmpty. The change is made on the raw data itself, so a later Save writes
        // the empty string.
        if (rawData.first_place_reward == ".")
        {
            rawData.first_place_reward = string.Empty;
        }

        if (rawData.second_place_reward == ".")
        {
            rawData.second_place_reward = string.Empty;
        }

        if (rawData.third_place_reward == ".")
        {
            rawData.third_place_reward = string.Empty;
        }

        if (rawData.consolation_reward == ".")
        {
            rawData.consolation_reward = string.Empty;
        }

        // A missing time leaves StartTime or EndTime at DateTime.MinValue. A non-empty string that
        // DateTime.Parse cannot read throws out of Init, leaving m_RawData already replaced and
        // the remaining fields unset.
        if (!string.IsNullOrEmpty(rawData.start_time))
        {
            StartTime = DateTime.Parse(rawData.start_time);
        }

        if (!string.IsNullOrEmpty(rawData.end_time))
        {
            EndTime = DateTime.Parse(rawData.end_time);
        }

        // The return value of TryParseHtmlString is ignored, so an unreadable colour string still
        // overwrites Color1 and Color2 with whatever the call puts in its out value.
        Color color;
        ColorUtility.TryParseHtmlString(rawData.event_color_1, out color);
        Color1 = color;

        ColorUtility.TryParseHtmlString(rawData.event_color_2, out color);
        Color2 = color;

        // TryParse writes 0 to its out value on failure, so a missing or unreadable arena_id gives
        // ArenaId 0, not the -1 set here.
        int arenaId = -1;
        int.TryParse(m_RawData.arena_id, out arenaId);
        ArenaId = arenaId;
    }

    /// <summary>
    /// Save the specified record.
    /// </summary>
    /// <param name="record">Record.</param>
    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        // Passing true asks the record to create the "SpecialEvent" field; Load passes false and
        // skips a record without one.
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("SpecialEvent", true);
        string jsonString = JsonUtility.ToJson(m_RawData);
        field.String = jsonString;
    }

    /// <summary>
    /// Load the specified record.
    /// </summary>
    /// <param name="record">Record.</param>
    public void Load(SaveLoadManager.SaveLoadRecord record)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("SpecialEvent", false);
        if (field != null)
        {
            string jsonString = field.String;
            DataManager.SpecialEventRawData rawData =
                JsonUtility.FromJson<DataManager.SpecialEventRawData>(jsonString);

            if (rawData != null)
            {
                Init(rawData);
                // The logo is restored from the saved cache path only after Init, because Init
                // replaces the raw data that holds logo_cache_path.
                LoadLogoFromCache();
            }
        }
    }

    /// <summary>
    /// Sets the logo.
    /// </summary>
    /// <param name="logoTexture">Logo texture.</param>
    public void SetLogo(Texture2D logoTexture)
    {
        Logo = logoTexture;
        // Every new logo is written straight to disk, so a texture that EncodeToPNG cannot encode
        // affects the cache as well as the in-memory logo.
        SaveLogoToCache();
    }

    /// <summary>
    /// Saves the logo to cache.
    /// </summary>
    private void SaveLogoToCache()
    {
        byte[] imageBytes = Logo.EncodeToPNG();
        string cachePath = FormatCachePath();

        try
        {
            // Make sure the save folder exists.
            System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(cachePath).FullName);

            // Save the file.
            System.IO.File.WriteAllBytes(cachePath, imageBytes);

            // The path is recorded only after the write succeeds, so a failed save never leaves
            // LoadLogoFromCache pointing at a missing file. It reaches disk only when Save runs
            // again.
            RawData.logo_cache_path = cachePath;
        }
        catch (System.SystemException e)
        {
            Debug.LogErrorFormat("SpecialEventInfo, Error saving logo to cache: {0}", e.ToString());
        }
    }

    /// <summary>
    /// Loads the logo from cache.
    /// </summary>
    private void LoadLogoFromCache()
    {
        if (!string.IsNullOrEmpty(LogoCachePath))
        {
            string cachePath = LogoCachePath;

            try
            {
                // Load the file.
                byte[] imageBytes = System.IO.File.ReadAllBytes(cachePath);

                // The 2x2 size is a placeholder; LoadImage resizes the texture to match the
                // decoded image.
                Texture2D tex = new Texture2D(2, 2);

                // If the bytes do not decode, Logo keeps its previous value.
                if (tex.LoadImage(imageBytes))
                {
                    Logo = tex;
                }
            }
            catch (System.SystemException e)
            {
                Debug.LogErrorFormat("SpecialEventInfo, Error loading logo from cache: {0}", e.ToString());
            }
        }
    }

    /// <summary>
    /// Formats the cache path.
    /// </summary>
    /// <returns>The cache path.</returns>
    private string FormatCachePath()
    {
        // The file name is keyed by event id, for example id "42" gives
        // ImageCache/SpecialEventLogo_42.png under the temporary cache folder. Events that share
        // an id share one file, and the OS may clear this folder, which Load handles by logging
        // and leaving Logo unset.
        string cachePath = System.IO.Path.Combine(
            Application.temporaryCachePath,
            string.Format("ImageCache/SpecialEventLogo_{0}.png", SpecialEventId));

        return cachePath;
    }
}

/// <summary>
/// Manages Special Event data.
/// </summary>
public class SpecialEventManager
{
    /// <summary>
    /// Stores the special event list.
    /// </summary>
    private List<SpecialEventInfo> m_SpecialEvents = new List<SpecialEventInfo>();

    /// <summary>
    /// Stores the index of the current event.
    /// </summary>
    private int m_CurrSpecialEventIndex;

    /// <summary>
    /// Stores the singleton instance of this class.
    /// </summary>
    private static SpecialEventManager s_Instance;

    /// <summary>
    /// The constructor of SpecialEventManager.
    /// </summary>
    public SpecialEventManager()
    {
    }

    /// <summary>
    /// Gets the singleton instance of <see cref="SpecialEventManager" />.
    /// </summary>
    /// <value>The singleton instance.</value>
    public static SpecialEventManager Instance
    {
        get
        {
            // Lazy creation with no locking; it is meant to be reached from Unity's main thread.
            if (s_Instance == null)
            {
                s_Instance = new SpecialEventManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Initializes the manager.
    /// </summary>
    public void Initialize()
    {
        // Load the saved special events from the PlayerPrefs save data.
        PlayerSaveDataManager.Instance.LoadSpecialEvents();
    }

    /// <summary>
    /// Adds the special event.
    /// </summary>
    /// <param name="newEvent">New event.</param>
    public void AddSpecialEvent(SpecialEventInfo newEvent)
    {
        // Events without an id are dropped, because the id is the only key used for matching and
        // updating.
        if (newEvent == null || string.IsNullOrEmpty(newEvent.SpecialEventId))
        {
            return;
        }

        for (int i = 0; i < m_SpecialEvents.Count; i++)
        {
            SpecialEventInfo specialEvent = m_SpecialEvents[i];
            
            // An existing entry is updated in place and keeps its list position, so
            // m_CurrSpecialEventIndex stays valid. The newEvent object itself is not stored, so
            // callers keep no live reference into the list.
            if (!string.IsNullOrEmpty(specialEvent.SpecialEventId) && 
                specialEvent.SpecialEventId == newEvent.SpecialEventId)
            {
                // We already know about this event. Update it.
                specialEvent.Init(newEvent.RawData);

                return;
            }
        }

        m_SpecialEvents.Add(newEvent);
    }

    /// <summary>
    /// Gets the special event count.
    /// </summary>
    /// <returns>The special event count.</returns>
    public int GetSpecialEventCount()
    {
        return m_SpecialEvents.Count;
    }

    /// <summary>
    /// Gets the special event for the given index.
    /// </summary>
    /// <returns>The special event.</returns>
    /// <param name="index">The index of the event to get.</param>
    public SpecialEventInfo GetSpecialEvent(int index)
    {
        if (index < 0 || index >= m_SpecialEvents.Count)
        {
            return null;
        }
        else
        {
            return m_SpecialEvents[index];
        }
    }

    /// <summary>
    /// Removes a special event for the given special event ID.
    /// </summary>
    /// <param name="specialEventId">Special event ID.</param>
    public void RemoveSpecialEvent(string specialEventId)
    {
        // The loop walks backwards so RemoveAt does not shift entries that are still to be
        // checked, and every entry with a matching id is removed. For example, with current index
        // 3, removing index 1 moves the current index to 2.
        for (int i = m_SpecialEvents.Count - 1; i >= 0; i--)
        {
            SpecialEventInfo special = m_SpecialEvents[i];
            if (special.SpecialEventId == specialEventId)
            {
                m_SpecialEvents.RemoveAt(i);

                if (i == m_CurrSpecialEventIndex)
                {
                    // Clear the current index.
                    m_CurrSpecialEventIndex = -1;
                }
                else if (i < m_CurrSpecialEventIndex)
                {
                    // Keep the current index pointing at the same event.
                    m_CurrSpecialEventIndex--;
                }
            }
        }
    }

    /// <summary>
    /// Removes all special events.
    /// </summary>
    public void RemoveSpecialEvents()
    {
        m_SpecialEvents.Clear();
        m_CurrSpecialEventIndex = -1;
    }

    /// <summary>
    /// Searches the special events for one matching the given league ID.
    /// </summary>
    /// <returns>The special event with a matching league ID.</returns>
    /// <param name="leagueId">League ID.</param>
    public SpecialEventInfo FindSpecialEventByLeagueId(string leagueId)
    {
        for(int i = 0; i < m_SpecialEvents.Count; ++i)
        {
            SpecialEventInfo special = m_SpecialEvents[i];
            // Returns the first match in list order; several events may share a league.
            if(special.LeagueId == leagueId)
            {
                return special;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the special events for one matching the given special evend ID.
    /// </summary>
    /// <returns>The special event matching the given ID.</returns>
    /// <param name="specialEventId">Special event identifier.</param>
    public SpecialEventInfo FindSpecialEventById(string specialEventId)
    {
        for(int i = 0; i < m_SpecialEvents.Count; ++i)
        {
            SpecialEventInfo special = m_SpecialEvents[i];
            if(special.SpecialEventId == specialEventId)
            {
                return special;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the current special event.
    /// </summary>
    /// <param name="specialEventId">Special event identifier.</param>
    public void SetCurrentSpecialEvent(string specialEventId)
    {
        if(string.IsNullOrEmpty(specialEventId))
        {
            m_CurrSpecialEventIndex = -1;
            return;
        }

        // An id that is not found leaves the current index unchanged instead of clearing it.
        for(int i = 0; i < m_SpecialEvents.Count; ++i)
        {
            SpecialEventInfo special = m_SpecialEvents[i];
            if(special.SpecialEventId == specialEventId)
            {
                m_CurrSpecialEventIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Gets the current special event.
    /// </summary>
    /// <returns>The current special event.</returns>
    public SpecialEventInfo GetCurrentSpecialEvent()
    {
        SpecialEventInfo specialEvent = null;

        // The index is -1 or out of range after removals or before any selection; both cases
        // return null.
        if (m_CurrSpecialEventIndex >= 0 && m_CurrSpecialEventIndex < m_SpecialEvents.Count)
        {
            specialEvent = m_SpecialEvents[m_CurrSpecialEventIndex];
        }

        return specialEvent;
    }

    /// <summary>
    /// Does the special event rewards.
    /// </summary>
    /// <returns>The special event rewards.</returns>
    /// <param name="specialEvent">Special event.</param>
    /// <param name="callback">Callback.</param>
    public IEnumerator DoSpecialEventRewards(SpecialEventInfo specialEvent, Action<bool> callback)
    {
        // Get the results from the server.
        DataManager.GetSpecialEventResults specialEventResultsTask =
            new DataManager.GetSpecialEventResults(specialEvent.SpecialEventId);

        // Waits for the server task to finish before reading PrizeId or Error; reading them
        // earlier would see an unfinished result.
        yield return specialEventResultsTask.Run();

        // If there were no tournament results, show the consolation reward, otherwise use the place reward.
        string prizeId = specialEventResultsTask.PrizeId;
        // The consolation reward replaces an empty prize only when the fetch succeeded. On a
        // server error prizeId stays as the task left it, so a failed request does not hand out
        // the consolation prize.
        if (!specialEventResultsTask.Error && String.IsNullOrEmpty(prizeId))
        {
            prizeId = specialEvent.ConsolationRewardId;
        }

        // Every path calls the callback exactly once when it is set: true after a shown reward,
        // false when there is no prize id or no usable reward.
        if (!String.IsNullOrEmpty(prizeId))
        {
            // Get the reward object.
            UniversalReward reward = UniversalReward.CreateRewardFromId(prizeId);

            // A reward id that yields no reward object, or one of type None, reports false to the
            // callback instead of opening an empty dialog.
            if (reward != null && reward.RewardType != UniversalRewardType.UNKNOWN)
            {
                // Show the reward dialog.
                UniversalRewardDialog rewardDialog = DialogManager.Instance.Show("UniversalRewardDialog", null, -1) as UniversalRewardDialog;
                // The callback reports true only after the dialog finishes the reward, so callers
                // continue after the player has seen it, not when the coroutine ends.
                rewardDialog.DoReward(reward, () =>
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }
            else if (callback != null)
            {
                callback(false);
            }
        }
        else if (callback != null)
        {
            callback(false);
        }

        yield break;
    }
}
