/*
 * Captures console output while Log.Level is switched, to check that each message appears only
 * when the current level lets it through.
 */
namespace ZenlaLor.Tests;

public class LogTests
{
    [Fact]
    public void EachMessageShowsOnlyFromItsLevelUp()
    {
        var Out = ConsoleOutput.Of(() =>
        {
            Log.Level = LogLevel.Crazy;
            Log.Error("quiet");
            Log.Crazy("loud");
            Log.Level = LogLevel.Warn;
            Log.Info("hidden");
            Log.Warn("shown");
        });

        Assert.DoesNotContain("quiet", Out);
        Assert.Contains("│ loud", Out);
        Assert.DoesNotContain("hidden", Out);
        Assert.Contains("│ shown", Out);
    }
}
