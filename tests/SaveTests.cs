/*
 * Round-trips SavedData through SaveDataStorageManager. The fixture points XDG_DATA_HOME at
 * SaveRoot, so the file is written to "Darkened Light - Save Data/save_data.xml" under it.
 * ClearData before LoadGame makes the asserted values come from the file.
 */
using System.IO;
using Xunit;

namespace cog.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        private readonly GameFixture game;

        public SaveTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void SavedDataRoundTripsThroughTheStorageContainer()
        {
            SaveDataStorageManager save = game.States.Save;
            game.FreshSave();
            Assert.True(save.Ready && save.CanSave);
            save.Data.LevelsUnlocked = 2;
            save.Data.PlayerXP = 340;
            save.Data.UnlockMedals[1] = true;
            save.SaveGame();

            Assert.True(save.FileExists());
            Assert.True(File.Exists(Path.Combine(game.SaveRoot, "Darkened Light - Save Data", "save_data.xml")));
            save.ClearData();
            save.LoadGame();
            Assert.Equal(2, save.Data.LevelsUnlocked);
            Assert.Equal(340, save.Data.PlayerXP);
            Assert.True(save.Data.UnlockMedals[1]);
        }

        [Fact]
        public void WithoutAFileLoadLeavesTheDataAlone()
        {
            SaveDataStorageManager save = game.States.Save;
            game.FreshSave();
            // With no file present, LoadGame keeps the very same Data object and the changes made
            // to it in memory.
            SavedData data = save.Data;
            data.PlayerXP = 7;
            Assert.False(save.FileExists());
            save.LoadGame();
            Assert.Same(data, save.Data);
            Assert.Equal(7, save.Data.PlayerXP);
        }
    }
}
