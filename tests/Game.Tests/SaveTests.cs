/*
 * Checks saving at two levels. In the whole-game round trip, one GameRun changes progress and a
 * second GameRun on the same data path must read it back; the SaveLoadManager file format is also
 * checked directly through in-memory streams. The round trip relies on closing the settings dialog
 * to get the save written. The format test checks that an unwritten field does not spoil reading
 * the fields after it, and the last test checks that a zero-byte save file leads to a new player.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ProgressIsReadBackOnTheNextStart()
        {
            string data;
            int coins, slotIndex, arena, level;
            BladeConfiguration second;
            using (GameRun game = new GameRun())
            {
                data = game.DataPath;
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                save.ModifyPoints(250);
                coins = save.GetNumPoints();
                // A second blade (as a scan gives it), a part levelled up, an arena, the music off.
                second = BladeManager.Instance.GetBladeConfigurations().First(c => !c.IsRC && !save.IsConfigurationUnlocked(c.Id));
                // The description copies the configuration's three part ids, and its Id is set to
                // the configuration's so the scan and unlock checks can match it.
                BladeDescription blade = new BladeDescription(second.GetTopPartId(), second.GetMiddlePartId(), second.GetBottomPartId(), 1, 1, 1);
                blade.Id = second.Id;
                // AddBlade returns the slot it used; that index becomes the current blade so the
                // test can check it survives the restart.
                slotIndex = save.AddBlade(blade, true).mIndex;
                save.CurrentBlade = slotIndex;
                // Adding the experience for level 3 must return more than zero. The level reached
                // is read back rather than assumed.
                Assert.True(save.AddBladePartExp(second.GetTopPartId(), PlayerSaveDataManager.GetExpAtLevel(3)) > 0);
                level = save.GetBladePartLevel(second.GetTopPartId());
                // A still-locked arena is chosen so that its unlock can be seen after the restart.
                arena = ArenaManager.Instance.GetArenaDescs().First(a => !save.IsArenaUnlocked(a.Id)).Id;
                save.UnlockArena(arena);
                // Closing the settings asks for a save, which SaveLoadManager writes on its next frame.
                game.Frames(5);
                game.Dialog<IntroDialog>("Intro").OnSettingsButtonClick();
                SettingsDialog settings = game.Dialog<SettingsDialog>("SettingsDialog");
                settings.MusicButton.OnPointerClick(null);
                settings.OnCloseButtonClick();
                game.Frames(2);
            }
            // The second run uses the same data directory, so every value recorded above must come
            // back from disk.
            using (GameRun game = new GameRun(data))
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                Assert.Equal(coins, save.GetNumPoints());
                Assert.True(save.IsConfigurationUnlocked(second.Id));
                Assert.True(save.HasBladeBeenScanned(second, second.Id));
                Assert.Equal(slotIndex, save.CurrentBlade);
                Assert.Equal(second.Id, save.GetBladeDescription(save.CurrentBlade).Id);
                Assert.Equal(level, save.GetBladePartLevel(second.GetTopPartId()));
                Assert.True(save.IsArenaUnlocked(arena));
                Assert.False(save.MusicEnabled);
            }
        }

        [Fact]
        public void AFieldAskedForButNeverSetLeavesTheFieldsAfterItReadable()
        {
            SaveLoadManager.SaveLoadFile file = new SaveLoadManager.SaveLoadFile();
            // Passing true creates the record and the field. The field is never written, so
            // reading it gives null.
            SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Tournament", true);
            // A field made by asking for it, with nothing written to it.
            Assert.Null(record.GetSaveLoadField("PlayerBlade", true).BeginStreamRead());
            record.SetField("Points", 42);
            file.GetSaveLoadRecord("Player", true).SetField("Level", 7);
            MemoryStream stream = new MemoryStream();
            // The file is saved to memory and loaded from a copy of those bytes, so the reader
            // sees only what Save wrote.
            file.Save(new BinaryWriter(stream));

            SaveLoadManager.SaveLoadFile read = new SaveLoadManager.SaveLoadFile(new BinaryReader(new MemoryStream(stream.ToArray())));
            // Points comes after the empty field in the same record, and Level is in a later
            // record; both must read back correctly.
            Assert.Equal(42, read.GetSaveLoadRecord("Tournament", false).GetSaveLoadField("Points", false).Integer);
            Assert.Equal(7, read.GetSaveLoadRecord("Player", false).GetSaveLoadField("Level", false).Integer);
        }

        [Fact]
        public void AnEmptySaveFileStartsANewPlayer()
        {
            // A new GUID-named temporary directory for each run keeps this file apart from other
            // tests' data.
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "GameSave"));
            File.WriteAllBytes(Path.Combine(data, "GameSave", "Save01.rbd"), new byte[0]);
            using (GameRun game = new GameRun(data))
            {
                PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
                // The empty file is treated as no save: starting points, no user name, and a blade
                // description present for the current blade.
                Assert.Equal(PlayerSaveDataManager.kStartingPoints, save.GetNumPoints());
                Assert.False(save.HasUserName());
                Assert.NotNull(save.GetBladeDescription(save.CurrentBlade));
            }
        }
    }
}
