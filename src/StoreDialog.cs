/*
 * Builds and runs the store screen, which offers up to eight blade items (whole blades, single
 * parts and arenas) taken from what the player has not unlocked yet. On Enter it subscribes to the
 * shared StoreModel, then GetStoreItems either reuses the saved store list or makes a new one when
 * the list is empty, the sale week has ended, the store sold out or a refresh is forced. It then
 * lays out one product panel per item. The StoreModel "change" and "purchaseMade" events move the
 * dialog between the product overview and the confirmation overlay, and apply purchases to the
 * player save. Exit reverses the subscriptions, destroys the panels and refreshes thumbnails for
 * any slots a purchase changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialog for managing the store.
/// </summary> 
public class StoreDialog : DialogController 
{
    /// <summary>
    /// Length of one store sale in seconds: 60*60*24*7 = 604800. Once this much time has passed
    /// since the list's TimeSaleStart, the list is rebuilt.
    /// </summary>
    public const int kStoreSaleDuration = 60*60*24*7; // One week
    [SerializeField]
    private StoreConfirmation confirmationOverlay;
    [SerializeField]
    private GameObject productPanelPrefab;
    [SerializeField]
    private GameObject productContainer;
    [SerializeField]
    private StoreTimerController timer;
    [SerializeField]
    private CurrencyPanel currencyPanel;
    [SerializeField]
    private GameObject soldOutText;
    [SerializeField]
    private GameObject storeDebugMenu;   

    /// <summary>
    /// Product panels in the order they were created. CreateStoreProduct uses the count to pick
    /// each panel's grid cell, so the list must be emptied before panels are rebuilt.
    /// </summary>
    private List<StoreProductController> products;

    private List<BladePart> storeParts; // the parts that are currently in the store
    private List<BladePart> lockedBladeParts; // locked blade parts that the player can buy

    /// <summary>
    /// Blade slots that got a newly bought variant equipped during this visit. It is created lazily
    /// by AddUpdatedSlot and read by UpdateBladeThumbs on Exit.
    /// </summary>
    private List<PlayerSaveDataManager.BladeSlot> updatedSlots;
    private bool soldOut = false; // Has the player purchased all the items possible

    // MVC
    private StoreModel model;

    public override void Enter()
    {
        base.Enter();

        model = StoreModel.Instance;
        model.AddEventListener("purchaseMade", onPurchaseMade);
        model.AddEventListener("change", onModelChange);

        // The list must exist before GetStoreItems, because BuildStoreItems reads and kills its
        // contents.
        products = new List<StoreProductController>();
        GetStoreItems();

        // The coin display starts from the saved point total, and AddCoins and purchases keep it
        // in step afterwards.
        currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints());
        model.Mode = "overview";
        confirmationOverlay.Close();
        Entered();

        // The debug menu is hidden first and only turned back on in development builds, so release
        // builds never show it.
        storeDebugMenu.SetActive(false);
        if(Debug.isDebugBuild)
        {
            storeDebugMenu.SetActive(true);
        }

        // While the store is open, the menu button and the player panel's store button are
        // disabled. These fields come from the base dialog.
        quickNavigation.MenuButtonEnabled = false;
        playerPanel.StoreButtonEnabled = false;

        CameraManager.Instance.SetUILighting(true);
    }

    /// <summary>
    /// Adds points through the save manager, then reads the total back so that both the store's and
    /// the player panel's coin displays show the same saved value.
    /// </summary>
    public void AddCoins()
    {
        PlayerSaveDataManager.Instance.AddPoints();
        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    /// <summary>
    /// Throws away the current list, builds a new one, then runs onModelChange so the new panels
    /// are opened or closed to suit the current mode.
    /// </summary>
    public void AutoRefresh()
    {
        GetStoreItems(true);
        onModelChange();
    }

    // Create the store using parts the player doesn't have yet
    private void GetStoreItems(bool forceRefresh = false)
    {
        // soldOut is reset on every call and only CreateNewStoreList sets it. If this call keeps
        // the saved list, it stays false.
        soldOut = false;
        DateTime currentTime = DateTime.Now;

        PlayerSaveDataManager.StoreList storeList = PlayerSaveDataManager.Instance.GetStoreItemList();
        // A forced refresh starts from an empty list and stamps the sale start as now. It also
        // clears StoreSoldOut, so the checks below only rebuild again if the new list came out
        // empty.
        if (forceRefresh)
        {
            storeList.ClearList();
            CreateNewStoreList(storeList);
            UpdateStoreTimer(storeList, currentTime);
        }

        // Each week, the store will get refreshed
        if (PlayerSaveDataManager.Instance.StoreSoldOut)
        {
            storeList.ClearList();
            CreateNewStoreList(storeList);
            UpdateStoreTimer(storeList, currentTime);
        }
        else if (storeList.GetNumberItems() == 0 || (currentTime - storeList.TimeSaleStart).TotalSeconds >= kStoreSaleDuration)
        {
            // This rebuild runs when the saved list is empty or the sale has run out. For example,
            // a sale started 8 days ago gives 691200 seconds, which is at least 604800, so a new
            // list is drawn.
            storeList.ClearList();
            CreateNewStoreList(storeList);
            UpdateStoreTimer(storeList, currentTime);
        }

        // Panels are built from whatever list is current now, whether it was just made or loaded
        // from the save.
        BuildStoreItems(storeList);

        // soldOut can only be true here if a new list was drawn in this call and held every
        // remaining item.
        if (soldOut)
        {
            // making sold out text show again
            if (storeList.GetNumberItems() == 0)
            {
                soldOutText.SetActive(false);
                soldOutText.SetActive(true);
            }

            // When sold out, the product grid moves to the container origin. Otherwise it sits 100
            // units lower.
            productContainer.transform.localPosition = new Vector3(0, 0, 0);
            PlayerSaveDataManager.Instance.StoreSoldOut = true;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
        else
        {
            productContainer.transform.localPosition = new Vector3(0, -100, 0);
        }

        // If the countdown was reset, create a new start time
        timer.SoldOut = soldOut;
        // Every path that reaches this point has already cleared StoreSoldOut, so the timer runs
        // from the list's saved TimeSaleStart, which is now whenever a list was just drawn.
        if(!soldOut)
        {
            // A restock after a sell-out has gone through UpdateStoreTimer above, which cleared
            // StoreSoldOut and started the sale now, so the countdown starts from the saved sale
            // start.
            if (PlayerSaveDataManager.Instance.StoreSoldOut)
            {
                timer.Init(currentTime);
            }
            else
            {
                timer.Init(PlayerSaveDataManager.Instance.GetStoreItemList().TimeSaleStart);
            }
            PlayerSaveDataManager.Instance.StoreSoldOut = false;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
    }

    /// <summary>
    /// Marks the start of a new sale at currentTime and saves it. If push notifications are
    /// enabled, it also schedules one local notification for when this sale ends.
    /// </summary>
    private void UpdateStoreTimer(PlayerSaveDataManager.StoreList storeList, DateTime currentTime)
    {
        storeList.TimeSaleStart = currentTime;

        // Re-schedule the notification if it is enabled
        if (PlayerSaveDataManager.Instance.PushNotificationsEnabled)
        {
			// The fire time is one sale length later. For example, a sale started at noon on a
			// Monday gives noon the following Monday.
			var datetime = currentTime + new System.TimeSpan(0, 0, kStoreSaleDuration);
            NotificationManager.Instance.SendLocalNotification(
                        Translator.Instance.Token(
                            "notification_new_store_items"),
						datetime); 
        }

        // reset the store if it had been sold out
        PlayerSaveDataManager.Instance.StoreSoldOut = false;
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    // Create store items based on items in store list
    private void BuildStoreItems(PlayerSaveDataManager.StoreList storeList)
    {
		// Each existing panel is killed before it is removed, so no old panel survives a rebuild.
		while(products.Count>0) {
            products[0].Kill();
            products.Remove(products[0]); 
        }
		products = new List<StoreProductController>();

        // Null slots in mItems are skipped, so a list with gaps still packs its panels into
        // consecutive grid cells.
        for(int i = 0; i < storeList.mItems.Length; i++)
        {
            if(storeList.mItems[i] != null)
            {
                CreateStoreProduct(storeList.mItems[i]); 
            }
        }
    }

    /// <summary>
    /// Fills an empty store list with up to 8 items. First it adds one random locked blade and one
    /// random locked part. Then it tops up from unlocked blade variants, then the remaining locked
    /// blades, then the remaining locked parts, each drawn at random without repeats. For example,
    /// with 2 locked blades, 3 locked parts and 10 variants, it adds 1 blade, 1 part and 6
    /// variants. It also sets soldOut when this list holds every remaining item.
    /// </summary>
    private void CreateNewStoreList(PlayerSaveDataManager.StoreList storeList)
    {
        List<PlayerSaveDataManager.StoreList.StoreItem> unlockedBladeVariants = new List<PlayerSaveDataManager.StoreList.StoreItem> ();
        List<PlayerSaveDataManager.StoreList.StoreItem> lockedBlades = new List<PlayerSaveDataManager.StoreList.StoreItem>();
        List<PlayerSaveDataManager.StoreList.StoreItem> lockedParts = new List<PlayerSaveDataManager.StoreList.StoreItem>();

        PlayerSaveDataManager.StoreList.GetPotentialStoreItems(unlockedBladeVariants, lockedBlades, lockedParts);

        // Counts items added so far and caps the top-up loops at 8.
        int numPotentialItems = 0;
        int numPartsToUnlockEachBlade = 1;

        // At most 8 candidates in total means they all fit in this list. The store counts as sold
        // out unless some locked blade still has at least one locked variant that is not covered
        // elsewhere. For example, with 0 locked blades, 2 parts and 3 variants, the total is 5 and
        // soldOut is set.
        if (unlockedBladeVariants.Count + lockedBlades.Count + lockedParts.Count <= 8)
        {
            if (lockedBlades.Count > 0)
            {
                int numLookedVariantsinLockedBlades = GetNumLockedVariantsInLockedBlades(lockedBlades, unlockedBladeVariants);
                if (numLookedVariantsinLockedBlades < numPartsToUnlockEachBlade)
                {
                    soldOut = true;
                }
            }
            else
            {
                soldOut = true;
            }
        }

        // Get a random locked blade with a locked part. Player is guarenteed to get more parts
        if (lockedBlades.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is always a
            // valid position in the list.
            int index = UnityEngine.Random.Range(0, lockedBlades.Count);
            storeList.AddItem(lockedBlades[index]);
            lockedBlades.RemoveAt(index);
            numPotentialItems++;
        }

        if (lockedParts.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, lockedParts.Count);
            storeList.AddItem(lockedParts[index]);
            lockedParts.RemoveAt(index);
            numPotentialItems++;
        }

        // Each loop continues from the previous count, so later categories only fill the slots
        // that earlier ones left free.
        for (; numPotentialItems < 8 && unlockedBladeVariants.Count > 0; numPotentialItems++)
        {
            int index = UnityEngine.Random.Range(0, unlockedBladeVariants.Count);
            storeList.AddItem(unlockedBladeVariants[index]);
            unlockedBladeVariants.RemoveAt(index);
        }

        // If there are no more parts, then display a locked blade 
        for(; numPotentialItems < 8 && lockedBlades.Count > 0; numPotentialItems++)
        {
            int index = UnityEngine.Random.Range(0, lockedBlades.Count);
            storeList.AddItem(lockedBlades[index]);
            lockedBlades.RemoveAt(index);
        }

        // Even if the player already has all the blades, they can still buy others
        for(; numPotentialItems < 8 && lockedParts.Count > 0; numPotentialItems++)
        {
            int index = UnityEngine.Random.Range(0, lockedParts.Count);
            storeList.AddItem(lockedParts[index]);
            lockedParts.RemoveAt(index);
        }

        // Saves the new list before its panels are built.
        PlayerSaveDataManager.Instance.SavePlayerData(true);
    }

    /// <summary>
    /// Counts distinct locked variants of the top, middle and bottom parts used by the given locked
    /// blades. It skips variants that are already unlocked, already included in any configuration,
    /// or already present by part name and variant in the second list. The StoreItems created here
    /// have cost 0 and are only used for counting.
    /// </summary>
    private int GetNumLockedVariantsInLockedBlades(List<PlayerSaveDataManager.StoreList.StoreItem> lockedBlades, List<PlayerSaveDataManager.StoreList.StoreItem> lockedParts)
    {
        List<PlayerSaveDataManager.StoreList.StoreItem> potentialItems = new List<PlayerSaveDataManager.StoreList.StoreItem>();

        for (int i = 0; i < lockedBlades.Count; i++)
        {
            BladeConfiguration blade = BladeManager.Instance.GetBladeConfiguration(lockedBlades[i].mVariant);

            // count the blade variants that are locked and not already included in another configuration
            BladeLayer layer = blade.Layer;
            // The three loops below differ only in the part (layer, disk, driver) and its part
            // type (TOP, MIDDLE, BOTTOM).
            foreach (BladeVariant variant in layer.GetVariants())
            {
                if (!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(layer.GetBladePartId().ObjectName, variant.Id, BladeManager.BladePartType.TOP)) &&
                    !PlayerSaveDataManager.StoreList.IsVariantIncludedInAnyConfiguration(variant.Id, BladeManager.BladePartType.TOP, layer.GetBladePartId().ObjectName))
                {
                    // This stops a variant that is shared by two locked blades from being counted
                    // twice.
                    bool partAlreadyInList = false;
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in potentialItems)
                    {
                        if (item.mPartName == layer.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    // The caller passes unlocked blade variants here, so variants already offered
                    // that way are not counted.
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in lockedParts)
                    {
                        if (item.mPartName == layer.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    if (!partAlreadyInList)
                    {
                        PlayerSaveDataManager.StoreList.StoreItem storeItem = new PlayerSaveDataManager.StoreList.StoreItem(layer.name, BladeManager.BladePartType.TOP, variant.Id, 0);
                        potentialItems.Add(storeItem);
                    }
                }
            }

            BladeDisk disk = blade.Disk;
            foreach (BladeVariant variant in disk.GetVariants())
            {
                if (!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(disk.GetBladePartId().ObjectName, variant.Id, BladeManager.BladePartType.MIDDLE)) &&
                    !PlayerSaveDataManager.StoreList.IsVariantIncludedInAnyConfiguration(variant.Id, BladeManager.BladePartType.MIDDLE, disk.GetBladePartId().ObjectName))
                {
                    bool partAlreadyInList = false;
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in potentialItems)
                    {
                        if (item.mPartName == disk.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in lockedParts)
                    {
                        if (item.mPartName == disk.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    if (!partAlreadyInList)
                    {
                        PlayerSaveDataManager.StoreList.StoreItem storeItem = new PlayerSaveDataManager.StoreList.StoreItem(disk.name, BladeManager.BladePartType.MIDDLE, variant.Id, 0);
                        potentialItems.Add(storeItem);
                    }
                }
            }

            BladeDriver driver = blade.Driver;
            foreach (BladeVariant variant in driver.GetVariants())
            {
                if (!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(driver.GetBladePartId().ObjectName, variant.Id, BladeManager.BladePartType.BOTTOM)) &&
                    !PlayerSaveDataManager.StoreList.IsVariantIncludedInAnyConfiguration(variant.Id, BladeManager.BladePartType.BOTTOM, driver.GetBladePartId().ObjectName))
                {
                    bool partAlreadyInList = false;
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in potentialItems)
                    {
                        if (item.mPartName == driver.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    foreach (PlayerSaveDataManager.StoreList.StoreItem item in lockedParts)
                    {
                        if (item.mPartName == driver.name && item.mVariant == variant.Id)
                        {
                            partAlreadyInList = true;
                        }
                    }
                    if (!partAlreadyInList)
                    {
                        PlayerSaveDataManager.StoreList.StoreItem storeItem = new PlayerSaveDataManager.StoreList.StoreItem(driver.name, BladeManager.BladePartType.BOTTOM, variant.Id, 0);
                        potentialItems.Add(storeItem);
                    }
                }
            }
        }

        // CreateNewStoreList only compares this count with 1 to decide whether the store is sold
        // out.
        return potentialItems.Count;
    }

    // Create a single full blade configuration or product piece
    private void CreateStoreProduct(PlayerSaveDataManager.StoreList.StoreItem storeItem)
    {
        // Panels sit in a grid of 4 columns with 170-unit cells.
        float panelWidth = 170;
        float panelHeight = 170;
        // The row and column come from the panel's position in the list. For example, with 5
        // panels already present, the new one goes to row 1, column 1, at anchored position
        // (246.25, -206).
        int rowNumber = products.Count / 4;
        int columnNumber = products.Count % 4;

        GameObject panelObject = GameObject.Instantiate(productPanelPrefab) as GameObject;
        StoreProductController product = panelObject.GetComponent<StoreProductController>();
        products.Add(product);
        panelObject.transform.SetParent(productContainer.transform);

        RectTransform rect = panelObject.GetComponent<RectTransform>();
        rect.localPosition = Vector3.zero;

        rect.anchoredPosition = new Vector2(76.25f + columnNumber * panelWidth, -36 + rowNumber * -panelHeight);
        // The panel copies the container's scale, so it matches the size of the grid it is placed
        // in.
        rect.localScale = productContainer.GetComponent<RectTransform>().localScale;

        // Each item is first checked against the player's unlocks. An already owned part, blade or
        // arena has its cost set to 0 before the panel is initialized with the matching part,
        // configuration or arena.
        switch (storeItem.mPartType)
        {
            case BladeManager.BladePartType.TOP:
                if (PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.TOP)))
                {
                    storeItem.mCost = 0;
                }
                product.Init(BladeManager.Instance.GetBladeTop(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.MIDDLE:
                if (PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.MIDDLE)))
                {
                    storeItem.mCost = 0;
                }
                product.Init(BladeManager.Instance.GetBladeMiddle(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.BOTTOM:
                if (PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.BOTTOM)))
                {
                    storeItem.mCost = 0;
                }
                product.Init(BladeManager.Instance.GetBladeBottom(new BladePartId(storeItem.mPartName, storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.WHOLE:
                if (PlayerSaveDataManager.Instance.IsConfigurationUnlocked(storeItem.mVariant))
                {
                    storeItem.mCost = 0;
                }
                product.Init(BladeManager.Instance.GetBladeConfiguration(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
                break;
            case BladeManager.BladePartType.ARENA:
                if (PlayerSaveDataManager.Instance.IsArenaUnlocked(storeItem.mVariant))
                {
                    storeItem.mCost = 0;
                }
                product.Init(ArenaManager.Instance.GetArenaDescs(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
                break;
        }
    }

    void Update()
    {
    }

    #region event handling

    protected override void OnBack()
    {
        // The cast throws if the current state is not a StoreState.
        var state = (StoreState)GameStateManager.Instance.GetCurrentState();
        state.GoBack();
    }

    public void ClosePressed()
    {
        // In overview, closing leaves the store. From confirmation, it only drops back to the
        // overview.
        if (model.Mode == "overview")
        {
            // If we are returning to the main state, just go back
            var prevState = GameStateManager.Instance.PreviousState;
            // When the store was opened from the intro, the dialog steps back to it. From any
            // other state, it moves forward to the intro.
            if (prevState == BaseState.StateType.INTRO)
            {
                GameStateManager.Instance.GoBack();
            }
            else // We came from some custom state from the navigation bar, like the achievements state.
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
            }

            DialogManager.Instance.Hide("StoreDialog");
        }

        if(model.Mode == "confirmation")
        {
            model.Mode = "overview";
        }
    }

    /// <summary>
    /// Reverses Enter: it closes the overlay, removes both model listeners, kills every panel and
    /// switches off UI lighting.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

		if (confirmationOverlay.IsOpen)
        {
            confirmationOverlay.Close();
        }

        model.RemoveEventListener("purchaseMade", onPurchaseMade);
        model.RemoveEventListener("change", onModelChange);

        for (int i = 0; i < products.Count; i++)
        {
            products[i].Kill();
        }

        products.Clear();

        CameraManager.Instance.SetUILighting(false);

        // Refreshes thumbnails for the slots that purchases changed, after the panels are gone.
        UpdateBladeThumbs();

        Exited();
    }

    /// <summary>
    /// Handles a confirmed purchase. The price is taken off first. The model's arenaDesc, then
    /// bladeConfiguration, then purchasedPart chooses what is granted to each product panel that
    /// matches by ==, and that panel is disabled so it cannot be bought again.
    /// </summary>
    private void onPurchaseMade()
    {
        List<PlayerSaveDataManager.BladeSlot> previousSlots = PlayerSaveDataManager.Instance.mBladeSlots;

        PlayerSaveDataManager.Instance.ModifyPoints(-StoreModel.Instance.price);

        if (StoreModel.Instance.arenaDesc != null)
        {
            for (int i = 0; i < products.Count; i++)
            {
                // Matching panels unlock the arena in achievements and in the save, and the
                // purchase is recorded.
                if (products[i].arenaDesc == StoreModel.Instance.arenaDesc)
                {
                    products[i].Disable();
                    AchievementManager.Instance.UnlockDigitalArena(StoreModel.Instance.arenaDesc);
                    PlayerSaveDataManager.Instance.UnlockArena(StoreModel.Instance.arenaDesc.Id);
                    AnalyticsManager.Instance.RecordArenaPurchase(StoreModel.Instance.arenaDesc.Id, false);
                }
            }
        }
        else if(StoreModel.Instance.bladeConfiguration != null)
        {
            // A whole blade is added as a new BladeDescription that uses the configuration's top,
            // middle and bottom part ids and its Id.
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].bladeConfiguration == StoreModel.Instance.bladeConfiguration)
                {
                    products[i].Disable();

                    BladeDescription description = new BladeDescription(
                        StoreModel.Instance.bladeConfiguration.GetTopPartId(),
                        StoreModel.Instance.bladeConfiguration.GetMiddlePartId(),
                        StoreModel.Instance.bladeConfiguration.GetBottomPartId(),
                       1, 1, 1);
                    description.Id = StoreModel.Instance.bladeConfiguration.Id;

                    AnalyticsManager.Instance.RecordBladePurchase(StoreModel.Instance.bladeConfiguration.ProjectNumItemName, StoreModel.Instance.bladeConfiguration.Id, false);
                    PlayerSaveDataManager.Instance.AddBlade(description, false);
                }
            }
        }
        else
        {
            // A single part adds its variant to the blade database and equips it. The slot that
            // EquipVariant returns is kept for the thumbnail refresh.
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].mainPart == model.purchasedPart)
                {
                    products[i].Disable();
                    AchievementManager.Instance.UnlockDigitalSkin(model.purchasedPart);
                    PlayerSaveDataManager.Instance.GetBladeDatabase().AddVariant(model.purchasedPart.GetBladePartId());
                    AnalyticsManager.Instance.RecordVariantPurchase(
                        model.purchasedPart.PartName,
                        model.purchasedPart.GetBladePartId().VariantId);
                    PlayerSaveDataManager.BladeSlot setSlot = PlayerSaveDataManager.Instance.EquipVariant(model.purchasedPart.GetBladePartId());
                    AddUpdatedSlot(setSlot);
                }
            }
        }

        // Saves once after all changes, then shows the reduced point total in both coin displays.
        PlayerSaveDataManager.Instance.SavePlayerData(true);

        
        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    /// <summary>
    /// Null slots are ignored, and the list is created on first use.
    /// </summary>
    private void AddUpdatedSlot(PlayerSaveDataManager.BladeSlot slot)
    {
        if (slot == null)
            return;

        if (updatedSlots == null)
            updatedSlots = new List<PlayerSaveDataManager.BladeSlot>();

        updatedSlots.Add(slot);
    }

    /// <summary>
    /// Does nothing if no purchase in this visit equipped a variant.
    /// </summary>
    private void UpdateBladeThumbs()
    {
        if (updatedSlots == null)
            return;

        foreach (PlayerSaveDataManager.BladeSlot slot in updatedSlots)
        {
            // Each changed slot's thumbnail is updated twice, once with false and once with true.
            BladeThumbManager.Instance.UpdateSlotThumb(slot, false); 
            BladeThumbManager.Instance.UpdateSlotThumb(slot, true);  
        }
    }

    /// <summary>
    /// Closes every panel and resyncs both coin displays with the saved points.
    /// </summary>
    private void CloseProductPanel()
    {
        for (int i = 0; i < products.Count; i++)
        {
            products[i].Close();
        }

        currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
        playerPanel.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());
    }

    private void OpenProductPanel()
    {
        for (int i = 0; i < products.Count; i++)
        {
            // The open delay grows with each panel's index, 0.05 per panel, so the eighth panel
            // gets 0.35 and the panels open one after another.
            products[i].Open(i * .05f);
        }
    }
    
    /// <summary>
    /// Runs on the model's "change" event and after AutoRefresh. Only "confirmation" and "overview"
    /// do anything.
    /// </summary>
    private void onModelChange()
    {
        switch (model.Mode)
        {
            // The overlay is filled from the model's selected blade, configuration, arena and
            // price.
            case "confirmation":
                CloseProductPanel();
                confirmationOverlay.Open(StoreModel.Instance.confirmBlade,
                    StoreModel.Instance.bladeConfiguration,
                    StoreModel.Instance.arenaDesc, StoreModel.Instance.price);
                // SetAsLastSibling draws the overlay above the products and then the player panel
                // above the overlay.
                confirmationOverlay.transform.SetAsLastSibling();
                playerPanel.transform.SetAsLastSibling();
                break;
            // Returning to the overview reopens the panels and closes the overlay only if it is
            // still open.
            case "overview":
                OpenProductPanel();
               
                if (confirmationOverlay.IsOpen)
                {
                    confirmationOverlay.Close();
                }
                break;
            default:
                break;
        }
    }

    #endregion //event handling
}
