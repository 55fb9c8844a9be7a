/*
 * Drives the game through its settings dialog and checks what survives a restart. Most tests run
 * one GameRun, act on its dialogs, then open a second GameRun on the first run's DataPath so saved
 * state is reloaded from disk. The restore test instead starts its last run without a path, as a
 * new device, and relies on the shared test server holding the save. OpenSettings reaches the
 * settings dialog from the intro, and PickName works the name rollers of the restore panel.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Five frames let the intro come up before its settings button is pressed, and one more
        /// frame lets the settings dialog open before it is looked up.
        /// </summary>
        static SettingsDialog OpenSettings(GameRun game)
        {
            game.Frames(5);
            game.Dialog<IntroDialog>("Intro").OnSettingsButtonClick();
            game.Frames(1);
            return game.Dialog<SettingsDialog>("SettingsDialog");
        }

        [Fact]
        public void SoundMusicAndNotificationSwitchesAreKeptForTheNextStart()
        {
            string data;
            using (GameRun game = new GameRun())
            {
                data = game.DataPath;
                SettingsDialog settings = OpenSettings(game);
                // Music starts on for a new player, so the click below turns it off and the music
                // volume must drop to zero.
                Assert.True(settings.MusicButton.IsOn);
                settings.MusicButton.OnPointerClick(null);
                settings.SFXButton.OnPointerClick(null);
                Assert.Equal(0f, AudioManager.Instance.GetVolume(AudioCue.CueType.Music));
                Assert.True(AmbientAudioManager.Instance.Mute);
                // The notification switch follows the device, which grants none here.
                settings.NotificationsButton.OnPointerClick(null);
                game.Frames(1);
                Assert.False(settings.NotificationsButton.IsOn);
                // Closing and then running five frames gives the game time to write the switches
                // before the run is disposed.
                settings.OnCloseButtonClick();
                game.Frames(5);
            }
            // Same data folder, so the saved switches are reloaded; UI volume is zero here because
            // sound effects were turned off in the first run.
            using (GameRun game = new GameRun(data))
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                Assert.False(save.MusicEnabled);
                Assert.False(save.SFXEnabled);
                Assert.False(save.PushNotificationsEnabled);
                Assert.Equal(0f, AudioManager.Instance.GetVolume(AudioCue.CueType.Music));
                Assert.Equal(0f, AudioManager.Instance.GetVolume(AudioCue.CueType.UI));
                SettingsDialog settings = OpenSettings(game);
                Assert.False(settings.MusicButton.IsOn);
                Assert.False(settings.SFXButton.IsOn);
                settings.MusicButton.OnPointerClick(null);
                Assert.Equal(1f, AudioManager.Instance.GetVolume(AudioCue.CueType.Music));
            }
        }

        [Fact]
        public void ClearingDataGivesANewPlayerButKeepsTheAgeGateLockout()
        {
            string data;
            using (GameRun game = new GameRun())
            {
                data = game.DataPath;
                ProfileTests.SetUpName(game);
                // The name, 500 extra points and an age gate lockout ending six hours from now are
                // all forced to disk by SavePlayerData(true) before the data is cleared.
                PlayerSaveDataManager.Instance.ModifyPoints(500);
                PlayerSaveDataManager.Instance.AgeGateLocked = true;
                PlayerSaveDataManager.Instance.AgeGateUnlockDate = System.DateTime.Now.AddHours(6);
                PlayerSaveDataManager.Instance.SavePlayerData(true);
                game.Frames(2);

                DialogManager.Instance.Show("SettingsDialog");
                SettingsDialog settings = game.Dialog<SettingsDialog>("SettingsDialog");
                settings.ClearData();
                settings.ClearDataPanel.OnConfirmClick();
                settings.OnCloseButtonClick();
                game.Frames(5);
                Assert.False(PlayerSaveDataManager.Instance.HasUserName());
            }
            using (GameRun game = new GameRun(data))
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                Assert.False(save.HasUserName());
                // After the restart the points are back to kStartingPoints, but the lockout set
                // before clearing is still on, and tapping the intro leads to profile setup as on
                // a first start.
                Assert.Equal(PlayerSaveDataManager.kStartingPoints, save.GetNumPoints());
                Assert.True(save.AgeGateLocked);
                game.Frames(5);
                game.Dialog<IntroDialog>("Intro").OnTapScreen();
                Assert.NotNull(game.Dialog<ProfileSetupDialog>("ProfileSetupDialog"));
            }
        }

        /// <summary>
        /// Three runs: the first makes a profile and reads its restore code, the second plays on
        /// that data until the server holds the new save, and the third starts with a new data
        /// folder and restores by name and code. With the right code, given in lower case, the
        /// played progress comes back; with a wrong one the player keeps the new-player defaults.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ProgressIsRestoredOnAnotherDeviceWithTheTransferCodeOnly(bool rightCode)
        {
            string name, code, data;
            int first, second, suffix, coins, blades, configurationId;
            using (GameRun game = new GameRun())
            {
                // The restore code as the profile screen shows it.
                PlayerProfileDialog profile = ProfileTests.SetUpName(game);
                code = profile.RestoreCodeText.text;
                data = game.DataPath;
                ProfileTests.FinishOnboarding(game, profile);
            }
            using (GameRun game = new GameRun(data))
            {
                // Play: part experience, then a blade bought in the store.
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // 100 experience on the current blade's top part is expected to lift it from level
                // 1 to level 2, which the last assertion checks after restoring.
                save.AddBladePartExp(save.GetBladeDescription(save.CurrentBlade).Top, 100);
                StoreDialog store = StoreTests.OpenStore(game, 5000);
                StoreProductController blade = StoreTests.Products(store).First(p => p.Panel.bladeConfiguration != null).Panel;
                configurationId = blade.bladeConfiguration.Id;
                StoreTests.Buy(game, store, blade);
                coins = save.GetNumPoints();
                blades = save.mBladeSlots.Count;
                string token = save.UserToken;
                // Until the server holds the save with the purchase.
                Assert.True(ProfileTests.AwaitServer(game, () =>
                {
                    string saved;
                    // The server state is shared with its request threads, so it is read under its
                    // lock; the stored save is Base64 of the binary save file, decoded to compare
                    // its PlayerData Points with the coins left after the purchase.
                    lock (GameRun.Server.State) saved = GameRun.Server.State.Users.Values.First(u => u.Token == token).SaveData;
                    return saved.Length > 0 && new SaveLoadManager.SaveLoadFile(new System.IO.BinaryReader(new System.IO.MemoryStream(System.Convert.FromBase64String(saved))))
                        .GetSaveLoadRecord("PlayerData", false).GetSaveLoadField("Points", false).Integer == coins;
                }));
                name = save.UserName;
                first = save.NameTumbler1;
                second = save.NameTumbler2;
                suffix = save.NameSuffix;
                Assert.False(string.IsNullOrEmpty(code));
            }
            using (GameRun game = new GameRun())
            {
                game.Frames(5);
                game.Dialog<IntroDialog>("Intro").OnTapScreen();
                ProfileSetupDialog setup = game.Dialog<ProfileSetupDialog>("ProfileSetupDialog");
                setup.OnRestoreClick();
                RestoreProgressPanel restore = setup.RestorePrompt;
                PickName(game, restore, FriendNameRolladex.NameEditType.FirstName, NameGeneratorUtility.FirstNameList[first]);
                PickName(game, restore, FriendNameRolladex.NameEditType.SecondName, NameGeneratorUtility.SecondNameList[second]);
                restore.BeymasterIDInput.text = suffix.ToString();
                restore.RestoreCodeInput.text = rightCode ? code.ToLowerInvariant() : "WRONG1";
                restore.OnRestoreCodeInputText();
                restore.OnConfirmClick();
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                PromptController shown = rightCode ? setup.RestoreSuccessPrompt : setup.CodeInvalidPrompt;
                Assert.True(ProfileTests.AwaitServer(game, () => shown.gameObject.activeSelf));
                Assert.Equal(rightCode ? name : string.Empty, save.UserName);
                Assert.Equal(rightCode ? coins : PlayerSaveDataManager.kStartingPoints, save.GetNumPoints());
                Assert.Equal(rightCode ? blades : 1, save.mBladeSlots.Count);
                Assert.Equal(rightCode, save.IsConfigurationUnlocked(configurationId));
                Assert.Equal(rightCode ? 2 : 1, save.GetBladePartLevel(save.GetBladeDescription(0).Top));
            }
        }

        /// <summary>
        /// Opens the first or second name roller, scrolls it to the word and selects it. The
        /// position assumes the roller lists names sorted by the current culture with the first at
        /// the top: 1 minus index over (count - 1), so with 5 names index 0 gives 1, index 2 gives
        /// 0.5 and index 4 gives 0. One frame lets the roller settle there before Select.
        /// </summary>
        static void PickName(GameRun game, RestoreProgressPanel restore, FriendNameRolladex.NameEditType which, string word)
        {
            if (which == FriendNameRolladex.NameEditType.FirstName) restore.OnFirstNameClick(); else restore.OnSecondNameClick();
            var sorted = (which == FriendNameRolladex.NameEditType.FirstName ? NameGeneratorUtility.FirstNameList : NameGeneratorUtility.SecondNameList)
                .OrderBy(n => n, System.StringComparer.CurrentCulture).ToList();
            restore.Rolladex.Scroll.verticalNormalizedPosition = 1f - sorted.IndexOf(word) / (float)(sorted.Count - 1);
            game.Frames(1);
            restore.Rolladex.Select();
        }
    }
}
