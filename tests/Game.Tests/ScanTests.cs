/*
 * Tests the scanner by putting images in front of its camera. ShowToCamera writes pixels as a PNG
 * in the game's data path and points the GAME_WEBCAM_IMAGE environment variable at it, and
 * ShowMarkerOf draws the marker from the game's ArUco dictionary for a given item id. OpenScanner
 * goes from the intro to the scan state. The tests check what the scanner shows and unlocks for
 * blade, arena, launcher and accessory markers, for a blade already owned, and for a marker or QR
 * code that matches nothing.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Game.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// Every image is 640 by 480, and ShowToCamera needs exactly Width times Height pixels.
        /// </summary>
        const int Width = 640, Height = 480;

        // The stand-in camera's frames: an image file written from pixels (rows bottom to top).
        static void ShowToCamera(GameRun game, Color32[] pixels)
        {
            Texture2D image = new Texture2D(Width, Height);
            image.SetPixels32(pixels);
            string path = Path.Combine(game.DataPath, "camera.png");
            // The file is written before the variable is set, so the variable never points at a
            // missing image. The variable is process-wide and stays set for later tests in the
            // same process until it is replaced.
            File.WriteAllBytes(path, image.EncodeToPNG());
            Environment.SetEnvironmentVariable("GAME_WEBCAM_IMAGE", path);
        }

        // A printed marker of the game's dictionary (black border, white cells for 1) of 72 px, in
        // the middle of a white frame. The scanner reads marker id + 1 as the item id.
        static void ShowMarkerOf(GameRun game, int itemId)
        {
            // Item 2 draws dictionary marker 1.
            byte[,] bits = ArUcoDictionary.Create().GetMarkerBits(itemId - 1);
            const int cell = 12;
            // The marker is the bit grid plus a one-cell border on each side, 12 px per cell. For
            // a 72 px marker that is 6 cells, so left = (640 - 72) / 2 = 284 and top = (480 - 72)
            // / 2 = 204.
            int cells = bits.GetLength(0) + 2;
            int left = (Width - cells * cell) / 2, top = (Height - cells * cell) / 2;
            Color32[] pixels = new Color32[Width * Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Offsets can be negative here, and C# integer division truncates toward zero.
                    // Pixels just left of or above the marker therefore get col or row 0, which is
                    // why inMarker also checks x >= left and y >= top.
                    int col = (x - left) / cell, row = (y - top) / cell;
                    bool inMarker = x >= left && y >= top && col < cells && row < cells;
                    bool inBits = inMarker && row >= 1 && col >= 1 && row <= cells - 2 && col <= cells - 2;
                    // Outside the marker is white and the border ring is black; a cell inside is
                    // white only where its bit is non-zero.
                    byte v = !inMarker || (inBits && bits[row - 1, col - 1] != 0) ? (byte)255 : (byte)0;
                    // y counts from the top of the picture, but texture rows run from the bottom,
                    // so row y is stored at row Height - 1 - y.
                    pixels[(Height - 1 - y) * Width + x] = new Color32(v, v, v, 255);
                }
            }
            ShowToCamera(game, pixels);
        }

        static ScanBladeDialog OpenScanner(GameRun game)
        {
            game.Dialog<IntroDialog>("Intro").OnScanClick();
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.SCAN));
            return game.Dialog<ScanBladeDialog>("ScanBladeDialog");
        }

        [Fact]
        public void ScanningABladeMarkerUnlocksTheBladeAndItsDemoBattleEndsInTheUnlockDialog()
        {
            using (GameRun game = new GameRun())
            {
                BladeConfiguration blade = BladeManager.Instance.GetBladeConfiguration(2);
                Assert.False(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(2));
                ShowMarkerOf(game, 2);
                ScanBladeDialog scanner = OpenScanner(game);

                Assert.True(game.RunUntil(() => scanner.foundUI.activeSelf, 100));
                // The found panel shows the blade's layer part name in capitals.
                Assert.Equal(blade.Layer.PartName.ToUpper(), scanner.layerText.text);
                scanner.Continue();
                game.Frames(10);

                // After Continue the blade is unlocked and recorded as scanned, and the game goes
                // straight into its battle.
                Assert.True(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(2));
                Assert.True(PlayerSaveDataManager.Instance.HasBladeBeenScanned(blade, 2));
                Assert.Equal(BaseState.StateType.BATTLE, game.StateType);

                // Nothing in the battle is driven; the test only waits for the
                // ScanArenaUnlockDialog key to appear among the active dialogs.
                Assert.True(game.RunUntil(() => DialogManager.Instance.mActiveDialogs.ContainsKey("ScanArenaUnlockDialog"), 3000));
                game.Dialog<ScanUnlockDialog>("ScanArenaUnlockDialog").Continue();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
                Assert.False(DialogManager.Instance.mActiveDialogs.ContainsKey("ScanArenaUnlockDialog"));
            }
        }

        [Theory]
        [InlineData(12, BaseState.StateType.LAUNCH)] // the Rail arena
        [InlineData(22, BaseState.StateType.LAUNCH)] // the power launcher
        [InlineData(31, BaseState.StateType.INTRO)]  // the grip accessory, with its coin reward
        public void ScanningAnArenaLauncherOrAccessoryMarkerUnlocksIt(int id, BaseState.StateType then)
        {
            using (GameRun game = new GameRun())
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // Each id has its own check: the arena must be unlocked, the launcher unlocked and
                // made current, and the accessory unlocked. The cast on the last branch gives the
                // nested conditional a delegate type for its lambdas.
                Func<bool> unlocked = id == 12 ? () => save.IsArenaUnlocked(id)
                    : id == 22 ? () => save.IsLauncherUnlocked(id) && save.GetCurrentLauncher() == id
                    : (Func<bool>)(() => save.IsAccessoryUnlocked(id));
                // Only the accessory brings coins; for the other ids the expected total stays the
                // same.
                int reward = id == 31 ? AccessoryManager.Instance.GetAccessoryDescs(id).UnlockReward : 0;
                int coins = save.GetNumPoints();
                Assert.False(unlocked());
                ShowMarkerOf(game, id);
                ScanBladeDialog scanner = OpenScanner(game);

                Assert.True(game.RunUntil(() => scanner.foundUI.activeSelf, 100));
                scanner.Continue();
                game.Frames(10);
                // The accessory shows a reward prompt, which is dismissed before the final checks.
                if (id == 31)
                {
                    Assert.True(scanner.accessoryUnlockRewardPrompt.gameObject.activeSelf);
                    scanner.DismissAccessoryRewardPrompt();
                }

                Assert.True(unlocked());
                Assert.Equal(coins + reward, save.GetNumPoints());
                // The arena and launcher leave the game in LAUNCH and the accessory returns to
                // INTRO, as the InlineData states.
                Assert.Equal(then, game.StateType);
            }
        }

        [Fact]
        public void ABladeScannedBeforeIsRefusedWithAPopup()
        {
            using (GameRun game = new GameRun())
            {
                BladeConfiguration blade = BladeManager.Instance.GetBladeConfiguration(2);
                BladeDescription scanned = new BladeDescription(blade.GetTopPartId(), blade.GetMiddlePartId(), blade.GetBottomPartId(), 1, 1, 1);
                scanned.Id = 2;
                // Adding blade 2 with its Id set beforehand is what makes the scanner treat the
                // marker as already scanned.
                PlayerSaveDataManager.Instance.AddBlade(scanned, true);
                ShowMarkerOf(game, 2);
                ScanBladeDialog scanner = OpenScanner(game);

                Assert.True(game.RunUntil(() => scanner.alreadyScannedPopup.gameObject.activeSelf, 100));
                game.Frames(5);
                // After five more frames the found panel must still be hidden behind the popup.
                Assert.False(scanner.foundUI.activeSelf);
                scanner.DismissAlreadyScanned();
                scanner.Back();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
            }
        }

        [Fact]
        public void AMarkerOfNoItemOrAnUnknownQRCodeUnlocksNothing()
        {
            using (GameRun game = new GameRun())
            {
                // A marker for an id that is no item must show neither the found panel nor the
                // popup.
                ShowMarkerOf(game, 60);
                ScanBladeDialog scanner = OpenScanner(game);
                game.Frames(5);
                Assert.False(scanner.foundUI.activeSelf);
                Assert.False(scanner.alreadyScannedPopup.gameObject.activeSelf);

                // The QR image is generated at the camera size, so ShowToCamera gets exactly Width
                // times Height pixels.
                BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = Width, Height = Height } };
                ShowToCamera(game, writer.Write("https://example.com/?unknown_code=1"));
                // The short sleep inside the condition gives the camera reading real time between
                // frames.
                Assert.True(game.RunUntil(() => { Thread.Sleep(5); return scanner.alreadyScannedPopup.gameObject.activeSelf; }, 600));
                // An unrecognized code reuses the already-scanned popup with a different headline.
                Assert.Equal(Translator.Instance.Token("scan_unrecognized_qr_code"), scanner.alreadyScannedPopup.Headline.text);
                Assert.False(scanner.foundUI.activeSelf);
                scanner.Back();
                Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.INTRO));
            }
        }
    }
}
