/*
 * Checks the coin and diamond balances kept by GameManager and saved through CloudManager. Spends
 * past the balance fail and change nothing, and owning KING doubles coin gains but not spends.
 */
using Xunit;

public class WalletRulesTest : GameTest
{
    /// <summary>
    /// It reads the saved value, so assertions see what was written to storage and not only memory.
    /// </summary>
    static int Saved(string key)
    {
        return CloudManager.Instance.LoadInt(key, true);
    }

    [Fact]
    public void SpendPastTheBalanceIsRefusedAndChangesNothing()
    {
        GameManager.Instance.ChangeCoins(30);
        GameManager.Instance.ChangeDiamonds(5);

        // Each spend is one past its balance: -31 against 30 coins, -6 against 5 diamonds.
        Assert.False(GameManager.Instance.ChangeCoins(-31));
        Assert.False(GameManager.Instance.ChangeDiamonds(-6));
        Assert.Equal(30, GameManager.Instance.GetCoins());
        Assert.Equal(30, Saved("game=coins"));
        Assert.Equal(5, Saved("game=diamonds"));

        // Spending exactly the balance is allowed and leaves zero.
        Assert.True(GameManager.Instance.ChangeCoins(-30));
        Assert.True(GameManager.Instance.ChangeDiamonds(-5));
        Assert.Equal(0, GameManager.Instance.GetCoins());
        Assert.Equal(0, Saved("game=diamonds"));
    }

    [Fact]
    public void CoinMultiplierCharacterDoublesCoinGainsButNotSpends()
    {
        GameManager.Instance.ChangeCoins(25);
        Assert.Equal(25, GameManager.Instance.GetCoins());

        GameManager.Instance.UnlockCharacter("KING");
        GameManager.Instance.ChangeCoins(25);
        // Once KING is owned, 25 + 25 * 2 = 75.
        Assert.Equal(75, GameManager.Instance.GetCoins());

        GameManager.Instance.ChangeCoins(-20);
        // 75 - 20 = 55, so spends are not doubled.
        Assert.Equal(55, GameManager.Instance.GetCoins());

        CloudManager.Instance.SaveToDisk();
        Restart();
        GameManager.Instance.ChangeCoins(5);
        // After the restart, 55 + 5 * 2 = 65, so the doubling comes back from saved data.
        Assert.Equal(65, GameManager.Instance.GetCoins());
    }
}
