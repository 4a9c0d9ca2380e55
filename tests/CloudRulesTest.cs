/*
 * Pins down CloudManager.Save. For keys saved with the third argument true, a number, date or flag
 * keeps the stored value when that value is ahead: greater, later or true. Save then returns
 * whatever is stored afterwards. Strings, and keys saved without that argument, are always
 * replaced. The last test checks that each type, down to ticks and the UTC kind, survives
 * SaveToDisk and a Restart.
 */
using System;
using Xunit;

public class CloudRulesTest : GameTest
{
    static CloudManager Cloud
    {
        get { return CloudManager.Instance; }
    }

    [Fact]
    public void SaveKeepsACloudValueThatIsAheadAndReturnsIt()
    {
        DateTime later = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        Cloud.Save(40, "test=number", true);
        Cloud.Save(later, "test=date", true);
        Cloud.Save(true, "test=flag", true);

        // 25 is below the stored 40, so 40 stays and comes back from Save.
        Assert.Equal(40, Cloud.Save(25, "test=number", true));
        // A date one day earlier than the stored one loses.
        Assert.Equal(later, Cloud.Save(later.AddDays(-1), "test=date", true));
        // False never replaces a stored true.
        Assert.True(Cloud.Save(false, "test=flag", true));
        Assert.Equal(40, Cloud.LoadInt("test=number", true));
        Assert.Equal(later, Cloud.LoadDateTime("test=date", DateTime.MinValue, true));
        Assert.True(Cloud.LoadBool("test=flag", true));

        // 41 is ahead of 40, so it replaces it.
        Assert.Equal(41, Cloud.Save(41, "test=number", true));
        Assert.Equal(41, Cloud.LoadInt("test=number", true));
    }

    [Fact]
    public void LocalValuesAndStringsAreAlwaysOverwritten()
    {
        // No third argument, so this value is local and not subject to the ahead rule.
        Cloud.Save(40, "test=local");
        Cloud.Save("b", "test=text", true);

        // The local value is overwritten even though 25 is below 40.
        Assert.Equal(25, Cloud.Save(25, "test=local"));
        // "a" replaces "b" although it sorts before it, so strings are not compared.
        Assert.Equal("a", Cloud.Save("a", "test=text", true));
        Assert.Equal(25, Cloud.LoadInt("test=local", false));
        Assert.Equal("a", Cloud.LoadString("test=text", true));
    }

    [Fact]
    public void ValuesSurviveSaveToDiskAndARestart()
    {
        // The added 1234567 ticks give a fraction of a second, so a round trip that kept only
        // whole seconds would fail the equality below.
        DateTime due = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc).AddTicks(1234567);
        string text = "a text";
        Cloud.Save(-7, "test=number", true);
        Cloud.Save(1.25f, "test=fraction", true);
        Cloud.Save(true, "test=flag", true);
        Cloud.Save(due, "test=date", true);
        Cloud.Save(text, "test=text", true);
        Cloud.SaveToDisk();

        Restart();

        Assert.Equal(-7, Cloud.LoadInt("test=number", true));
        Assert.Equal(1.25f, Cloud.LoadFloat("test=fraction", true));
        Assert.True(Cloud.LoadBool("test=flag", true));
        DateTime loaded = Cloud.LoadDateTime("test=date", DateTime.MinValue, true);
        Assert.Equal(due, loaded);
        // Equal dates are not enough: the loaded value must also still be marked Utc.
        Assert.Equal(DateTimeKind.Utc, loaded.Kind);
        Assert.Equal(text, Cloud.LoadString("test=text", true));
    }
}
