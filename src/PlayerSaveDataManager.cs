/*
 * Keeps the player's progress in memory as one lazily created singleton and moves it to and from
 * the "PlayerData" record of the SaveLoadManager file. The first use of Instance loads that
 * record, or builds a new player and writes it into the file object. SaveTo and LoadFrom work in
 * pairs: named fields can come in any order, but the binary streams inside them must be read in
 * exactly the order they were written, and LoadFrom ends by pushing every part level to
 * BladeManager. Part experience is keyed by part type and object name, and unlocks by that key
 * plus the variant, so all skins of one part share a level. League slots, tournaments and special
 * events live in other records of the same file and go through the same file object, and a reload
 * of the file without the player record swaps in a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved progress: blades (slots) and part experience, coins, unlocks, current
/// blade, arena and launcher, settings, tutorial flags, name and profile. It lives in the
/// "PlayerData" record of the SaveLoadManager file: read when the manager is first used, written
/// back by SavePlayerData, so it survives a restart.
///
/// The server side of the same data (registering the name, uploading and restoring the save) is
/// DataManager's; it reads and writes the name, token and restore code here.
/// </summary>
public class PlayerSaveDataManager
{
    //--------------------------------------------------------------------
    // Nested types

    /// <summary>
    /// One blade the player owns: its three parts, the configurations it came from and its
    /// spirit (avatar) track run.
    /// </summary>
    public class BladeSlot
    {
        // One spirit track run takes an hour
        public const int kDefaultAvatarTrackDuration = 60 * 60;

        /// <summary>
        /// Stable slot number used by CurrentBlade and GetBladeSlot; it is not the position in
        /// mBladeSlots, and GetNextSlotIndex hands out new ones.
        /// </summary>
        public int mIndex;
        /// <summary>
        /// The three part ids are the slot's own copies (see CopyId), so EquipVariant can change
        /// their variants in place; Save expects all three to be set.
        /// </summary>
        public BladePartId mTop;
        public BladePartId mMiddle;
        public BladePartId mBottom;
        /// <summary>
        /// Every configuration whose parts ended up in this slot; AddBlade appends each id once,
        /// and GetBladeDescription reports the first one.
        /// </summary>
        public List<int> mConfigurationIds = new List<int>();
        /// <summary>
        /// Set when any blade added to the slot was scanned; AddBlade only ORs it in, so it never
        /// goes back to false there.
        /// </summary>
        public bool mWasScanned;
        public bool mUploaded;

        /// <summary>
        /// mTrackActive and mTrackEnd describe the running spirit track: BeginAvatarTrack sets the
        /// end from the current local time, and CompleteAvatarTrack clears the flag and stamps the
        /// end with now.
        /// </summary>
        public bool mTrackActive;
        public DateTime mTrackEnd = DateTime.MinValue;
        // seconds
        public int mAvatarTrackDuration = kDefaultAvatarTrackDuration;

        /// <summary>
        /// Save writes mBattles before mSpiritBattles and Load reads them back in that order; only
        /// mBattles feeds GetGlobalBattleHistory.
        /// </summary>
        public List<BladeBattle> mBattles = new List<BladeBattle>();
        public List<BladeBattle> mSpiritBattles = new List<BladeBattle>();

        /// <summary>
        /// Starts the spirit track run, ending mAvatarTrackDuration seconds from now. A run already
        /// going keeps its end unless restart is set.
        /// </summary>
        public void BeginAvatarTrack(bool restart)
        {
            // Example: with a run active and restart false the end time is left alone; with
            // restart true and the default duration the end moves to now plus 3600 seconds.
            if (mTrackActive && !restart)
            {
                return;
            }
            mTrackActive = true;
            mTrackEnd = DateTime.Now.AddSeconds(mAvatarTrackDuration);
        }

        public void CompleteAvatarTrack()
        {
            mTrackActive = false;
            mTrackEnd = DateTime.Now;
        }

        public void Save(BinaryWriter writer)
        {
            // The order of the writes here is the file format: Load reads the same values in the
            // same order, so a value added to one must go in at the same place in the other, or
            // every later value is misread.
            writer.Write(mIndex);
            mTop.Save(writer);
            mMiddle.Save(writer);
            mBottom.Save(writer);
            writer.Write(mConfigurationIds.Count);
            for (int i = 0; i < mConfigurationIds.Count; i++)
            {
                writer.Write(mConfigurationIds[i]);
            }
            writer.Write(mWasScanned);
            writer.Write(mUploaded);
            writer.Write(mTrackActive);
            // The end time is stored as UTC ticks and turned back into local time by Load, so a
            // time zone change between runs keeps the same instant.
            writer.Write(mTrackEnd.ToUniversalTime().Ticks);
            writer.Write(mAvatarTrackDuration);
            SaveBattles(writer, mBattles);
            SaveBattles(writer, mSpiritBattles);
        }

        public void Load(BinaryReader reader)
        {
            mIndex = reader.ReadInt32();
            mTop = new BladePartId(reader);
            mMiddle = new BladePartId(reader);
            mBottom = new BladePartId(reader);
            int count = reader.ReadInt32();
            mConfigurationIds = new List<int>();
            for (int i = 0; i < count; i++)
            {
                mConfigurationIds.Add(reader.ReadInt32());
            }
            mWasScanned = reader.ReadBoolean();
            mUploaded = reader.ReadBoolean();
            mTrackActive = reader.ReadBoolean();
            mTrackEnd = new DateTime(reader.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
            mAvatarTrackDuration = reader.ReadInt32();
            // Battles do not store their slot; LoadBattles gives each battle read a reference back
            // to this slot.
            mBattles = LoadBattles(reader, this);
            mSpiritBattles = LoadBattles(reader, this);
        }

        static void SaveBattles(BinaryWriter writer, List<BladeBattle> battles)
        {
            // A count prefix tells LoadBattles how many entries follow; an empty list writes only
            // 0.
            writer.Write(battles.Count);
            for (int i = 0; i < battles.Count; i++)
            {
                battles[i].Save(writer);
            }
        }

        static List<BladeBattle> LoadBattles(BinaryReader reader, BladeSlot slot)
        {
            int count = reader.ReadInt32();
            List<BladeBattle> battles = new List<BladeBattle>();
            for (int i = 0; i < count; i++)
            {
                BladeBattle battle = new BladeBattle();
                battle.Load(reader);
                // The back reference is set here because BladeBattle.Save does not write it.
                battle.Slot = slot;
                battles.Add(battle);
            }
            return battles;
        }
    }

    /// <summary>
    /// One battle in a blade's history. Result: 0 won, 1 won by burst, 2 a draw, 3 lost, 4 lost by
    /// burst.
    /// </summary>
    public class BladeBattle
    {
        /// <summary>
        /// The owning blade, set by LoadBattles after loading and not part of the saved data.
        /// </summary>
        public BladeSlot Slot;
        public int Level;
        /// <summary>
        /// The string fields start empty rather than null, and Save writes null as an empty string,
        /// so after a reload they are never null.
        /// </summary>
        public string Middle = string.Empty;
        public string Bottom = string.Empty;
        /// <summary>
        /// The opponent ids start as new empty ids so Save can call Save on them even when no
        /// opponent was filled in.
        /// </summary>
        public BladePartId OpponentTop = new BladePartId();
        public BladePartId OpponentMiddle = new BladePartId();
        public BladePartId OpponentBottom = new BladePartId();
        public int OpponentLevel;
        public int Result;
        public DateTime TimeStamp = DateTime.Now;
        public string TournamentName = string.Empty;

        public void Save(BinaryWriter writer)
        {
            writer.Write(Level);
            writer.Write(Middle ?? string.Empty);
            writer.Write(Bottom ?? string.Empty);
            OpponentTop.Save(writer);
            OpponentMiddle.Save(writer);
            OpponentBottom.Save(writer);
            writer.Write(OpponentLevel);
            writer.Write(Result);
            // Stored as UTC ticks like the slot's track end; GetGlobalBattleHistory sorts on the
            // local value that Load rebuilds.
            writer.Write(TimeStamp.ToUniversalTime().Ticks);
            writer.Write(TournamentName ?? string.Empty);
        }

        public void Load(BinaryReader reader)
        {
            Level = reader.ReadInt32();
            Middle = reader.ReadString();
            Bottom = reader.ReadString();
            OpponentTop = new BladePartId(reader);
            OpponentMiddle = new BladePartId(reader);
            OpponentBottom = new BladePartId(reader);
            OpponentLevel = reader.ReadInt32();
            Result = reader.ReadInt32();
            TimeStamp = new DateTime(reader.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
            TournamentName = reader.ReadString();
        }
    }

    /// <summary>
    /// The items on sale in the store until the sale runs out.
    /// </summary>
    public class StoreList
    {
        /// <summary>
        /// The store holds up to eight places; empty places stay null and items may leave gaps,
        /// which is why GetNumberItems counts rather than reading a length.
        /// </summary>
        public const int kMaxItems = 8;
        // price of an arena, which has no price of its own
        public const int kArenaCost = 2500;

        public class StoreItem
        {
            public string mPartName;
            public BladeManager.BladePartType mPartType;
            // the variant id of a part, the configuration id of a WHOLE blade, the id of an ARENA
            public int mVariant;
            public int mCost;

            public StoreItem(string partName, BladeManager.BladePartType partType, int variant, int cost)
            {
                mPartName = partName;
                mPartType = partType;
                mVariant = variant;
                mCost = cost;
            }
        }

        /// <summary>
        /// Fixed-size array: AddItem fills the first null place, and ClearList nulls every place
        /// without shrinking the array.
        /// </summary>
        public StoreItem[] mItems = new StoreItem[kMaxItems];
        /// <summary>
        /// When the current sale began; stored as UTC ticks and read back as local time.
        /// </summary>
        public DateTime TimeSaleStart = DateTime.MinValue;

        public int GetNumberItems()
        {
            // Example: items in places 0, 1 and 5 give 3, though the highest place in use is 5.
            int count = 0;
            for (int i = 0; i < mItems.Length; i++)
            {
                if (mItems[i] != null)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Puts the item in the first free place; false when the list is full.
        /// </summary>
        public bool AddItem(StoreItem item)
        {
            // Returns false only when all eight places are taken; a place cleared earlier in the
            // array is reused before later ones.
            for (int i = 0; i < mItems.Length; i++)
            {
                if (mItems[i] == null)
                {
                    mItems[i] = item;
                    return true;
                }
            }
            return false;
        }

        public void ClearList()
        {
            for (int i = 0; i < mItems.Length; i++)
            {
                mItems[i] = null;
            }
        }

        /// <summary>
        /// Everything the player could buy:
        /// unlockedBladeVariants - skins (variants in no configuration) of parts the player has;
        /// lockedBlades - configurations the player has not unlocked (WHOLE);
        /// lockedParts - skins of parts the player does not have yet, and locked arenas (ARENA).
        /// </summary>
        public static void GetPotentialStoreItems(List<StoreItem> unlockedBladeVariants, List<StoreItem> lockedBlades, List<StoreItem> lockedParts)
        {
            // The three lists are only appended to, never cleared, so a caller that reuses lists
            // must empty them first.
            PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
            BladeManager blades = BladeManager.Instance;

            BladeConfiguration[] configurations = blades.GetBladeConfigurations();
            for (int i = 0; i < configurations.Length; i++)
            {
                BladeConfiguration config = configurations[i];
                // RC configurations and those already unlocked are never offered; time-locked ones
                // only once TimeUnlocked is set.
                if (config.IsRC || save.IsConfigurationUnlocked(config.Id))
                {
                    continue;
                }
                if (config.TimeLocked && !save.TimeUnlocked)
                {
                    continue;
                }
                lockedBlades.Add(new StoreItem(config.name, BladeManager.BladePartType.WHOLE, config.Id, config.UnlockCost));
            }

            // Each part category goes through AddPartItems the same way, tagged with its own part
            // type.
            AddPartItems(blades.GetLayers(), BladeManager.BladePartType.TOP, unlockedBladeVariants, lockedParts);
            AddPartItems(blades.GetDisks(), BladeManager.BladePartType.MIDDLE, unlockedBladeVariants, lockedParts);
            AddPartItems(blades.GetDrivers(), BladeManager.BladePartType.BOTTOM, unlockedBladeVariants, lockedParts);

            ArenaDesc[] arenas = ArenaManager.Instance.GetArenaDescs();
            for (int i = 0; i < arenas.Length; i++)
            {
                // Hidden arenas and unlocked ones are left out; every other arena is offered at
                // the fixed kArenaCost because ArenaDesc carries no price.
                if (!arenas[i].ShouldHide && !save.IsArenaUnlocked(arenas[i].Id))
                {
                    lockedParts.Add(new StoreItem(arenas[i].ArenaName, BladeManager.BladePartType.ARENA, arenas[i].Id, kArenaCost));
                }
            }
        }

        static void AddPartItems<T>(List<T> parts, BladeManager.BladePartType type, List<StoreItem> ownedPartSkins, List<StoreItem> otherSkins) where T : BladePart
        {
            PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
            for (int p = 0; p < parts.Count; p++)
            {
                T part = parts[p];
                BladeVariant[] variants = part.GetVariants();
                if (variants == null)
                {
                    continue;
                }

                // A part counts as owned once any variant of it has an experience entry, which
                // UnlockPart creates on the first unlock of that part.
                bool owned = save.HasAnyVariant(part.name, type);
                for (int v = 0; v < variants.Length; v++)
                {
                    BladeVariant variant = variants[v];
                    // Skipped: variants the player already has, and variants some configuration
                    // uses, which come with that blade instead. Example: with a part owned in
                    // variant 0, its variant 2 that no configuration uses goes to ownedPartSkins;
                    // the same variant of a part never owned goes to otherSkins.
                    if (save.IsPartUnlocked(new BladePartId(part.name, variant.Id, type)) ||
                        IsVariantIncludedInAnyConfiguration(variant.Id, type, part.name))
                    {
                        continue;
                    }
                    StoreItem item = new StoreItem(part.name, type, variant.Id, variant.UnlockCost);
                    if (owned)
                    {
                        ownedPartSkins.Add(item);
                    }
                    else
                    {
                        otherSkins.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// True when some configuration uses this variant of the part (so it comes with that blade
        /// and is not sold alone).
        /// </summary>
        public static bool IsVariantIncludedInAnyConfiguration(int variantId, BladeManager.BladePartType type, string objectName)
        {
            // Linear scan over all configurations, comparing object name and variant id of the
            // part of the matching type.
            BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
            for (int i = 0; i < configurations.Length; i++)
            {
                BladePartId id;
                // Any type other than TOP or MIDDLE is compared with the configuration's bottom
                // part.
                if (type == BladeManager.BladePartType.TOP)
                {
                    id = configurations[i].GetTopPartId();
                }
                else if (type == BladeManager.BladePartType.MIDDLE)
                {
                    id = configurations[i].GetMiddlePartId();
                }
                else
                {
                    id = configurations[i].GetBottomPartId();
                }
                if (id.ObjectName == objectName && id.VariantId == variantId)
                {
                    return true;
                }
            }
            return false;
        }

        public void Save(BinaryWriter writer)
        {
            // Written layout: sale start ticks, the array length, then for each place a presence
            // flag followed, when set, by name, type as int, variant and cost.
            writer.Write(TimeSaleStart.ToUniversalTime().Ticks);
            writer.Write(mItems.Length);
            for (int i = 0; i < mItems.Length; i++)
            {
                writer.Write(mItems[i] != null);
                if (mItems[i] != null)
                {
                    // A null name is written as an empty string, so Load always gets a string
                    // back.
                    writer.Write(mItems[i].mPartName ?? string.Empty);
                    writer.Write((int)mItems[i].mPartType);
                    writer.Write(mItems[i].mVariant);
                    writer.Write(mItems[i].mCost);
                }
            }
        }

        public void Load(BinaryReader reader)
        {
            // Read in the same order Save wrote it, with the ticks taken as UTC and turned into
            // local time.
            TimeSaleStart = new DateTime(reader.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
            int count = reader.ReadInt32();
            // The array is rebuilt at kMaxItems whatever count was saved, so places not read stay
            // null.
            mItems = new StoreItem[kMaxItems];
            for (int i = 0; i < count; i++)
            {
                if (reader.ReadBoolean())
                {
                    string name = reader.ReadString();
                    BladeManager.BladePartType type = (BladeManager.BladePartType)reader.ReadInt32();
                    int variant = reader.ReadInt32();
                    int cost = reader.ReadInt32();
                    // Entries beyond kMaxItems are still read so the stream stays aligned for
                    // whatever follows, but they are dropped.
                    if (i < mItems.Length)
                    {
                        mItems[i] = new StoreItem(name, type, variant, cost);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The parts the player owns by variant. AddVariant unlocks a variant bought or won in the game
    /// (not scanned), which IsBladePartDigital then reports.
    /// </summary>
    public class BladeDatabase
    {
        /// <summary>
        /// The database has no storage of its own; it writes through to its owner's unlock sets.
        /// </summary>
        private PlayerSaveDataManager mOwner;

        public BladeDatabase(PlayerSaveDataManager owner)
        {
            mOwner = owner;
        }

        public void AddVariant(BladePartId id)
        {
            // Always marks the variant digital, unlike AddBlade with wasScanned set.
            mOwner.UnlockPart(id, true);
        }
    }

    //--------------------------------------------------------------------
    // Rules

    public const int kMaxPartLevel = 10;
    /// <summary>
    /// Coins a new player starts with in CreateNewPlayer.
    /// </summary>
    public const int kStartingPoints = 1000;
    // what the store's debug button adds
    public const int kDebugPoints = 1000;

    /// <summary>
    /// Name of the record that holds every field SaveTo writes; a file without it counts as having
    /// no player, both in LoadPlayerData and in OnSaveFileLoaded.
    /// </summary>
    private const string kRecordName = "PlayerData";
    /// <summary>
    /// Field names inside a tournament record written by SaveTournament and read by LoadTournament
    /// and GetLastKnownTournamentRound.
    /// </summary>
    private const string kInProgressRound = "Round";
    private const string kInProgressId = "Id";
    /// <summary>
    /// Written into the Version field on every save.
    /// </summary>
    private const int kDataVersion = 1;

    /// <summary>
    /// Experience needed to reach a level from level 1: 100, 300, 600 ... (100 more each level).
    /// </summary>
    public static int GetExpAtLevel(int level)
    {
        // Levels 1 and below need no experience.
        if (level <= 1)
        {
            return 0;
        }
        // Example: level 2 needs 50*1*2 = 100, level 3 needs 300, level 4 needs 600, and level
        // kMaxPartLevel (10) needs 50*9*10 = 4500, which AddBladePartExp uses as its cap.
        return 50 * (level - 1) * level;
    }

    /// <summary>
    /// The level an experience total gives, 1 to kMaxPartLevel.
    /// </summary>
    public static int GetLevelFromExpPoints(int exp)
    {
        int level = 1;
        // Walks up while the total reaches the next threshold. Example: 350 exp passes 100 and 300
        // but not 600, giving level 3; 0 or a negative total stays at 1, and 4500 or more gives
        // 10.
        while (level < kMaxPartLevel && exp >= GetExpAtLevel(level + 1))
        {
            level++;
        }
        return level;
    }

    /// <summary>
    /// Stat multiplier of a part level: 0.5 at level 1, 0.05 more each level, 0.95 at level 10.
    /// Level 0 (a part not yet levelled) gives the parts' default 0.48225.
    /// </summary>
    public static float GetLevelBonus(int level)
    {
        if (level <= 0)
        {
            // Returned for 0 and negative levels alike.
            return 0.48225f;
        }
        // Levels above the maximum are clamped first, so level 12 gives the same 0.95 as level 10.
        // Example: level 4 gives 0.5 + 0.05*3 = 0.65.
        level = Mathf.Min(level, kMaxPartLevel);
        return 0.5f + 0.05f * (level - 1);
    }

    //--------------------------------------------------------------------
    // Instance

    private static PlayerSaveDataManager s_Instance;
    public static PlayerSaveDataManager Instance
    {
        get
        {
            // Created on first access: the constructor sets defaults, LoadPlayerData overwrites
            // them from the file or makes a new player, and the handler is registered so that a
            // later reload of the file can replace this instance.
            if (s_Instance == null)
            {
                s_Instance = new PlayerSaveDataManager();
                s_Instance.LoadPlayerData();
                SaveLoadManager.Instance.AddLoadHandler(s_Instance.OnSaveFileLoaded);
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// The save file was read again (cleared by the settings): a file without the player's data
    /// gives a new player, who keeps only a running age-gate lockout.
    /// </summary>
    void OnSaveFileLoaded(SaveLoadManager.SaveLoadFile file)
    {
        // A file that still has the player record leaves this instance and its in-memory data as
        // they are.
        if (file.GetSaveLoadRecord(kRecordName, false) != null)
        {
            return;
        }
        // The old instance unhooks itself first, so only the replacement reacts to later reloads.
        SaveLoadManager.Instance.RemoveLoadHandler(OnSaveFileLoaded);
        PlayerSaveDataManager fresh = new PlayerSaveDataManager();
        // The age-gate state is copied before LoadPlayerData so that the new player's first SaveTo
        // writes it into the file; everything else starts from defaults.
        fresh.AgeGateLocked = AgeGateLocked;
        fresh.AgeGateUnlockDate = AgeGateUnlockDate;
        s_Instance = fresh;
        // With the record missing, this creates a new player and writes it into the file object.
        fresh.LoadPlayerData();
        SaveLoadManager.Instance.AddLoadHandler(fresh.OnSaveFileLoaded);
    }

    /// <summary>
    /// Blade slots in the order added; lookups go by mIndex, not by position.
    /// </summary>
    public List<BladeSlot> mBladeSlots = new List<BladeSlot>();

    /// <summary>
    /// Coins, changed through ModifyPoints, which never lets the total fall below zero.
    /// </summary>
    private int mPoints;
    /// <summary>
    /// Holds a slot number (mIndex), not a list position.
    /// </summary>
    private int mCurrentBlade;
    private int mCurrentArena;
    private int mCurrentLauncher;
    private int mBeymasterPoints;

    /// <summary>
    /// Experience per part, keyed by PartKey (type and object name, no variant), so all skins of
    /// one part share a level; the presence of a key means the player owns some variant of that
    /// part.
    /// </summary>
    private Dictionary<string, int> mPartExp = new Dictionary<string, int>();
    /// <summary>
    /// VariantKey of every unlocked variant; mDigitalParts holds those of them unlocked without a
    /// scan.
    /// </summary>
    private HashSet<string> mUnlockedParts = new HashSet<string>();
    private HashSet<string> mDigitalParts = new HashSet<string>();
    private HashSet<int> mUnlockedConfigurations = new HashSet<int>();
    /// <summary>
    /// Configuration ids of blades added by scanning, checked by HasBladeBeenScanned.
    /// </summary>
    private HashSet<int> mScannedIds = new HashSet<int>();
    private HashSet<int> mUnlockedArenas = new HashSet<int>();
    private HashSet<int> mUnlockedLaunchers = new HashSet<int>();
    private HashSet<int> mUnlockedAccessories = new HashSet<int>();
    private HashSet<int> mUnlockedIcons = new HashSet<int>();
    private HashSet<int> mCompletedTraining = new HashSet<int>();
    private HashSet<string> mCompletedTournaments = new HashSet<string>();
    private HashSet<string> mWatchedVideos = new HashSet<string>();
    private HashSet<string> mLoadedVideos = new HashSet<string>();
    /// <summary>
    /// A list rather than a set; AddKnownDevice skips duplicates itself.
    /// </summary>
    private List<string> mKnownDevices = new List<string>();
    private List<Friend> mFriends = new List<Friend>();
    private StoreList mStoreList = new StoreList();
    /// <summary>
    /// Handed out by GetBladeDatabase; it unlocks through this owner.
    /// </summary>
    private BladeDatabase mBladeDatabase;
    /// <summary>
    /// Bit flags of completed tutorial parts, combined with OR.
    /// </summary>
    private int mTutorialFlags;
    // the saved special events are written back only once they were handed to SpecialEventManager
    private bool mSpecialEventsLoaded;

    private PlayerSaveDataManager()
    {
        // Created here because the database needs this instance as its owner.
        mBladeDatabase = new BladeDatabase(this);

        // -1 in the name fields and the icon means not chosen yet; HasUserName and UserName test
        // for it.
        NameTumbler1 = -1;
        NameTumbler2 = -1;
        NameSuffix = -1;
        ProfileIcon = -1;
        ProfileIconColor = Color.white;
        ProfileRegion = ProfileRegion.NorthAmerica;
        UserToken = string.Empty;
        TransferCode = string.Empty;
        MusicEnabled = true;
        SFXEnabled = true;
        PushNotificationsEnabled = true;
        AcceptsInvites = true;
        // These defaults stand until LoadFrom replaces them, and LoadFrom falls back to the same
        // values for fields missing from the record.
        LastServerTime = DateTime.Now;
        LastVideosSync = DateTime.MinValue;
        AgeGateUnlockDate = DateTime.MinValue;
    }

    //--------------------------------------------------------------------
    // Name and profile

    public int NameTumbler1 { get; set; }
    public int NameTumbler2 { get; set; }
    // given by the server to make the name unique, -1 until registered
    public int NameSuffix { get; set; }
    public string UserToken { get; set; }
    public string TransferCode { get; set; }

    public int ProfileIcon { get; set; }
    public Color ProfileIconColor { get; set; }
    public ProfileRegion ProfileRegion { get; set; }
    public bool AcceptsInvites { get; set; }

    public bool HasUserName()
    {
        // Both tumblers must be chosen; the suffix is not needed.
        return NameTumbler1 >= 0 && NameTumbler2 >= 0;
    }

    public void SetUserName(int firstName, int secondName)
    {
        NameTumbler1 = firstName;
        NameTumbler2 = secondName;
    }

    /// <summary>
    /// The readable name, with the server's number once registered.
    /// </summary>
    public string UserName
    {
        get
        {
            if (!HasUserName())
            {
                return string.Empty;
            }
            // The first and second name parts are joined, then the suffix is appended as digits
            // once the server has given one, so an unregistered player gets the name without a
            // number.
            string name = NameGeneratorUtility.GetFirstName(NameTumbler1) + NameGeneratorUtility.GetSecondName(NameTumbler2);
            if (NameSuffix >= 0)
            {
                name += NameSuffix;
            }
            return name;
        }
    }

    /// <summary>
    /// The name the server knows the player by ("packed tumblers#suffix").
    /// </summary>
    public string NetworkUserName
    {
        // Built from a new ProfileInfo on each call, so it follows the current tumblers and
        // suffix.
        get { return PlayerProfile.BuildUserName(); }
    }

    /// <summary>
    /// A fresh profile of the player, as sent to the server and shown to others.
    /// </summary>
    public ProfileInfo PlayerProfile
    {
        get
        {
            // A new object is made on every read, so changing it does not change this manager's
            // fields.
            ProfileInfo profile = new ProfileInfo();
            // The tumblers are narrowed to short; the -1 of an unchosen name stays -1.
            profile.Tumbler1 = (short)NameTumbler1;
            profile.Tumbler2 = (short)NameTumbler2;
            profile.Suffix = NameSuffix;
            profile.BeymasterPoints = mBeymasterPoints;
            profile.Region = ProfileRegion;
            profile.Icon = ProfileIcon;
            profile.IconColor = ProfileIconColor;
            profile.AcceptsInvites = AcceptsInvites;
            return profile;
        }
    }

    public List<Friend> Friends
    {
        get { return mFriends; }
    }

    /// <summary>
    /// Blader (beymaster) points; BeymasterManager applies the level rules.
    /// </summary>
    public int BeymasterPoints
    {
        get { return mBeymasterPoints; }
        // Negative values are clamped: setting -5 stores 0.
        set { mBeymasterPoints = Mathf.Max(0, value); }
    }

    //--------------------------------------------------------------------
    // Settings and flags

    public bool MusicEnabled { get; set; }
    public bool SFXEnabled { get; set; }
    public bool PushNotificationsEnabled { get; set; }
    public bool AgeGateLocked { get; set; }
    public DateTime AgeGateUnlockDate { get; set; }
    public bool UsedMultiplayer { get; set; }
    public bool HasUnlockedRCButton { get; set; }
    public bool TimeUnlocked { get; set; }
    public bool StoreSoldOut { get; set; }
    public bool NewStoreItemsViewed { get; set; }
    public bool NewVideosAvailable { get; set; }
    public DateTime LastVideosSync { get; set; }
    public DateTime LastServerTime { get; set; }
    public bool HasActiveVELDAREXTournament { get; set; }
    public int VELDAREXRank { get; set; }

    public void CompletedTutorialPart(TutorialFlags part)
    {
        // Example: flags 0b0001 with part 0b0100 become 0b0101; completing the same part again
        // changes nothing.
        mTutorialFlags |= (int)part;
    }

    public bool HasCompletedTutorialPart(TutorialFlags part)
    {
        // Every bit of the part must be set: with flags 0b0101, a part of 0b0100 counts as
        // complete but a part of 0b0110 does not.
        return (mTutorialFlags & (int)part) == (int)part;
    }

    public void ResetTutorial()
    {
        // Clears all tutorial bits at once.
        mTutorialFlags = 0;
    }

    public bool HasCompletedTraining(Ability.AbilityType type)
    {
        return mCompletedTraining.Contains((int)type);
    }

    public void SetTrainingCompleted(Ability.AbilityType type)
    {
        mCompletedTraining.Add((int)type);
    }

    public void FlagWatchedVideo(string videoId)
    {
        mWatchedVideos.Add(videoId);
    }

    public bool HasPlayerWatchedVideo(string videoId)
    {
        return mWatchedVideos.Contains(videoId);
    }

    public void FlagLoadedVideo(string videoId)
    {
        mLoadedVideos.Add(videoId);
    }

    public bool HasPlayerLoadedVideo(string videoId)
    {
        return mLoadedVideos.Contains(videoId);
    }

    public void AddKnownDevice(string device)
    {
        // Duplicates are skipped, so the list holds each device once.
        if (!mKnownDevices.Contains(device))
        {
            mKnownDevices.Add(device);
        }
    }

    public bool IsDeviceKnown(string device)
    {
        return mKnownDevices.Contains(device);
    }

    public bool HasKnownDevice()
    {
        return mKnownDevices.Count > 0;
    }

    public void ClearKnownDevices()
    {
        mKnownDevices.Clear();
    }

    //--------------------------------------------------------------------
    // Coins

    public int GetNumPoints()
    {
        return mPoints;
    }

    /// <summary>
    /// Adds (or with a negative amount spends) coins. Spending more than the player has is refused
    /// and returns false.
    /// </summary>
    public bool ModifyPoints(int amount)
    {
        // Example: with 100 coins, -150 is refused and leaves 100, while -100 succeeds and leaves
        // 0.
        if (mPoints + amount < 0)
        {
            return false;
        }
        mPoints += amount;
        return true;
    }

    public void AddPoints()
    {
        // Goes through ModifyPoints like any other gain.
        ModifyPoints(kDebugPoints);
    }

    //--------------------------------------------------------------------
    // Unlocks

    static string PartKey(string objectName, BladeManager.BladePartType type)
    {
        // Key of a part whatever its variant: the part type's enum number, a colon, then the
        // object name; ApplyAllPartLevels splits on the first colon to recover both.
        return ((int)type).ToString() + ":" + objectName;
    }

    static string VariantKey(BladePartId id)
    {
        // Adds the variant after a second colon, so each skin has its own unlock key while sharing
        // the PartKey prefix used for experience.
        return PartKey(id.ObjectName, id.PartType) + ":" + id.VariantId;
    }

    public bool IsPartUnlocked(BladePartId id)
    {
        // ReferenceEquals tests for a null reference without going through any equality operator;
        // a null id is never unlocked.
        return !ReferenceEquals(id, null) && mUnlockedParts.Contains(VariantKey(id));
    }

    /// <summary>
    /// True when the part variant was bought or won in the game rather than scanned.
    /// </summary>
    public bool IsBladePartDigital(BladePartId id)
    {
        return !ReferenceEquals(id, null) && mDigitalParts.Contains(VariantKey(id));
    }

    public BladeDatabase GetBladeDatabase()
    {
        return mBladeDatabase;
    }

    void UnlockPart(BladePartId id, bool digital)
    {
        // Null ids and ids without an object name are ignored, so AddBlade unlocks nothing for a
        // missing part.
        if (ReferenceEquals(id, null) || string.IsNullOrEmpty(id.ObjectName))
        {
            return;
        }
        mUnlockedParts.Add(VariantKey(id));
        // The digital mark is only ever added: once a variant was unlocked digitally, a later scan
        // of it does not remove the mark.
        if (digital)
        {
            mDigitalParts.Add(VariantKey(id));
        }
        // a new part starts at level 1
        string key = PartKey(id.ObjectName, id.PartType);
        // Only the first variant of a part creates the experience entry at 0 (level 1); unlocking
        // a further skin keeps the level earned so far.
        if (!mPartExp.ContainsKey(key))
        {
            mPartExp[key] = 0;
            ApplyPartLevel(id.ObjectName, id.PartType);
        }
    }

    bool HasAnyVariant(string objectName, BladeManager.BladePartType type)
    {
        // Owning any variant is read from the experience dictionary, since every unlock creates an
        // entry there.
        return mPartExp.ContainsKey(PartKey(objectName, type));
    }

    public bool IsConfigurationUnlocked(int id)
    {
        return mUnlockedConfigurations.Contains(id);
    }

    public bool HasBladeBeenScanned(BladeConfiguration configuration, int id)
    {
        // Either the given id or the configuration's own id being in the scanned set counts.
        return mScannedIds.Contains(id) || (configuration != null && mScannedIds.Contains(configuration.Id));
    }

    public bool IsArenaUnlocked(int id)
    {
        return mUnlockedArenas.Contains(id);
    }

    public void UnlockArena(int id)
    {
        mUnlockedArenas.Add(id);
    }

    public bool IsLauncherUnlocked(int id)
    {
        return mUnlockedLaunchers.Contains(id);
    }

    public void UnlockLauncher(int id)
    {
        mUnlockedLaunchers.Add(id);
    }

    public int GetNumUnlockedLaunchers()
    {
        return mUnlockedLaunchers.Count;
    }

    public int GetCurrentLauncher()
    {
        return mCurrentLauncher;
    }

    public void SetCurrentLauncher(int id)
    {
        mCurrentLauncher = id;
    }

    public bool IsAccessoryUnlocked(int id)
    {
        return mUnlockedAccessories.Contains(id);
    }

    public void UnlockAccessory(int id)
    {
        mUnlockedAccessories.Add(id);
    }

    /// <summary>
    /// Icons no blader level unlocks are open from the start.
    /// </summary>
    public bool IsPlayerIconUnlocked(int id)
    {
        // An icon is open when unlocked explicitly or when BeymasterManager reports an unlock
        // level of 1 or less for it.
        return mUnlockedIcons.Contains(id) || BeymasterManager.Instance.GetLevelIconUnlock(id) <= 1;
    }

    public void UnlockPlayerIcon(int id)
    {
        mUnlockedIcons.Add(id);
    }

    public bool IsTournamentCompleted(string key)
    {
        return mCompletedTournaments.Contains(key);
    }

    public void SetTournamentCompleted(string key)
    {
        mCompletedTournaments.Add(key);
    }

    //--------------------------------------------------------------------
    // Current choices

    public int CurrentBlade
    {
        get { return mCurrentBlade; }
        set { mCurrentBlade = value; }
    }

    public int CurrentArena
    {
        get { return mCurrentArena; }
        set { mCurrentArena = value; }
    }

    //--------------------------------------------------------------------
    // Blades and part levels

    public BladeSlot GetBladeSlot(int index)
    {
        // Searches by mIndex; null when no slot has that number.
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            if (mBladeSlots[i].mIndex == index)
            {
                return mBladeSlots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The slot holding the blade of this configuration id, -1 when the player has none.
    /// </summary>
    public int GetBladeSlotIndex(int configurationId)
    {
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            // The first slot whose configuration list contains the id wins.
            if (mBladeSlots[i].mConfigurationIds.Contains(configurationId))
            {
                return mBladeSlots[i].mIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// The blade of the slot with its parts at the player's levels, null for an unknown slot.
    /// </summary>
    public BladeDescription GetBladeDescription(int slotIndex)
    {
        BladeSlot slot = GetBladeSlot(slotIndex);
        if (slot == null)
        {
            return null;
        }
        BladeDescription description = new BladeDescription(slot.mTop, slot.mMiddle, slot.mBottom,
            GetBladePartLevel(slot.mTop), GetBladePartLevel(slot.mMiddle), GetBladePartLevel(slot.mBottom));
        // The description carries the slot's first configuration id, or -1 when none was recorded.
        description.Id = slot.mConfigurationIds.Count > 0 ? slot.mConfigurationIds[0] : -1;
        return description;
    }

    /// <summary>
    /// Adds a blade: its part variants and configuration are unlocked, each part gets at least the
    /// described level, and a new slot holds it (a blade of the same three parts adds its
    /// configuration to the slot it is in). Returns the slot.
    /// </summary>
    public BladeSlot AddBlade(BladeDescription description, bool wasScanned = false)
    {
        // A blade that was not scanned unlocks its parts as digital. Unlocking comes before
        // RaiseLevel so a new part has its level-1 entry before it is raised.
        UnlockPart(description.Top, !wasScanned);
        UnlockPart(description.Middle, !wasScanned);
        UnlockPart(description.Bottom, !wasScanned);

        // Levels only rise: a part already above the described level keeps its own.
        RaiseLevel(description.Top, description.TopLevel);
        RaiseLevel(description.Middle, description.MiddleLevel);
        RaiseLevel(description.Bottom, description.BottomLevel);

        // A negative id means no configuration. The scanned id is recorded even when BladeManager
        // does not know the configuration, but only a known one is unlocked.
        if (description.Id >= 0)
        {
            if (BladeManager.Instance.GetBladeConfiguration(description.Id) != null)
            {
                mUnlockedConfigurations.Add(description.Id);
            }
            if (wasScanned)
            {
                mScannedIds.Add(description.Id);
            }
        }

        BladeSlot slot = null;
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            BladeSlot s = mBladeSlots[i];
            // Slots match on object names only, so a blade that differs only in skins joins the
            // existing slot, which keeps its current variants. All three parts of the description
            // must be non-null here.
            if (s.mTop.ObjectName == description.Top.ObjectName &&
                s.mMiddle.ObjectName == description.Middle.ObjectName &&
                s.mBottom.ObjectName == description.Bottom.ObjectName)
            {
                slot = s;
                break;
            }
        }

        if (slot == null)
        {
            slot = new BladeSlot();
            // The copies keep the slot's ids apart from the caller's, since EquipVariant later
            // changes a slot's variant in place.
            slot.mIndex = GetNextSlotIndex();
            slot.mTop = CopyId(description.Top);
            slot.mMiddle = CopyId(description.Middle);
            slot.mBottom = CopyId(description.Bottom);
            mBladeSlots.Add(slot);
        }

        // Each configuration id is listed once per slot.
        if (description.Id >= 0 && !slot.mConfigurationIds.Contains(description.Id))
        {
            slot.mConfigurationIds.Add(description.Id);
        }
        // Once any scan adds to a slot, it stays marked as scanned.
        slot.mWasScanned |= wasScanned;
        return slot;
    }

    int GetNextSlotIndex()
    {
        // The next index is one past the highest in use, so gaps are not reused: slots 0, 1 and 4
        // give 5, and no slots give 0.
        int index = 0;
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            index = Mathf.Max(index, mBladeSlots[i].mIndex + 1);
        }
        return index;
    }

    static BladePartId CopyId(BladePartId id)
    {
        return new BladePartId(id.ObjectName, id.VariantId, id.PartType);
    }

    /// <summary>
    /// Puts the bought variant on the player's blade with that part: the current blade when it
    /// has it, otherwise the first such blade. Null when no blade has the part.
    /// </summary>
    public BladeSlot EquipVariant(BladePartId id)
    {
        // The current blade is tried first; if it lacks the part, the slots are tried in list
        // order, which may test the current one again without effect.
        BladeSlot current = GetBladeSlot(mCurrentBlade);
        if (current != null && EquipVariant(current, id))
        {
            return current;
        }
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            if (EquipVariant(mBladeSlots[i], id))
            {
                return mBladeSlots[i];
            }
        }
        return null;
    }

    static bool EquipVariant(BladeSlot slot, BladePartId id)
    {
        BladePartId part;
        // Only TOP, MIDDLE and BOTTOM ids can be equipped; other types return false.
        if (id.PartType == BladeManager.BladePartType.TOP)
        {
            part = slot.mTop;
        }
        else if (id.PartType == BladeManager.BladePartType.MIDDLE)
        {
            part = slot.mMiddle;
        }
        else if (id.PartType == BladeManager.BladePartType.BOTTOM)
        {
            part = slot.mBottom;
        }
        else
        {
            return false;
        }

        // The slot must hold the same part by object name; then only its variant changes, in place
        // on the slot's own id.
        if (part.ObjectName != id.ObjectName)
        {
            return false;
        }
        part.VariantId = id.VariantId;
        return true;
    }

    public int GetBladePartLevel(BladePartId id)
    {
        // A null id reads as level 1.
        if (ReferenceEquals(id, null))
        {
            return 1;
        }
        return GetPartLevel(id.ObjectName, id.PartType);
    }

    public int GetBladeTopLevel(string objectName)
    {
        return GetPartLevel(objectName, BladeManager.BladePartType.TOP);
    }

    public int GetBladeMiddleLevel(string objectName)
    {
        return GetPartLevel(objectName, BladeManager.BladePartType.MIDDLE);
    }

    public int GetBladeBottomLevel(string objectName)
    {
        return GetPartLevel(objectName, BladeManager.BladePartType.BOTTOM);
    }

    public int GetBladeTopExp(string objectName)
    {
        return GetPartExp(objectName, BladeManager.BladePartType.TOP);
    }

    public int GetBladeSlotTopPartLevel(int slotIndex)
    {
        BladeSlot slot = GetBladeSlot(slotIndex);
        // An unknown slot reads as level 1, like a part with no experience.
        return slot != null ? GetBladePartLevel(slot.mTop) : 1;
    }

    public int GetBladeSlotMiddlePartLevel(int slotIndex)
    {
        BladeSlot slot = GetBladeSlot(slotIndex);
        return slot != null ? GetBladePartLevel(slot.mMiddle) : 1;
    }

    public int GetBladeSlotBottomPartLevel(int slotIndex)
    {
        BladeSlot slot = GetBladeSlot(slotIndex);
        return slot != null ? GetBladePartLevel(slot.mBottom) : 1;
    }

    int GetPartExp(string objectName, BladeManager.BladePartType type)
    {
        int exp;
        // A part never unlocked has no entry and reads as 0 exp, which is level 1.
        if (mPartExp.TryGetValue(PartKey(objectName, type), out exp))
        {
            return exp;
        }
        return 0;
    }

    int GetPartLevel(string objectName, BladeManager.BladePartType type)
    {
        return GetLevelFromExpPoints(GetPartExp(objectName, type));
    }

    /// <summary>
    /// Adds battle experience to a part. Returns the number of levels gained; the part's stats in
    /// BladeManager follow the new level.
    /// </summary>
    public int AddBladePartExp(BladePartId id, int exp)
    {
        // Null ids and zero or negative amounts add nothing and return 0.
        if (ReferenceEquals(id, null) || exp <= 0)
        {
            return 0;
        }
        int before = GetBladePartLevel(id);
        string key = PartKey(id.ObjectName, id.PartType);
        int maxExp = GetExpAtLevel(kMaxPartLevel);
        // The total is capped at the experience of kMaxPartLevel. Example: 250 exp (level 2) plus
        // 400 gives 650, level 4, so 2 is returned; at 4400, adding 500 stores 4500, level 10.
        mPartExp[key] = Mathf.Min(maxExp, GetPartExp(id.ObjectName, id.PartType) + exp);
        int after = GetBladePartLevel(id);
        if (after != before)
        {
            ApplyPartLevel(id.ObjectName, id.PartType);
            // One LevelUpPart call per level gained, so the two-level example above reports twice.
            for (int level = before + 1; level <= after; level++)
            {
                AchievementManager.Instance.LevelUpPart(id);
            }
        }
        return after - before;
    }

    void RaiseLevel(BladePartId id, int level)
    {
        // Only raises: nothing changes when the part is already at or above the level.
        if (ReferenceEquals(id, null) || GetBladePartLevel(id) >= level)
        {
            return;
        }
        // Sets the experience to exactly the threshold of the target level, clamped to the
        // maximum; raising to level 3 stores 300.
        mPartExp[PartKey(id.ObjectName, id.PartType)] = GetExpAtLevel(Mathf.Min(level, kMaxPartLevel));
        ApplyPartLevel(id.ObjectName, id.PartType);
    }

    /// <summary>
    /// Sets BladeManager's part to the player's level, so its amounts and Level show it.
    /// </summary>
    void ApplyPartLevel(string objectName, BladeManager.BladePartType type)
    {
        // The level is per part, not per variant, so the part is looked up with variant 0; an
        // unknown part or a type other than TOP, MIDDLE and BOTTOM does nothing.
        BladePartId id = new BladePartId(objectName, 0, type);
        BladePart part = null;
        if (type == BladeManager.BladePartType.TOP)
        {
            part = BladeManager.Instance.GetBladeTop(id);
        }
        else if (type == BladeManager.BladePartType.MIDDLE)
        {
            part = BladeManager.Instance.GetBladeMiddle(id);
        }
        else if (type == BladeManager.BladePartType.BOTTOM)
        {
            part = BladeManager.Instance.GetBladeBottom(id);
        }
        if (part != null)
        {
            part.SetLevel(GetPartLevel(objectName, type));
        }
    }

    void ApplyAllPartLevels()
    {
        foreach (string key in mPartExp.Keys)
        {
            // Keys come from PartKey, so the text before the first colon is the type number and
            // the rest is the object name, which may itself contain colons.
            int split = key.IndexOf(':');
            BladeManager.BladePartType type = (BladeManager.BladePartType)int.Parse(key.Substring(0, split));
            ApplyPartLevel(key.Substring(split + 1), type);
        }
    }

    /// <summary>
    /// Every battle of every blade, newest first.
    /// </summary>
    public List<BladeBattle> GetGlobalBattleHistory()
    {
        List<BladeBattle> battles = new List<BladeBattle>();
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            // Only the regular battles are gathered; spirit battles are left out.
            battles.AddRange(mBladeSlots[i].mBattles);
        }
        // Sorting by descending timestamp puts the newest first.
        battles.Sort((a, b) => b.TimeStamp.CompareTo(a.TimeStamp));
        return battles;
    }

    public StoreList GetStoreItemList()
    {
        return mStoreList;
    }

    //--------------------------------------------------------------------
    // Other records of the save file

    SaveLoadManager.SaveLoadFile GetSaveFile()
    {
        // SaveLoadManager is initialized on demand, so any method here can run before the file was
        // set up.
        if (SaveLoadManager.Instance.GetSaveLoadFile() == null)
        {
            SaveLoadManager.Instance.Initialize();
        }
        return SaveLoadManager.Instance.GetSaveLoadFile();
    }

    public LeagueSlot LoadLeagueSlot(int slotId)
    {
        // Always returns a slot; without a record it is empty apart from SlotId.
        LeagueSlot slot = new LeagueSlot();
        slot.SlotId = slotId;
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord("LeagueSlot" + slotId, false);
        if (record != null)
        {
            slot.Load(record);
            // SlotId is set again after Load so the returned slot carries the requested id
            // whatever the record held.
            slot.SlotId = slotId;
        }
        return slot;
    }

    public void SaveLeagueSlot(int slotId, LeagueSlot slot)
    {
        slot.SlotId = slotId;
        slot.Save(GetSaveFile().GetSaveLoadRecord("LeagueSlot" + slotId, true));
        // The count in the player record only grows, so it covers the highest slot id ever saved.
        SaveLeagueSlotCount(slotId + 1);
    }

    void SaveLeagueSlotCount(int count)
    {
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord(kRecordName, true);
        record.SetFieldIfGreater("LeagueSlotCount", count);
    }

    /// <summary>
    /// The slot holding the league, -1 when none does.
    /// </summary>
    public int FindLeagueSlotIndex(string leagueId)
    {
        if (string.IsNullOrEmpty(leagueId))
        {
            return -1;
        }
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord(kRecordName, false);
        SaveLoadManager.SaveLoadField countField = record != null ? record.GetSaveLoadField("LeagueSlotCount", false) : null;
        int count = countField != null ? countField.Integer : 0;
        // Example: slots saved at 0 and 3 give a count of 4; ids 1 and 2 have no record and are
        // skipped.
        for (int i = 0; i < count; i++)
        {
            // Each candidate is fully loaded just to compare its league id.
            if (GetSaveFile().GetSaveLoadRecord("LeagueSlot" + i, false) != null && LoadLeagueSlot(i).LeagueId == leagueId)
            {
                return i;
            }
        }
        return -1;
    }

    public void SavePromoContest(string name, PromoConstestData data)
    {
        data.Save(GetSaveFile().GetSaveLoadRecord(name, true));
    }

    public void SaveVELDAREXTournament(string name, VELDAREXTournamentData data)
    {
        data.Save(GetSaveFile().GetSaveLoadRecord(name, true));
    }

    public VELDAREXTournamentData LoadVELDAREXTournament(string name)
    {
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord(name, false);
        if (record == null)
        {
            return null;
        }
        return new VELDAREXTournamentData(record);
    }

    /// <summary>
    /// Keeps the tournament being played and the round reached, so it resumes after a restart. A
    /// null tournament clears it.
    /// </summary>
    public void SaveTournament(string name, Tournament tournament, int round)
    {
        // Clearing removes the whole record, so LoadTournament then returns null.
        if (tournament == null)
        {
            GetSaveFile().RemoveSaveLoadRecord(name);
            return;
        }
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord(name, true);
        // Only the tournament's id and the round are stored; LoadTournament looks the tournament
        // up by id again.
        record.GetSaveLoadField(kInProgressId, true).Integer = tournament.id;
        record.GetSaveLoadField(kInProgressRound, true).Integer = round;
    }

    public Tournament LoadTournament(string name)
    {
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord(name, false);
        if (record == null)
        {
            return null;
        }
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(kInProgressId, false);
        // Null when the id field is missing or TournamentManager gives nothing for it.
        return field != null ? TournamentManager.Instance.GetTournament(field.Integer) : null;
    }

    /// <summary>
    /// The round reached in the saved tournament, -1 when none is in progress.
    /// </summary>
    public int GetLastKnownTournamentRound()
    {
        // Reads the record named InProgressTournament, so it follows SaveTournament only when that
        // name was passed to it.
        SaveLoadManager.SaveLoadRecord record = GetSaveFile().GetSaveLoadRecord("InProgressTournament", false);
        if (record == null)
        {
            return -1;
        }
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(kInProgressRound, false);
        return field != null ? field.Integer : -1;
    }

    /// <summary>
    /// Hands the saved special events to SpecialEventManager.
    /// </summary>
    public void LoadSpecialEvents()
    {
        // The flag is set first so that later saves write the events back even when the saved list
        // turns out empty.
        mSpecialEventsLoaded = true;
        SaveLoadManager.SaveLoadFile file = GetSaveFile();
        SaveLoadManager.SaveLoadRecord main = file.GetSaveLoadRecord(kRecordName, false);
        SaveLoadManager.SaveLoadField countField = main != null ? main.GetSaveLoadField("SpecialEventCount", false) : null;
        // The count field in the player record bounds the loop; records with higher numbers are
        // not read.
        int count = countField != null ? countField.Integer : 0;
        for (int i = 0; i < count; i++)
        {
            SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("SpecialEvent" + i, false);
            SaveLoadManager.SaveLoadField field = record != null ? record.GetSaveLoadField("SpecialEvent", false) : null;
            // Missing records or fields are skipped rather than ending the loop.
            if (field == null)
            {
                continue;
            }
            // Each event is JSON in the SpecialEvent field; its other saved state is then loaded
            // from the same record.
            DataManager.SpecialEventRawData rawData = JsonUtility.FromJson<DataManager.SpecialEventRawData>(field.String);
            if (rawData != null)
            {
                SpecialEventInfo info = new SpecialEventInfo(rawData);
                info.Load(record);
                SpecialEventManager.Instance.AddSpecialEvent(info);
            }
        }
    }

    void SaveSpecialEvents(SaveLoadManager.SaveLoadFile file, SaveLoadManager.SaveLoadRecord main)
    {
        // Before LoadSpecialEvents has run, the saved events have not been handed to
        // SpecialEventManager, so writing its count would replace theirs.
        if (!mSpecialEventsLoaded)
        {
            return;
        }
        SpecialEventManager events = SpecialEventManager.Instance;
        int count = events.GetSpecialEventCount();
        for (int i = 0; i < count; i++)
        {
            // Records are overwritten from number 0 up; records above the new count stay in the
            // file but are no longer read.
            events.GetSpecialEvent(i).Save(file.GetSaveLoadRecord("SpecialEvent" + i, true));
        }
        main.GetSaveLoadField("SpecialEventCount", true).Integer = count;
    }

    //--------------------------------------------------------------------
    // Save and load

    /// <summary>
    /// Writes the player's data into the save file and has SaveLoadManager write the file to disk:
    /// at once when immediate, and then uploaded as the server backup; otherwise on its next update.
    /// </summary>
    public void SavePlayerData(bool immediate = false)
    {
        SaveLoadManager.SaveLoadFile file = GetSaveFile();
        // The player data is first copied into the in-memory file, then the achievements into the
        // same file.
        SaveTo(file);
        AchievementManager.Instance.SaveAchievements(file);
        if (immediate)
        {
            // The immediate path hands over the file and writes it to disk now; otherwise
            // SaveLoadManager is only asked to save, with null as the file.
            SaveLoadManager.Instance.RequestSave(file);
            SaveLoadManager.Instance.WriteSaveFileToDisk();
        }
        else
        {
            SaveLoadManager.Instance.RequestSave(null);
        }
    }

    /// <summary>
    /// Saves at once and hands the file to DataManager to upload as the server backup.
    /// </summary>
    public void ForcePlayerSaveData()
    {
        SaveLoadManager.SaveLoadFile file = GetSaveFile();
        SaveTo(file);
        AchievementManager.Instance.SaveAchievements(file);
        // Same as the immediate path of SavePlayerData but without the direct disk write.
        SaveLoadManager.Instance.RequestSave(file);
    }

    /// <summary>
    /// Replaces the player's data with a save file restored from the server (the bytes of a
    /// SaveLoadFile) and saves it as the local data.
    /// </summary>
    public void RestoreSaveData(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            // Empty or null input is ignored and the current data stays.
            return;
        }

        SaveLoadManager.SaveLoadFile restored;
        using (MemoryStream stream = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                // Parsing comes before ClearData, so an exception while reading leaves the current
                // data as it was.
                restored = new SaveLoadManager.SaveLoadFile(reader);
            }
        }

        // A restored file without the player record is refused with a warning, keeping the current
        // data.
        if (restored.GetSaveLoadRecord(kRecordName, false) == null)
        {
            Debug.LogWarning("Restored save holds no player data");
            return;
        }

        // ClearData comes first because LoadFrom leaves some collections untouched when their
        // field is absent, such as the unlock sets without an Unlocks field.
        ClearData();
        LoadFrom(restored);
        AchievementManager.Instance.LoadAchievements(restored);

        // The restored data is then written into the local file and flushed to disk, replacing the
        // local save.
        SaveLoadManager.SaveLoadFile file = GetSaveFile();
        SaveTo(file);
        AchievementManager.Instance.SaveAchievements(file);
        SaveLoadManager.Instance.WriteSaveFileToDisk();
    }

    void LoadPlayerData()
    {
        SaveLoadManager.SaveLoadFile file = GetSaveFile();
        if (file.GetSaveLoadRecord(kRecordName, false) != null)
        {
            LoadFrom(file);
        }
        else
        {
            CreateNewPlayer();
            // A new player is written into the file object at once, so the record exists for later
            // loads; writing to disk is left to a later save.
            SaveTo(file);
        }
    }

    void ClearData()
    {
        // Scalars such as coins and names are not reset here; LoadFrom sets each of them, with
        // defaults for missing fields.
        mBladeSlots.Clear();
        mPartExp.Clear();
        mUnlockedParts.Clear();
        mDigitalParts.Clear();
        mUnlockedConfigurations.Clear();
        mScannedIds.Clear();
        mUnlockedArenas.Clear();
        mUnlockedLaunchers.Clear();
        mUnlockedAccessories.Clear();
        mUnlockedIcons.Clear();
        mCompletedTraining.Clear();
        mCompletedTournaments.Clear();
        mWatchedVideos.Clear();
        mLoadedVideos.Clear();
        mKnownDevices.Clear();
        mFriends.Clear();
        mStoreList = new StoreList();
        mTutorialFlags = 0;
    }

    /// <summary>
    /// A new player: starting coins, the first blade (the lowest configuration id that is no RC
    /// and not time locked), the arenas and launchers marked unlocked in their descriptions.
    /// </summary>
    void CreateNewPlayer()
    {
        mPoints = kStartingPoints;

        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
        // The first configuration in the array order that is neither RC nor time locked becomes
        // the starter, at level 1 and not scanned, so its parts are digital; with none, the player
        // has no blade and CurrentBlade stays 0.
        for (int i = 0; i < configurations.Length; i++)
        {
            if (!configurations[i].IsRC && !configurations[i].TimeLocked)
            {
                BladeDescription starter = new BladeDescription(configurations[i].GetTopPartId(), configurations[i].GetMiddlePartId(), configurations[i].GetBottomPartId(), 1, 1, 1);
                starter.Id = configurations[i].Id;
                mCurrentBlade = AddBlade(starter, false).mIndex;
                break;
            }
        }

        ArenaDesc[] arenas = ArenaManager.Instance.GetArenaDescs();
        for (int i = 0; i < arenas.Length; i++)
        {
            if (arenas[i].Unlocked)
            {
                UnlockArena(arenas[i].Id);
            }
        }
        // The first arena in the list becomes current and is unlocked even when its description
        // does not mark it.
        if (arenas.Length > 0)
        {
            mCurrentArena = arenas[0].Id;
            UnlockArena(mCurrentArena);
        }

        List<Launcher> launchers = LauncherManager.Instance.GetLaunchers();
        for (int i = 0; i < launchers.Count; i++)
        {
            if (launchers[i].Unlocked)
            {
                UnlockLauncher(launchers[i].Id);
            }
        }
        // Likewise the first launcher becomes current and is unlocked whatever its own flag says.
        if (launchers.Count > 0)
        {
            mCurrentLauncher = launchers[0].Id;
            UnlockLauncher(mCurrentLauncher);
        }
    }

    void SaveTo(SaveLoadManager.SaveLoadFile file)
    {
        // The record is created if missing; each field is set by name, so field order in the
        // record does not matter, unlike the binary streams below.
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(kRecordName, true);

        record.GetSaveLoadField("Version", true).Integer = kDataVersion;
        record.GetSaveLoadField("Points", true).Integer = mPoints;
        record.GetSaveLoadField("CurrentBlade", true).Integer = mCurrentBlade;
        record.GetSaveLoadField("CurrentArena", true).Integer = mCurrentArena;
        record.GetSaveLoadField("CurrentLauncher", true).Integer = mCurrentLauncher;
        record.GetSaveLoadField("BeymasterPoints", true).Integer = mBeymasterPoints;
        record.GetSaveLoadField("Tutorial", true).Integer = mTutorialFlags;

        record.GetSaveLoadField("NameTumbler1", true).Integer = NameTumbler1;
        record.GetSaveLoadField("NameTumbler2", true).Integer = NameTumbler2;
        record.GetSaveLoadField("NameSuffix", true).Integer = NameSuffix;
        record.GetSaveLoadField("UserToken", true).String = UserToken ?? string.Empty;
        record.GetSaveLoadField("TransferCode", true).String = TransferCode ?? string.Empty;
        record.GetSaveLoadField("ProfileIcon", true).Integer = ProfileIcon;
        record.GetSaveLoadField("ProfileIconColor", true).Color = ProfileIconColor;
        record.GetSaveLoadField("ProfileRegion", true).Integer = (int)ProfileRegion;
        record.GetSaveLoadField("AcceptsInvites", true).Boolean = AcceptsInvites;

        record.GetSaveLoadField("MusicEnabled", true).Boolean = MusicEnabled;
        record.GetSaveLoadField("SFXEnabled", true).Boolean = SFXEnabled;
        record.GetSaveLoadField("PushNotificationsEnabled", true).Boolean = PushNotificationsEnabled;
        record.GetSaveLoadField("AgeGateLocked", true).Boolean = AgeGateLocked;
        // Dates are stored as UTC ticks; ReadDate turns them back into local time.
        record.GetSaveLoadField("AgeGateUnlockDate", true).Long = AgeGateUnlockDate.ToUniversalTime().Ticks;
        record.GetSaveLoadField("UsedMultiplayer", true).Boolean = UsedMultiplayer;
        record.GetSaveLoadField("HasUnlockedRCButton", true).Boolean = HasUnlockedRCButton;
        record.GetSaveLoadField("TimeUnlocked", true).Boolean = TimeUnlocked;
        record.GetSaveLoadField("StoreSoldOut", true).Boolean = StoreSoldOut;
        record.GetSaveLoadField("NewStoreItemsViewed", true).Boolean = NewStoreItemsViewed;
        record.GetSaveLoadField("NewVideosAvailable", true).Boolean = NewVideosAvailable;
        record.GetSaveLoadField("LastVideosSync", true).Long = LastVideosSync.ToUniversalTime().Ticks;
        record.GetSaveLoadField("LastServerTime", true).Long = LastServerTime.ToUniversalTime().Ticks;
        record.GetSaveLoadField("HasActiveVELDAREXTournament", true).Boolean = HasActiveVELDAREXTournament;
        record.GetSaveLoadField("VELDAREXRank", true).Integer = VELDAREXRank;

        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("BladeSlots", true);
        // BladeSlots stream: a count, then each slot in the BladeSlot.Save layout.
        BinaryWriter writer = field.BeginStreamWrite();
        writer.Write(mBladeSlots.Count);
        for (int i = 0; i < mBladeSlots.Count; i++)
        {
            mBladeSlots[i].Save(writer);
        }
        field.EndStreamWrite(writer);

        field = record.GetSaveLoadField("PartExp", true);
        writer = field.BeginStreamWrite();
        writer.Write(mPartExp.Count);
        // PartExp stream: a count, then key and experience pairs.
        foreach (KeyValuePair<string, int> pair in mPartExp)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
        field.EndStreamWrite(writer);

        field = record.GetSaveLoadField("Unlocks", true);
        writer = field.BeginStreamWrite();
        // The order of these sets is the Unlocks stream layout and must match the ReadSet calls in
        // LoadFrom; the device list is written with WriteSet but read back with ReadList.
        WriteSet(writer, mUnlockedParts);
        WriteSet(writer, mDigitalParts);
        WriteSet(writer, mUnlockedConfigurations);
        WriteSet(writer, mScannedIds);
        WriteSet(writer, mUnlockedArenas);
        WriteSet(writer, mUnlockedLaunchers);
        WriteSet(writer, mUnlockedAccessories);
        WriteSet(writer, mUnlockedIcons);
        WriteSet(writer, mCompletedTraining);
        WriteSet(writer, mCompletedTournaments);
        WriteSet(writer, mWatchedVideos);
        WriteSet(writer, mLoadedVideos);
        WriteSet(writer, mKnownDevices);
        field.EndStreamWrite(writer);

        field = record.GetSaveLoadField("Friends", true);
        writer = field.BeginStreamWrite();
        writer.Write(mFriends.Count);
        for (int i = 0; i < mFriends.Count; i++)
        {
            mFriends[i].Save(writer);
        }
        field.EndStreamWrite(writer);

        field = record.GetSaveLoadField("Store", true);
        writer = field.BeginStreamWrite();
        mStoreList.Save(writer);
        field.EndStreamWrite(writer);

        // Special events go into their own numbered records, with only their count in this record.
        SaveSpecialEvents(file, record);
    }

    void LoadFrom(SaveLoadManager.SaveLoadFile file)
    {
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(kRecordName, false);
        if (record == null)
        {
            // Without the record nothing is read and every current value stays.
            return;
        }

        // Each field falls back to a default when missing, so a record without newer fields still
        // loads; the defaults match the constructor's.
        mPoints = ReadInt(record, "Points", 0);
        mCurrentBlade = ReadInt(record, "CurrentBlade", 0);
        mCurrentArena = ReadInt(record, "CurrentArena", 0);
        mCurrentLauncher = ReadInt(record, "CurrentLauncher", 0);
        mBeymasterPoints = ReadInt(record, "BeymasterPoints", 0);
        mTutorialFlags = ReadInt(record, "Tutorial", 0);

        NameTumbler1 = ReadInt(record, "NameTumbler1", -1);
        NameTumbler2 = ReadInt(record, "NameTumbler2", -1);
        NameSuffix = ReadInt(record, "NameSuffix", -1);
        UserToken = ReadString(record, "UserToken");
        TransferCode = ReadString(record, "TransferCode");
        ProfileIcon = ReadInt(record, "ProfileIcon", -1);
        SaveLoadManager.SaveLoadField colorField = record.GetSaveLoadField("ProfileIconColor", false);
        // A missing color field gives white, as in the constructor.
        ProfileIconColor = colorField != null ? colorField.Color : Color.white;
        ProfileRegion = (ProfileRegion)ReadInt(record, "ProfileRegion", (int)ProfileRegion.NorthAmerica);
        AcceptsInvites = ReadBool(record, "AcceptsInvites", true);

        MusicEnabled = ReadBool(record, "MusicEnabled", true);
        SFXEnabled = ReadBool(record, "SFXEnabled", true);
        PushNotificationsEnabled = ReadBool(record, "PushNotificationsEnabled", true);
        AgeGateLocked = ReadBool(record, "AgeGateLocked", false);
        AgeGateUnlockDate = ReadDate(record, "AgeGateUnlockDate", DateTime.MinValue);
        UsedMultiplayer = ReadBool(record, "UsedMultiplayer", false);
        HasUnlockedRCButton = ReadBool(record, "HasUnlockedRCButton", false);
        TimeUnlocked = ReadBool(record, "TimeUnlocked", false);
        StoreSoldOut = ReadBool(record, "StoreSoldOut", false);
        NewStoreItemsViewed = ReadBool(record, "NewStoreItemsViewed", false);
        NewVideosAvailable = ReadBool(record, "NewVideosAvailable", false);
        LastVideosSync = ReadDate(record, "LastVideosSync", DateTime.MinValue);
        LastServerTime = ReadDate(record, "LastServerTime", DateTime.Now);
        HasActiveVELDAREXTournament = ReadBool(record, "HasActiveVELDAREXTournament", false);
        VELDAREXRank = ReadInt(record, "VELDAREXRank", 0);

        BinaryReader reader = BeginRead(record, "BladeSlots");
        // The list is cleared before reading, so a missing stream leaves no blades rather than the
        // old ones.
        mBladeSlots.Clear();
        if (reader != null)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                BladeSlot slot = new BladeSlot();
                slot.Load(reader);
                mBladeSlots.Add(slot);
            }
            reader.Close();
        }

        reader = BeginRead(record, "PartExp");
        mPartExp.Clear();
        if (reader != null)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                // A key appearing twice keeps the later value.
                mPartExp[key] = reader.ReadInt32();
            }
            reader.Close();
        }

        reader = BeginRead(record, "Unlocks");
        // Without the Unlocks stream the sets keep whatever they held; RestoreSaveData clears them
        // first for that reason.
        if (reader != null)
        {
            ReadSet(reader, mUnlockedParts);
            ReadSet(reader, mDigitalParts);
            ReadSet(reader, mUnlockedConfigurations);
            ReadSet(reader, mScannedIds);
            ReadSet(reader, mUnlockedArenas);
            ReadSet(reader, mUnlockedLaunchers);
            ReadSet(reader, mUnlockedAccessories);
            ReadSet(reader, mUnlockedIcons);
            ReadSet(reader, mCompletedTraining);
            ReadSet(reader, mCompletedTournaments);
            ReadSet(reader, mWatchedVideos);
            ReadSet(reader, mLoadedVideos);
            ReadList(reader, mKnownDevices);
            reader.Close();
        }

        reader = BeginRead(record, "Friends");
        mFriends.Clear();
        if (reader != null)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Friend friend = new Friend();
                friend.Load(reader);
                mFriends.Add(friend);
            }
            reader.Close();
        }

        reader = BeginRead(record, "Store");
        // A new StoreList replaces the old one even when no Store stream exists.
        mStoreList = new StoreList();
        if (reader != null)
        {
            mStoreList.Load(reader);
            reader.Close();
        }

        // Runs last, after all experience is read, to push each part's level into BladeManager.
        ApplyAllPartLevels();
    }

    static int ReadInt(SaveLoadManager.SaveLoadRecord record, string name, int defaultValue)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
        // A missing field gives the caller's default.
        return field != null ? field.Integer : defaultValue;
    }

    static bool ReadBool(SaveLoadManager.SaveLoadRecord record, string name, bool defaultValue)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
        return field != null ? field.Boolean : defaultValue;
    }

    static string ReadString(SaveLoadManager.SaveLoadRecord record, string name)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
        // A missing string reads as empty rather than null.
        return field != null ? field.String : string.Empty;
    }

    static DateTime ReadDate(SaveLoadManager.SaveLoadRecord record, string name, DateTime defaultValue)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
        if (field == null)
        {
            return defaultValue;
        }
        long ticks = field.Long;
        // Ticks at or outside DateTime's range give the default, so a stored DateTime.MinValue (0
        // ticks) reads back as the default instead of a converted time.
        if (ticks <= DateTime.MinValue.Ticks || ticks >= DateTime.MaxValue.Ticks)
        {
            return defaultValue;
        }
        // The stored ticks are UTC, matching the ToUniversalTime conversion in SaveTo, and are
        // turned back into local time.
        return new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
    }

    static BinaryReader BeginRead(SaveLoadManager.SaveLoadRecord record, string name)
    {
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
        // Null when the field is missing; callers close the reader when done.
        return field != null ? field.BeginStreamRead() : null;
    }

    /// <summary>
    /// Used for the string sets and the device list alike: a count followed by each value.
    /// </summary>
    static void WriteSet(BinaryWriter writer, ICollection<string> values)
    {
        writer.Write(values.Count);
        foreach (string value in values)
        {
            writer.Write(value);
        }
    }

    static void WriteSet(BinaryWriter writer, ICollection<int> values)
    {
        writer.Write(values.Count);
        foreach (int value in values)
        {
            writer.Write(value);
        }
    }

    static void ReadSet(BinaryReader reader, HashSet<string> values)
    {
        // Clears first so the set ends up holding exactly what was stored.
        values.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            values.Add(reader.ReadString());
        }
    }

    static void ReadSet(BinaryReader reader, HashSet<int> values)
    {
        values.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            values.Add(reader.ReadInt32());
        }
    }

    static void ReadList(BinaryReader reader, List<string> values)
    {
        // Keeps the stored order and any duplicates, unlike ReadSet.
        values.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            values.Add(reader.ReadString());
        }
    }
}
