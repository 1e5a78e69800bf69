namespace ZenlaLor.Tests;

public class LogTests
{
    [Fact]
    public void EachMessageShowsOnlyFromItsLevelUp()
    {
        var Out = new StringWriter();
        var Before = Console.Out;
        Console.SetOut(Out);
        try
        {
            Log.Level = LogLevel.Crazy;
            Log.Error("quiet");
            Log.Crazy("loud");
            Log.Level = LogLevel.Warn;
            Log.Info("hidden");
            Log.Warn("shown");
        }
        finally
        {
            Console.SetOut(Before);
        }

        Assert.DoesNotContain("quiet", Out.ToString());
        Assert.Contains("│ loud", Out.ToString());
        Assert.DoesNotContain("hidden", Out.ToString());
        Assert.Contains("│ shown", Out.ToString());
    }
}
