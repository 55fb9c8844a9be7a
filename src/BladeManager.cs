using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the blade parts and configurations loaded from Resources, creates the battling blades
/// (SelroTors) and keeps the local and remote one.
///
/// Resources: BladeParts/Layers, BladeParts/Disks and BladeParts/Drivers hold the part prefabs,
/// BladeConfigurations the configurations and Blades/SelroTor the blade prefab.
/// </summary>
public class BladeManager
{
    public enum BladePartType
    {
        TOP = 0,
        MIDDLE = 1,
        BOTTOM = 2,
        WHOLE = 3,
        ARENA = 4
    }

    /// <summary>
    /// The summed stats of three parts, as the blade attributes and the blade screens show them.
    /// </summary>
    public class BladeStats
    {
        public float Attack;
        public float Defense;
        public float Stamina;
        public float Weight;
        public float Agility;
        public float Burst;

        public float GetAttack() { return Attack; }
        public float GetDefense() { return Defense; }
        public float GetStamina() { return Stamina; }
        public float GetWeight() { return Weight; }
        public float GetAgility() { return Agility; }
        public float GetBurst() { return Burst; }

        // The same parts at other levels, as the opponent level pickers show them.
        public float GetAttack(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Attack; }
        public float GetDefense(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Defense; }
        public float GetStamina(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Stamina; }
        public float GetWeight(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Weight; }
        public float GetAgility(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Agility; }
        public float GetBurst(int topLevel, int middleLevel, int bottomLevel) { return AtLevels(topLevel, middleLevel, bottomLevel).Burst; }

        private BladePart mTop;
        private BladePart mMiddle;
        private BladePart mBottom;

        BladeStats AtLevels(int topLevel, int middleLevel, int bottomLevel)
        {
            BladeStats stats = new BladeStats();
            stats.SetStats(mTop, topLevel, mMiddle, middleLevel, mBottom, bottomLevel);
            return stats;
        }

        /// <summary>
        /// Sums the parts' amounts at their current levels. A switch value above 0 adds the part's
        /// BladePartSwitch of that number (1 is the first) at the same level multiplier.
        /// </summary>
        public void SetStats(BladePart top, BladePart middle, BladePart bottom, int topSwitch = 0, int middleSwitch = 0, int bottomSwitch = 0)
        {
            Clear();
            mTop = top;
            mMiddle = middle;
            mBottom = bottom;
            AddPart(top, top != null ? top.Level : 0, topSwitch);
            AddPart(middle, middle != null ? middle.Level : 0, middleSwitch);
            AddPart(bottom, bottom != null ? bottom.Level : 0, bottomSwitch);
        }

        /// <summary>
        /// Sums the parts' stats at the given levels without changing the parts.
        /// </summary>
        public void SetStats(BladePart top, int topLevel, BladePart middle, int middleLevel, BladePart bottom, int bottomLevel)
        {
            Clear();
            mTop = top;
            mMiddle = middle;
            mBottom = bottom;
            AddPart(top, topLevel, 0);
            AddPart(middle, middleLevel, 0);
            AddPart(bottom, bottomLevel, 0);
        }

        /// <summary>
        /// Each type scores twice its stat minus the other two; the first score above 0.2 in the
        /// order attack, defend, stamina gives the type, otherwise the blade is BALANCED.
        /// </summary>
        public Ability.AbilityType GetBladeType()
        {
            if (Attack - Defense + (Attack - Stamina) > 0.2f)
            {
                return Ability.AbilityType.ATTACK;
            }
            if (Defense - Attack + (Defense - Stamina) > 0.2f)
            {
                return Ability.AbilityType.DEFEND;
            }
            if (Stamina - Attack + (Stamina - Defense) > 0.2f)
            {
                return Ability.AbilityType.STAMINA;
            }
            return Ability.AbilityType.BALANCED;
        }

        void Clear()
        {
            Attack = 0;
            Defense = 0;
            Stamina = 0;
            Weight = 0;
            Agility = 0;
            Burst = 0;
        }

        void AddPart(BladePart part, int level, int switchIndex)
        {
            if (part == null)
            {
                return;
            }

            float mult = 0.1f * PlayerSaveDataManager.GetLevelBonus(level);
            Attack += part.Attack * mult;
            Defense += part.Defense * mult;
            Stamina += part.Stamina * mult;
            Weight += part.Weight * mult;
            Agility += part.Agility * mult;
            Burst += part.Burst * mult;

            if (switchIndex > 0)
            {
                BladePartSwitch[] switches = part.GetComponents<BladePartSwitch>();
                if (switches != null && switchIndex <= switches.Length)
                {
                    BladePartSwitch sw = switches[switchIndex - 1];
                    Attack += sw.Attack * mult;
                    Defense += sw.Defense * mult;
                    Stamina += sw.Stamina * mult;
                    Weight += sw.Weight * mult;
                    Agility += sw.Agility * mult;
                    Burst += sw.Burst * mult;
                }
            }
        }
    }

    private const string kLayersPath = "BladeParts/Layers";
    private const string kDisksPath = "BladeParts/Disks";
    private const string kDriversPath = "BladeParts/Drivers";
    private const string kConfigurationsPath = "BladeConfigurations";
    private const string kSelroTorPath = "Blades/SelroTor";

    private static BladeManager s_Instance;
    public static BladeManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeManager();
                s_Instance.LoadData();
            }
            return s_Instance;
        }
    }

    private List<BladeLayer> mLayers = new List<BladeLayer>();
    private List<BladeDisk> mDisks = new List<BladeDisk>();
    private List<BladeDriver> mDrivers = new List<BladeDriver>();
    private BladeConfiguration[] mConfigurations = new BladeConfiguration[0];

    private SelroTor mLocalBlade;
    private SelroTor mRemoteBlade;

    void LoadData()
    {
        AddParts(Resources.LoadAll<BladeLayer>(kLayersPath), mLayers);
        AddParts(Resources.LoadAll<BladeDisk>(kDisksPath), mDisks);
        AddParts(Resources.LoadAll<BladeDriver>(kDriversPath), mDrivers);

        BladeConfiguration[] configurations = Resources.LoadAll<BladeConfiguration>(kConfigurationsPath);
        if (configurations != null)
        {
            List<BladeConfiguration> list = new List<BladeConfiguration>();
            for (int i = 0; i < configurations.Length; i++)
            {
                if (configurations[i] != null && configurations[i].Layer != null && configurations[i].Disk != null && configurations[i].Driver != null)
                {
                    list.Add(configurations[i]);
                }
                else
                {
                    Debug.LogError("Blade configuration without all three parts is skipped");
                }
            }
            list.Sort((a, b) => a.Id.CompareTo(b.Id));
            mConfigurations = list.ToArray();
        }
    }

    static void AddParts<T>(T[] parts, List<T> list) where T : BladePart
    {
        if (parts == null)
        {
            return;
        }
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] != null && parts[i].IsEnabled && !parts[i].IsPlaceholder)
            {
                parts[i].Initialize();
                list.Add(parts[i]);
            }
        }
        list.Sort((a, b) => string.Compare(a.GetSortName(), b.GetSortName(), System.StringComparison.OrdinalIgnoreCase));
    }

    //--------------------------------------------------------------------
    // Blades in battle

    /// <summary>
    /// The states create the battle blades by sending CREATE_BLADE (looped back, or from the
    /// server in multiplayer); this builds them.
    /// </summary>
    public void Initialize()
    {
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.CREATE_BLADE, new CreateBladeMessage(), HandleCreateBladeMessage, null);
    }

    /// <summary>
    /// Slot 0 is the server's (or the single player's) blade, slot 1 the other one; the blade this
    /// machine plays is the local one. A blade already in the slot is replaced.
    /// </summary>
    void HandleCreateBladeMessage(NetworkMessageBase message)
    {
        CreateBladeMessage msg = (CreateBladeMessage)message;
        BladeDescription description = new BladeDescription(msg.mTopId, msg.mMiddleId, msg.mBottomId, msg.mTopLevel, msg.mMiddleLevel, msg.mBottomLevel);
        bool serverSide = !NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer();
        bool isLocal = (msg.mBladeId == 0) == serverSide;

        SelroTor blade = CreateSelroTor(msg.mBladeId, isLocal, description);
        if (isLocal)
        {
            DestroyBlade(mLocalBlade);
            mLocalBlade = blade;
        }
        else
        {
            DestroyBlade(mRemoteBlade);
            mRemoteBlade = blade;
        }

        // A host that has both players' blades starts the battle; the switch tells the client.
        if (NetworkConnectionManager.Instance.IsMultiplayer() && NetworkConnectionManager.Instance.IsServer() &&
            mLocalBlade != null && mRemoteBlade != null)
        {
            MatchManager.Instance.SetIsMultiplayer(true);
            GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLEINTRO, 0);
        }
    }

    /// <summary>
    /// Creates a blade from the SelroTor prefab with the described parts. Id 0 is player one, 1 is
    /// player two.
    /// </summary>
    public SelroTor CreateSelroTor(int id, bool isLocal, BladeDescription description)
    {
        SelroTor prefab = Resources.Load<SelroTor>(kSelroTorPath);
        SelroTor blade = Object.Instantiate(prefab);
        blade.name = "SelroTor" + id;
        blade.Initialize(id, isLocal, description);
        return blade;
    }

    public SelroTor GetLocalBlade()
    {
        return mLocalBlade;
    }

    public SelroTor GetRemoteBlade()
    {
        return mRemoteBlade;
    }

    public void SetLocalBlade(SelroTor blade)
    {
        mLocalBlade = blade;
    }

    public void SetRemoteBlade(SelroTor blade)
    {
        mRemoteBlade = blade;
    }

    /// <summary>
    /// The opponent of the given blade, null for a blade that is not in the battle.
    /// </summary>
    public SelroTor GetOtherBlade(SelroTor blade)
    {
        if (blade == mLocalBlade)
        {
            return mRemoteBlade;
        }
        if (blade == mRemoteBlade)
        {
            return mLocalBlade;
        }
        return null;
    }

    public SelroTor GetBladeById(int id)
    {
        if (mLocalBlade != null && mLocalBlade.Id == id)
        {
            return mLocalBlade;
        }
        if (mRemoteBlade != null && mRemoteBlade.Id == id)
        {
            return mRemoteBlade;
        }
        return null;
    }

    /// <summary>
    /// Destroys both battle blades.
    /// </summary>
    public void ClearBlades()
    {
        DestroyBlade(mLocalBlade);
        DestroyBlade(mRemoteBlade);
        mLocalBlade = null;
        mRemoteBlade = null;
    }

    void DestroyBlade(SelroTor blade)
    {
        if (blade != null)
        {
            blade.Destroy();
            Object.Destroy(blade.gameObject);
        }
    }

    public void StartUpdate()
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.StartUpdate();
        }
        if (mRemoteBlade != null)
        {
            mRemoteBlade.StartUpdate();
        }
    }

    /// <summary>
    /// Steps both blades; a blade steps only while its opponent exists.
    /// </summary>
    public void Update(float dTime)
    {
        if (mLocalBlade != null && mRemoteBlade != null)
        {
            mLocalBlade.DoUpdate(dTime);
            mRemoteBlade.DoUpdate(dTime);
        }
    }

    public void EndUpdate()
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.EndUpdate();
        }
        if (mRemoteBlade != null)
        {
            mRemoteBlade.EndUpdate();
        }
    }

    //--------------------------------------------------------------------
    // Parts

    public List<BladeLayer> GetLayers() { return mLayers; }
    public List<BladeDisk> GetDisks() { return mDisks; }
    public List<BladeDriver> GetDrivers() { return mDrivers; }

    public BladeLayer GetBladeTop(BladePartId id)
    {
        return FindPart(mLayers, id);
    }

    public BladeDisk GetBladeMiddle(BladePartId id)
    {
        return FindPart(mDisks, id);
    }

    public BladeDriver GetBladeBottom(BladePartId id)
    {
        return FindPart(mDrivers, id);
    }

    static T FindPart<T>(List<T> parts, BladePartId id) where T : BladePart
    {
        if (ReferenceEquals(id, null))
        {
            return null;
        }
        return FindPart(parts, id.ObjectName);
    }

    static T FindPart<T>(List<T> parts, string objectName) where T : BladePart
    {
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i].name == objectName)
            {
                return parts[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A new object of the part in the id's variant. The caller owns it.
    /// </summary>
    public GameObject GetBladeTopObj(BladePartId id)
    {
        return CreatePartObject(GetBladeTop(id), id);
    }

    public GameObject GetBladeMiddleObj(BladePartId id)
    {
        return CreatePartObject(GetBladeMiddle(id), id);
    }

    public GameObject GetBladeBottomObj(BladePartId id)
    {
        return CreatePartObject(GetBladeBottom(id), id);
    }

    GameObject CreatePartObject(BladePart part, BladePartId id)
    {
        if (part == null)
        {
            Debug.LogError("Unknown blade part: " + (ReferenceEquals(id, null) ? "null" : id.ObjectName));
            return null;
        }

        GameObject obj = Object.Instantiate(part.gameObject);
        // the object name is the part's identity (BladePart.GetBladePartId)
        obj.name = part.name;
        BladePart copy = obj.GetComponent<BladePart>();
        copy.Initialize();
        copy.SetVariant(id.VariantId);
        return obj;
    }

    public string GetTopPartName(string objectName)
    {
        BladeLayer part = FindPart(mLayers, objectName);
        return part != null ? part.PartName : objectName;
    }

    public string GetMiddlePartName(string objectName)
    {
        BladeDisk part = FindPart(mDisks, objectName);
        return part != null ? part.PartName : objectName;
    }

    public string GetBottomPartName(string objectName)
    {
        BladeDriver part = FindPart(mDrivers, objectName);
        return part != null ? part.PartName : objectName;
    }

    public BladePartId GetNextTop(BladePartId id, bool allParts)
    {
        return StepPart(mLayers, id, 1, allParts, BladePartType.TOP, false, false);
    }

    public BladePartId GetPrevTop(BladePartId id, bool allParts)
    {
        return StepPart(mLayers, id, -1, allParts, BladePartType.TOP, false, false);
    }

    /// <summary>
    /// Steps through the disks of the same kind: rip fire disks when isRipfire, others otherwise.
    /// </summary>
    public BladePartId GetNextMiddle(BladePartId id, bool allParts, bool isRipfire)
    {
        return StepPart(mDisks, id, 1, allParts, BladePartType.MIDDLE, true, isRipfire);
    }

    public BladePartId GetPrevMiddle(BladePartId id, bool allParts, bool isRipfire)
    {
        return StepPart(mDisks, id, -1, allParts, BladePartType.MIDDLE, true, isRipfire);
    }

    public BladePartId GetNextBottom(BladePartId id, bool allParts)
    {
        return StepPart(mDrivers, id, 1, allParts, BladePartType.BOTTOM, false, false);
    }

    public BladePartId GetPrevBottom(BladePartId id, bool allParts)
    {
        return StepPart(mDrivers, id, -1, allParts, BladePartType.BOTTOM, false, false);
    }

    /// <summary>
    /// The next part (wrapping) in sort order from the given one. Unless allParts, only parts the
    /// player has unlocked count. The id stays the same when no other part qualifies.
    /// </summary>
    BladePartId StepPart<T>(List<T> parts, BladePartId id, int dir, bool allParts, BladePartType type, bool checkRipfire, bool isRipfire) where T : BladePart
    {
        int count = parts.Count;
        if (count == 0)
        {
            return id;
        }

        int start = -1;
        if (!ReferenceEquals(id, null))
        {
            for (int i = 0; i < count; i++)
            {
                if (parts[i].name == id.ObjectName)
                {
                    start = i;
                    break;
                }
            }
        }
        if (start < 0)
        {
            start = dir > 0 ? count - 1 : 0;
        }

        for (int step = 1; step <= count; step++)
        {
            int index = ((start + dir * step) % count + count) % count;
            T part = parts[index];
            if (checkRipfire && part.RipFire != isRipfire)
            {
                continue;
            }

            if (allParts)
            {
                return new BladePartId(part.name, GetDefaultVariant(part), type);
            }

            int variant = GetUnlockedVariant(part, type);
            if (variant >= 0)
            {
                return new BladePartId(part.name, variant, type);
            }
        }
        return id;
    }

    /// <summary>
    /// The id of the part's first variant, 0 when it has none.
    /// </summary>
    static int GetDefaultVariant(BladePart part)
    {
        BladeVariant[] variants = part.GetVariants();
        if (variants != null && variants.Length > 0)
        {
            return variants[0].Id;
        }
        return 0;
    }

    /// <summary>
    /// The first variant of the part that the player has unlocked, -1 when none is.
    /// </summary>
    static int GetUnlockedVariant(BladePart part, BladePartType type)
    {
        BladeVariant[] variants = part.GetVariants();
        if (variants == null || variants.Length == 0)
        {
            return PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(part.name, 0, type)) ? 0 : -1;
        }
        for (int i = 0; i < variants.Length; i++)
        {
            if (PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(part.name, variants[i].Id, type)))
            {
                return variants[i].Id;
            }
        }
        return -1;
    }

    //--------------------------------------------------------------------
    // Configurations

    public BladeConfiguration[] GetBladeConfigurations()
    {
        return mConfigurations;
    }

    public BladeConfiguration GetBladeConfiguration(int id)
    {
        for (int i = 0; i < mConfigurations.Length; i++)
        {
            if (mConfigurations[i].Id == id)
            {
                return mConfigurations[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Two configurations match when they are made of the same three parts.
    /// </summary>
    public bool DoBladeConfigsMatch(BladeConfiguration a, BladeConfiguration b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        return a.GetTopPartId().ObjectName == b.GetTopPartId().ObjectName &&
               a.GetMiddlePartId().ObjectName == b.GetMiddlePartId().ObjectName &&
               a.GetBottomPartId().ObjectName == b.GetBottomPartId().ObjectName;
    }

    /// <summary>
    /// Ids of the remote-control blade configurations.
    /// </summary>
    public List<int> GetRCCodes()
    {
        List<int> codes = new List<int>();
        for (int i = 0; i < mConfigurations.Length; i++)
        {
            if (mConfigurations[i].IsRC)
            {
                codes.Add(mConfigurations[i].Id);
            }
        }
        return codes;
    }

    //--------------------------------------------------------------------
    // Random blades

    /// <summary>
    /// A random configuration (time locked ones only once time is unlocked) with all parts at the
    /// given level.
    /// </summary>
    public BladeDescription GetRandomBlade(int level)
    {
        List<BladeConfiguration> candidates = new List<BladeConfiguration>();
        for (int i = 0; i < mConfigurations.Length; i++)
        {
            if (!mConfigurations[i].TimeLocked || PlayerSaveDataManager.Instance.TimeUnlocked)
            {
                candidates.Add(mConfigurations[i]);
            }
        }

        if (candidates.Count == 0)
        {
            BladePartId top = null;
            BladePartId middle = null;
            BladePartId bottom = null;
            GetRandomParts(ref top, ref middle, ref bottom);
            return new BladeDescription(top, middle, bottom, level, level, level);
        }

        BladeConfiguration config = candidates[Random.Range(0, candidates.Count)];
        BladeDescription description = new BladeDescription(config.GetTopPartId(), config.GetMiddlePartId(), config.GetBottomPartId(), level, level, level);
        description.Id = config.Id;
        return description;
    }

    /// <summary>
    /// A random layer, disk and driver, each in a random variant.
    /// </summary>
    public void GetRandomParts(ref BladePartId top, ref BladePartId middle, ref BladePartId bottom)
    {
        top = GetRandomPart(mLayers, BladePartType.TOP);
        middle = GetRandomPart(mDisks, BladePartType.MIDDLE);
        bottom = GetRandomPart(mDrivers, BladePartType.BOTTOM);
    }

    static BladePartId GetRandomPart<T>(List<T> parts, BladePartType type) where T : BladePart
    {
        if (parts.Count == 0)
        {
            return new BladePartId(string.Empty, 0, type);
        }
        T part = parts[Random.Range(0, parts.Count)];
        int variant = 0;
        BladeVariant[] variants = part.GetVariants();
        if (variants != null && variants.Length > 0)
        {
            variant = variants[Random.Range(0, variants.Length)].Id;
        }
        return new BladePartId(part.name, variant, type);
    }

    /// <summary>
    /// Attack, defend or stamina with equal odds.
    /// </summary>
    public Ability.AbilityType GetRandomAbilityType()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                return Ability.AbilityType.ATTACK;
            case 1:
                return Ability.AbilityType.DEFEND;
            default:
                return Ability.AbilityType.STAMINA;
        }
    }
}
