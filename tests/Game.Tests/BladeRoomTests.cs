/*
 * Exercises the blade room, reached from the title screen's blade locker: changing parts and layer
 * colours then saving or cancelling, the avatar track for scanned and unscanned blades, a colour
 * choice made after visiting the custom opponent screen, and the tutorial's Continue page after
 * the tutorial battle. Helpers open the room on a given slot, choose a layer colour by variant id,
 * and add a second owned blade to the save. Each test seeds PlayerSaveDataManager first, then
 * drives the dialogs, waiting a fixed number of frames (mostly 40) after each room transition. It
 * then checks BladeRoomModel and the saved BladeSlot.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BladeRoomTests
    {
        // From the title screen's blade locker into the blade room, editing the blade in the given slot.
        static ChooseBladeDialog OpenBladeRoom(GameRun game, int slot = 0)
        {
            // RunUntil is called here without a frame budget, so the default in GameRun applies.
            game.Dialog<IntroDialog>("Intro").OnBeyLockerClick();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE));
            game.Frames(2);
            BladeSelectDialog grid = game.Dialog<BladeSelectDialog>("BladeSelectDialog");
            // The panel is matched by its BladeSlot.mIndex, with inactive panels included. First
            // throws if no panel shows that slot.
            grid.GetComponentsInChildren<BladeSelectPanel>(true).First(p => p.BladeSlot.mIndex == slot).OnEditClick();
            game.Frames(2);
            return game.Dialog<ChooseBladeDialog>("ChooseBladeDialog");
        }

        // In the part editor: the layer's swatch, the colour with the given variant id, then Select.
        static void ChooseLayerColour(GameRun game, ChooseBladeDialog room, int variant)
        {
            // The swatch opens VariantSelectionDialog. The variant must be one of the offered
            // swatches, or First throws. OnSelectVariantClick applies the choice to the part being
            // edited.
            room.LayerSwatchButton.OnClick();
            game.Frames(2);
            VariantSelectionDialog variants = game.Dialog<VariantSelectionDialog>("VariantSelectionDialog");
            variants.GetComponentsInChildren<VariantSwatchPanel>(true).First(s => s.Variant.Id == variant).OnClick();
            variants.OnSelectVariantClick();
            game.Frames(2);
        }

        // The parts of a second blade, as bought in the store.
        static void OwnSecondBlade()
        {
            // Configuration 2's parts are added at level 1. The Id of 2 is what
            // GetBladeSlotIndex(2) looks up in the colour test.
            BladeConfiguration other = BladeManager.Instance.GetBladeConfiguration(2);
            BladeDescription bought = new BladeDescription(other.GetTopPartId(), other.GetMiddlePartId(), other.GetBottomPartId(), 1, 1, 1);
            bought.Id = 2;
            PlayerSaveDataManager.Instance.AddBlade(bought, false);
        }

        [Fact]
        public void ChoosePartsAndAVariantSeeTheStatsAndSave()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // The player owns a second blade and a second colour of the starter layer.
                OwnSecondBlade();
                BladePartId layer = save.GetBladeSlot(0).mTop;
                // Variant 1 of the starter layer is added to the database so that the swatch list
                // offers id 1.
                save.GetBladeDatabase().AddVariant(new BladePartId(layer.ObjectName, 1, BladeManager.BladePartType.TOP));

                ChooseBladeDialog room = OpenBladeRoom(game);
                BladeRoomModel model = BladeRoomModel.Instance;
                // The room opens on slot 0, so its current top is the starter layer.
                Assert.Equal(layer.ObjectName, model.CurrentBlade.top.name);
                // The attack and the driver are recorded to show that swapping the driver changes
                // both the part and the computed stats.
                float attack = model.CurrentBlade.stats.Attack;
                string driver = model.CurrentBlade.bottom.name;

                // Forty frames between steps let each room transition finish before the next
                // input.
                game.Frames(40);
                room.ModifyBlade();
                Assert.Equal(BladeRoomModel.STATE_MODIFY_BLADE, model.State);
                game.Frames(40);
                // NextBottom reaches another driver only because OwnSecondBlade added one.
                room.NextBottom();
                game.Frames(40);
                Assert.NotEqual(driver, model.CurrentBlade.bottom.name);
                Assert.NotEqual(attack, model.CurrentBlade.stats.Attack);

                ChooseLayerColour(game, room, 1);
                // GetCurrentVariant reports the variant the swatch applied to the layer being
                // edited.
                Assert.Equal(1, model.CurrentBlade.top.GetCurrentVariant());

                // Save writes the edited blade back to slot 0 and returns the room to
                // STATE_CHOOSE_BLADE. Both the new driver's name and variant 1 must then appear in
                // the slot.
                room.Save();
                game.Frames(40);
                Assert.Equal(BladeRoomModel.STATE_CHOOSE_BLADE, model.State);
                PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(0);
                Assert.Equal(model.CurrentBlade.bottom.name, slot.mBottom.ObjectName);
                Assert.Equal(1, slot.mTop.VariantId);
            }
        }

        [Fact]
        public void TheAvatarTrackOfAScannedBladeRunsToItsResultsAndLevelsTheParts()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // The slot is changed in place, so the flags set on it here are the ones the room
                // reads.
                PlayerSaveDataManager.BladeSlot slot = save.GetBladeSlot(0);
                // A scanned blade may run the track.
                slot.mWasScanned = true;
                // Coins and the top's level are recorded before the run so that its points and
                // experience can be checked afterwards.
                int coins = save.GetNumPoints();
                int topLevel = save.GetBladePartLevel(slot.mTop);

                ChooseBladeDialog room = OpenBladeRoom(game);
                // Opening the track dialog for a scanned blade already marks the slot's track as
                // active. OnCheckClick then confirms the run.
                room.AvatarTrack();
                game.Frames(2);
                Assert.True(slot.mTrackActive);
                game.Dialog<AvatarTrackDialog>("AvatarTrackDialog").OnCheckClick();
                game.Frames(2);

                // An hour later the track button shows the run complete; a tap opens its results.
                slot.mTrackEnd = DateTime.Now.AddSeconds(-5);
                // Twenty frames let the room pick up the end time, which is now in the past,
                // before the button is tapped again.
                game.Frames(20);
                room.AvatarTrack();
                // The second tap leads to AVATARTRACKRESULTS, and by then the slot's track is no
                // longer active.
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.AVATARTRACKRESULTS, 100));
                Assert.False(slot.mTrackActive);
                AvatarTrackResultsDialog results = game.Dialog<AvatarTrackResultsDialog>("AvatarTrackResultsDialog");
                // The level-up screen is found with inactive children included, because it only
                // opens when a level is gained.
                AvatarTrackLevelUpScreen levelUp = results.GetComponentInChildren<AvatarTrackLevelUpScreen>(true);
                GameObject continueButton = results.transform.Find("continueButton").gameObject;
                int levelUps = 0;
                // The flags make sure each one-off dialog is answered only once while the loop
                // keeps polling.
                bool giftAnswered = false, playerLevelUpAnswered = false;
                // Polled for up to 600 frames, dismissing each screen and dialog as it appears,
                // until the results show their continue button.
                Assert.True(game.RunUntil(() =>
                {
                    if (levelUp.IsOpen)
                    {
                        levelUps++;
                        levelUp.OnContinueClick();
                    }
                    // A run's points may raise the player's own level, with a dialog of its own.
                    BeymasterLevelUpDialog playerLevelUp = game.Dialog<BeymasterLevelUpDialog>("BeymasterLevelUpDialog");
                    if (playerLevelUp != null && !playerLevelUpAnswered)
                    {
                        playerLevelUpAnswered = true;
                        playerLevelUp.OnConfirm();
                    }
                    BattleTrackGiftDialog gift = game.Dialog<BattleTrackGiftDialog>("BattleTrackGiftDialog");
                    if (gift != null && !giftAnswered)
                    {
                        giftAnswered = true;
                        gift.OnAcceptClicked();
                    }
                    return continueButton.activeSelf;
                }, 600));

                // The run's experience went to each part, one level-up screen per level gained.
                DataManager.BattleResults run = DataManager.Instance.LastSimulation;
                // The expected level is the level reached from the top's experience at its old
                // level plus the run's experience. For example, going from level 1 to level 3
                // means 3 × 2 = 6 level-up screens.
                int level = PlayerSaveDataManager.GetLevelFromExpPoints(PlayerSaveDataManager.GetExpAtLevel(topLevel) + run.experience);
                Assert.True(level > topLevel);
                Assert.Equal(level, save.GetBladePartLevel(slot.mTop));
                // Three screens for every level gained, one for each part, which assumes that all
                // three parts gain the same number of levels.
                Assert.Equal(3 * (level - topLevel), levelUps);
                // The run's points are added to the player's coins.
                Assert.Equal(coins + run.points, save.GetNumPoints());

                // Continue returns from the track results to the blade room.
                results.Continue();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE));
            }
        }

        [Fact]
        public void ARipFireDriverSwappedInAndTakenApartKeepsTheStatsAndTheSave()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // The player owns the blade with the rip-fire driver.
                BladeConfiguration other = BladeManager.Instance.GetBladeConfiguration(3);
                BladeDescription bought = new BladeDescription(other.GetTopPartId(), other.GetMiddlePartId(), other.GetBottomPartId(), 1, 1, 1);
                bought.Id = 3;
                save.AddBlade(bought, false);

                ChooseBladeDialog room = OpenBladeRoom(game);
                BladeRoomModel model = BladeRoomModel.Instance;
                // The stamina is recorded to show that the new driver changes the computed stats.
                float stamina = model.CurrentBlade.stats.Stamina;
                game.Frames(40);
                room.ModifyBlade();
                game.Frames(40);
                room.NextBottom();
                game.Frames(40);
                // After a single NextBottom the current driver must be configuration 3's bottom,
                // which then also reaches the saved slot.
                Assert.Equal(other.GetBottomPartId().ObjectName, model.CurrentBlade.bottom.name);
                Assert.NotEqual(stamina, model.CurrentBlade.stats.Stamina);
                room.Save();
                game.Frames(40);
                Assert.Equal(other.GetBottomPartId().ObjectName, save.GetBladeSlot(0).mBottom.ObjectName);

                // Taken apart again, the blade with that driver is edited and saved.
                room.ModifyBlade();
                // Taking the blade apart again with this driver fitted shows its ripFireFX. Save
                // must still bring the room back to STATE_CHOOSE_BLADE.
                game.Frames(40);
                Assert.True(((ChooseBladesState)game.State).GetChooseBlade().ripFireFX.gameObject.activeSelf);
                room.Save();
                game.Frames(40);
                Assert.Equal(BladeRoomModel.STATE_CHOOSE_BLADE, model.State);
            }
        }

        [Fact]
        public void AColourChosenForABladeAfterPickingACustomOpponentChangesNoOtherBlade()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                OwnSecondBlade();
                // The second blade's slot is found by its Id of 2 rather than assumed.
                int second = save.GetBladeSlotIndex(2);
                BladePartId layer = save.GetBladeSlot(second).mTop;
                save.GetBladeDatabase().AddVariant(new BladePartId(layer.ObjectName, 1, BladeManager.BladePartType.TOP));
                // The starter's top is recorded so that the test can show that editing the other
                // blade leaves slot 0 alone.
                BladePartId starter = save.GetBladeSlot(0).mTop;

                // Visiting the custom opponent screen and changing its top happens before the room
                // is opened, then Back returns to the battle menu.
                ChooseOpponentDialog opponent = BattleDriver.OpenCustomOpponent(game);
                opponent.NextTop();
                opponent.Back();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.BATTLE_MENU, 100));
                // The battle menu is left by forcing the INTRO state, so the room is opened from
                // the title screen again.
                game.State.NextState(BaseState.StateType.INTRO, -1);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO, 100));
                game.Frames(2);

                // The room is opened on the second blade's slot, and the colour below is applied
                // to that blade.
                ChooseBladeDialog room = OpenBladeRoom(game, second);
                game.Frames(40);
                room.ModifyBlade();
                game.Frames(40);
                ChooseLayerColour(game, room, 1);
                Assert.Equal(1, BladeRoomModel.Instance.CurrentBlade.top.GetCurrentVariant());
                // Slot 0's top must equal the id recorded before the visit.
                Assert.Equal(starter, save.GetBladeSlot(0).mTop);
            }
        }

        [Fact]
        public void CancellingAnEditPutsTheBladesPartsBack()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // A second owned blade means NextBottom has another driver to switch to.
                OwnSecondBlade();
                string driver = save.GetBladeSlot(0).mBottom.ObjectName;

                ChooseBladeDialog room = OpenBladeRoom(game);
                game.Frames(40);
                room.ModifyBlade();
                game.Frames(40);
                room.NextBottom();
                game.Frames(40);
                Assert.NotEqual(driver, BladeRoomModel.Instance.CurrentBlade.bottom.name);
                // Cancel is given 60 frames, more than the other steps, before the model and save
                // are checked.
                room.Cancel();
                game.Frames(60);

                // After Cancel the room is back at choose blade, and both the model and slot 0
                // show the driver from before the edit.
                Assert.Equal(BladeRoomModel.STATE_CHOOSE_BLADE, BladeRoomModel.Instance.State);
                Assert.Equal(driver, BladeRoomModel.Instance.CurrentBlade.bottom.name);
                Assert.Equal(driver, save.GetBladeSlot(0).mBottom.ObjectName);
            }
        }

        [Fact]
        public void ABladeThatWasNotScannedHasNoAvatarTrack()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(0);
                // A fresh slot starts unscanned, which is the case under test.
                Assert.False(slot.mWasScanned);
                ChooseBladeDialog room = OpenBladeRoom(game);
                room.AvatarTrack();
                game.Frames(2);

                AvatarTrackDialog track = game.Dialog<AvatarTrackDialog>("AvatarTrackDialog");
                // For an unscanned blade the dialog shows unavailablePanel instead of
                // newTrackPanel, and the slot's track is not started.
                Assert.True(track.transform.Find("unavailablePanel").gameObject.activeSelf);
                Assert.False(track.transform.Find("newTrackPanel").gameObject.activeSelf);
                Assert.False(slot.mTrackActive);
            }
        }

        [Fact]
        public void AfterTheTutorialBattleTheRoomShowsContinueOnceAndKeepsTheCurrentBlade()
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // The welcome tutorial's pages lead into the tutorial battle.
                game.Dialog<IntroDialog>("Intro").OnBeyLockerClick();
                // Each tutorial page is advanced as it appears, for up to 300 frames, until the
                // tutorial battle reaches LAUNCH.
                Assert.True(game.RunUntil(() =>
                {
                    ChooseBladeTutorialDialog tutorial = game.Dialog<ChooseBladeTutorialDialog>("ChooseBladeTutorialDialog");
                    if (tutorial != null && tutorial.gameObject.activeSelf) tutorial.NextTutorialPage();
                    return game.StateType == BaseState.StateType.LAUNCH;
                }, 300));
                // FightTutorialRound plays the prompted first round. FightMatch then waits for the
                // next LAUNCH and fights the rest of the match.
                BattleDriver.FightTutorialRound(game);
                BattleDriver.FightMatch(game);
                MatchResultsDialog results = null;
                Assert.True(game.RunUntil(() => (results = game.Dialog<MatchResultsDialog>("MatchResultsDialog")) != null, 1000));
                // Level-up screens are dismissed but not counted, because this test only needs to
                // get past the results.
                Assert.True(game.RunUntil(() =>
                {
                    if (results.levelUpScreen.IsOpen) results.levelUpScreen.OnContinueClick();
                    return results.resultsScreen.IsComplete;
                }, 1000));
                results.Continue();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 100));
                game.Frames(2);

                // Back in the room the tutorial's Continue page closes it for good.
                game.Dialog<ChooseBladeTutorialDialog>("ChooseBladeTutorialDialog").NextTutorialPage();
                // The Continue page must record the ContinueAfterBattle tutorial flag in the save.
                Assert.True(save.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle));
                game.State.NextState(BaseState.StateType.INTRO, -1);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO, 100));

                // A second blade chosen elsewhere stays the current blade through a visit.
                OwnSecondBlade();
                // The second blade is made current from outside the room before the visit.
                save.CurrentBlade = 1;
                game.Dialog<IntroDialog>("Intro").OnBeyLockerClick();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 100));
                game.Frames(2);
                // On this visit the tutorial dialog no longer appears, and the room opens on slot
                // index 1.
                Assert.Null(game.Dialog<ChooseBladeTutorialDialog>("ChooseBladeTutorialDialog"));
                Assert.Equal(1, ((ChooseBladesState)game.State).GetCurrentBladeSlotIndex());
                game.State.NextState(BaseState.StateType.INTRO, -1);
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO, 100));
                // Leaving the room keeps CurrentBlade at 1.
                Assert.Equal(1, save.CurrentBlade);
            }
        }
    }
}
