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
}
