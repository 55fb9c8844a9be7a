/*
 * Tests buying in the store with coins. OpenStore sets the coins and enters the store from the
 * intro, Products pairs each product panel with its saved store item, and Buy clicks a product and
 * confirms; the tests then check coins, unlocks and, for blades, that the unlock is still there
 * after a restart.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        // From the title screen's store button into the store; the player's coins set first.
        internal static StoreDialog OpenStore(GameRun game, int coins)
        {
            PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
            // Adds the difference, so 5000 wanted with 200 held adds 4800; the result is the exact
            // amount whatever was held.
            save.ModifyPoints(coins - save.GetNumPoints());
            game.Dialog<IntroDialog>("Intro").OnStoreClick();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.STORE));
            game.Frames(2);
            return game.Dialog<StoreDialog>("StoreDialog");
        }

        // The product panels in the order of the saved store list, each with its list item.
        internal static (StoreProductController Panel, PlayerSaveDataManager.StoreList.StoreItem Item)[] Products(StoreDialog store)
        {
            var items = PlayerSaveDataManager.Instance.GetStoreItemList().mItems.Where(i => i != null);
            // Null items are dropped before pairing, so panels and items must be in the same
            // order; Zip stops at the shorter list.
            return store.GetComponentsInChildren<StoreProductController>(true).Zip(items, (p, i) => (p, i)).ToArray();
        }

        internal static void Buy(GameRun game, StoreDialog store, StoreProductController product)
        {
            // Clicking a product opens the confirmation; two frames let it open before the
            // purchase is pressed, and two more let the purchase finish.
            product.OnClick();
            game.Frames(2);
            Assert.Equal(StoreModel.MODE_CONFIRMATION, StoreModel.Instance.Mode);
            store.GetComponentInChildren<StoreConfirmation>(true).OnPurchaseClick();
            game.Frames(2);
        }

        [Fact]
        public void BuyABladeWithCoins()
        {
            string dataPath;
            int configurationId;
            using (GameRun game = new GameRun())
            {
                StoreDialog store = OpenStore(game, 5000);
                StoreProductController blade = Products(store).First(p => p.Panel.bladeConfiguration != null).Panel;
                configurationId = blade.bladeConfiguration.Id;
                int price = blade.Price;
                Assert.True(price > 0);
                Assert.False(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(configurationId));

                Buy(game, store, blade);

                Assert.Equal(5000 - price, PlayerSaveDataManager.Instance.GetNumPoints());
                // A bought blade's panel is disabled, and after a restart on the same data the
                // configuration is unlocked and held in one of the blade slots.
                Assert.True(blade.IsDisabled);
                store.GetComponentInChildren<StoreConfirmation>(true).OnContinueClick();
                store.ClosePressed();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
                dataPath = game.DataPath;
            }
            using (GameRun restart = new GameRun(dataPath))
            {
                Assert.True(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(configurationId));
                Assert.Contains(PlayerSaveDataManager.Instance.mBladeSlots, s => s.mConfigurationIds.Contains(configurationId));
            }
        }

        [Theory]
        [InlineData(BladeManager.BladePartType.ARENA)]
        [InlineData(BladeManager.BladePartType.TOP)]
        public void BuyingAnArenaOrAVariantUnlocksThatOne(BladeManager.BladePartType kind)
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                StoreDialog store = OpenStore(game, 5000);
                // The first paid item of the kind; arenas are checked by variant, tops by the part
                // id built from name, variant and kind.
                var product = Products(store).First(p => p.Item.mPartType == kind && p.Item.mCost > 0);

                Buy(game, store, product.Panel);

                Assert.Equal(5000 - product.Item.mCost, save.GetNumPoints());
                if (kind == BladeManager.BladePartType.ARENA)
                {
                    Assert.True(save.IsArenaUnlocked(product.Item.mVariant));
                }
                else
                {
                    Assert.True(save.IsPartUnlocked(new BladePartId(product.Item.mPartName, product.Item.mVariant, kind)));
                }
            }
        }

        [Fact]
        public void APurchaseTheCoinsDontCoverIsRefused()
        {
            using (GameRun game = new GameRun())
            {
                StoreDialog store = OpenStore(game, 100);
                StoreProductController blade = Products(store).First(p => p.Panel.bladeConfiguration != null).Panel;
                // With 100 coins the blade costs more than the player has, so the purchase must
                // change nothing: coins, lock and panel stay as they were and the store stays in
                // confirmation mode.
                Assert.True(blade.Price > 100);

                Buy(game, store, blade);

                Assert.Equal(100, PlayerSaveDataManager.Instance.GetNumPoints());
                Assert.False(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(blade.bladeConfiguration.Id));
                Assert.False(blade.IsDisabled);
                Assert.Equal(StoreModel.MODE_CONFIRMATION, StoreModel.Instance.Mode);
            }
        }
    }
}
