/*
 * Tests first-run profile setup by driving its dialogs in the order a player meets them. SetUpName
 * goes from the intro through setup and the name generator to the profile dialog. AwaitServer
 * polls with a wall-clock limit while the server answers, and FinishOnboarding steps through the
 * rest of the onboarding and saves. One test changes icon, colour and region, checks that they are
 * saved, and reads the summary's QR code back with ZXing; another checks that Save is refused
 * after going back during onboarding.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Game.Tests
{
    public class ProfileTests
    {
        // A first start as the player meets it: tap the title, set up a profile, take the generated
        // name; the game registers the name and opens the player profile (the onboarding).
        internal static PlayerProfileDialog SetUpName(GameRun game)
        {
            game.Frames(5);
            game.Dialog<IntroDialog>("Intro").OnTapScreen();
            game.Dialog<ProfileSetupDialog>("ProfileSetupDialog").OnSetupClick();
            NameGeneratorDialog names = game.Dialog<NameGeneratorDialog>("NameGeneratorDialog");
            game.Frames(1);
            // The name is read after one frame, and the search includes inactive children.
            string shown = names.GetComponentInChildren<NameGeneratorName>(true).Name;
            names.SaveName();
            Assert.True(AwaitServer(game, () => game.Dialog<PlayerProfileDialog>("PlayerProfileDialog") != null));
            // The name shown, made unique by the server's number.
            Assert.Equal(shown + PlayerSaveDataManager.Instance.NameSuffix, PlayerSaveDataManager.Instance.UserName);
            return game.Dialog<PlayerProfileDialog>("PlayerProfileDialog");
        }

        // Runs frames until the condition holds, giving the server stand-in real time to answer.
        internal static bool AwaitServer(GameRun game, System.Func<bool> condition)
        {
            // The limit is measured in real time: once more than 10 s have passed, false is
            // returned however many frames have run. Each pass runs one frame and then sleeps 1
            // ms.
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 10) return false;
                game.Frames(1);
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        // The onboarding steps to the end, then Save.
        internal static void FinishOnboarding(GameRun game, PlayerProfileDialog profile)
        {
            // Four ContinueOnboarding calls are expected to reach the last onboarding step; if the
            // number of steps changes, this count must change with it.
            for (int i = 0; i < 4; i++)
            {
                profile.ContinueOnboarding();
            }
            profile.OnSaveClick();
            // A successful save ends in the CHOOSEBLADE state; two more frames then run.
            Assert.True(game.RunUntil(() => game.StateType == BaseState.StateType.CHOOSEBLADE, 300));
            game.Frames(2);
        }

        [Fact]
        public void TheProfileIsSetUpAndItsQrCodeNamesThePlayer()
        {
            using (GameRun game = new GameRun())
            {
                PlayerProfileDialog profile = SetUpName(game);
                Assert.Equal(BaseState.StateType.PLAYER_PROFILE, game.StateType);
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                Assert.True(save.HasUserName());
                Assert.True(save.NameSuffix >= 0, "the server stand-in registered the name");

                // Icon, colour and region as the player taps them.
                ProfileIconThumb thumb = profile.IconSelector.ScrollContainer.GetComponentsInChildren<ProfileIconThumb>(true)
                    .First(t => !t.IsLocked && t.Id != PlayerProfileModel.Instance.Icon);
                thumb.Button.OnPointerClick(null);
                ProfileColorPickerButton picker = profile.Profile.ColorPicker.Picker3;
                // Picker3 is used unless it already holds the current colour, in which case
                // Picker4 is used, for the same reason.
                if (picker.PickerColor == PlayerProfileModel.Instance.IconColor) picker = profile.Profile.ColorPicker.Picker4;
                picker.Button.OnPointerClick(null);
                ProfileRegion region = PlayerProfileModel.Instance.SelectedRegion;
                // Next must change the region; the new region is kept for the check after saving.
                profile.RegionSelect.Next();
                Assert.NotEqual(region, PlayerProfileModel.Instance.SelectedRegion);
                region = PlayerProfileModel.Instance.SelectedRegion;

                FinishOnboarding(game, profile);
                Assert.Equal(thumb.Id, save.ProfileIcon);
                Assert.Equal(picker.PickerColor, save.ProfileIconColor);
                Assert.Equal(region, save.ProfileRegion);

                // The summary's QR code gives the player's network name.
                DialogManager.Instance.Show("PlayerProfileSummaryDialog");
                PlayerProfileSummaryDialog summary = game.Dialog<PlayerProfileSummaryDialog>("PlayerProfileSummaryDialog");
                Assert.Equal(save.UserName, summary.BladerNameText.text);
                // The QR code carries the network name after a friend_code= prefix, while the name
                // text shows UserName.
                Assert.Equal("friend_code=" + save.NetworkUserName, Decode(summary.QRImage.sprite.texture));
            }
        }

        [Fact]
        public void SaveIsRefusedUntilTheOnboardingIsDoneAndBackDuringIt()
        {
            using (GameRun game = new GameRun())
            {
                PlayerProfileDialog profile = SetUpName(game);
                // Going back during onboarding and then pressing Save must leave the state on
                // PLAYER_PROFILE and ProfileIcon still at -1.
                profile.OnBackButtonClick();
                profile.OnSaveClick();
                game.Frames(30);
                Assert.Equal(BaseState.StateType.PLAYER_PROFILE, game.StateType);
                Assert.Equal(-1, PlayerSaveDataManager.Instance.ProfileIcon);
            }
        }

        /// <summary>
        /// Copies the texture's pixels into a packed 24-bit RGB buffer, three bytes per pixel with
        /// alpha dropped, so a 4x4 texture gives 48 bytes. ZXing then binarizes the buffer and
        /// reads it as a QR code; a failed read gives null.
        /// </summary>
        static string Decode(Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            byte[] rgb = new byte[pixels.Length * 3];
            for (int i = 0; i < pixels.Length; i++)
            {
                rgb[i * 3] = pixels[i].r;
                rgb[i * 3 + 1] = pixels[i].g;
                rgb[i * 3 + 2] = pixels[i].b;
            }
            LuminanceSource source = new RGBLuminanceSource(rgb, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGB24);
            Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)));
            return result == null ? null : result.Text;
        }
    }
}
