/*
 * Checks that LevelLoader's JSON export of a LevelData reads back unchanged, and that every stage
 * file from level1 to MAX_LEVEL parses as either a boss stage or a five-row grid of seven columns.
 */
using System.Linq;
using Xunit;

public class LevelLoaderTests
{
    [Fact]
    public void ExportedLevelReadsBackWithBossFlagAndGrid()
    {
        var data = new LevelData { IsBoss = true, levels = new[] { new[] { 1, 0, 2 }, new[] { 3 } } };
        var back = LevelLoader.ParserDataFromJsonString<LevelData>(LevelLoader.ExportDataString(data));
        Assert.True(back.IsBoss);
        Assert.Equal(data.levels, back.levels);
    }

    [Fact]
    public void EveryStageFileHoldsAFiveBySevenGridOrABoss()
    {
        for (int n = 1; n <= SpawnerManager.MAX_LEVEL; n++)
        {
            var data = LevelLoader.ParserDataFromTxtFile<LevelData>("level" + n);
            // The level name is the failure message, so it points to the stage that broke.
            Assert.True(data.IsBoss || data.levels.Length == 5 && data.levels.All(row => row.Length == 7), "level" + n);
        }
    }
}
