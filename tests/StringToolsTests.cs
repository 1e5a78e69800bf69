/*
 * Sets StringTools.BadWords directly, then checks that Filter stars matches in any case and that
 * Validate fails text that holds a listed word or is held by one.
 */
namespace ZenlaLor.Tests;

public class StringToolsTests
{
    [Fact]
    public void FilterStarsListedWordsInAnyCaseKeepingTheLength()
    {
        StringTools.BadWords = ["darn", "a.b"];

        Assert.Equal("Oh **** it, ****!", StringTools.Filter("Oh DARN it, Darn!"));
        // A listed word is matched as text, not as a pattern.
        Assert.Equal("axb ***", StringTools.Filter("axb a.b"));
    }

    [Fact]
    public void ValidateRejectsTextHoldingOrHeldByAListedWord()
    {
        StringTools.BadWords = ["darn"];

        Assert.True(StringTools.Validate("hello"));
        Assert.False(StringTools.Validate("DarnIt"));
        // "ar" fails because it lies inside "darn".
        Assert.False(StringTools.Validate("ar"));
    }
}
