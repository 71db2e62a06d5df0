/*
 * Checks BigNumber arithmetic and comparisons, its three-digit text with unit suffixes, and how a
 * keyed instance saves its value to PlayerPrefs and reloads it.
 */
using Xunit;

public class BigNumberTests : GameTest
{
    [Fact]
    public void ArithmeticAndComparison()
    {
        BigNumber a = new BigNumber(10);
        BigNumber sum = a + new BigNumber(5) * 2f;

        Assert.Equal(10, a.Number);
        Assert.Equal(20, sum.Number);
        a.Add(sum);
        a.Minus(new BigNumber(4));
        Assert.Equal(26, a.ToDouble());
        Assert.True(a > sum && sum < a && a >= 26 && a <= 26L);
        // Dividing by a default BigNumber, which is zero, yields 0 here.
        Assert.Equal(0, (a / new BigNumber()).Number);
    }

    [Fact]
    public void TablePairIsNumTimesAThousandPerUnit()
    {
        BigNumber n = new BigNumber();
        // A table pair means the number times 1000 per unit. So 1.15 with unit 2 gives 1.15 ×
        // 1000² = 1,150,000, shown as "1.15M".
        n.SetNumber(1.15f, 2);

        Assert.Equal(1150000, n.Number, 6);
        Assert.Equal("1.15M", n.To3LengthString());
    }

    [Theory]
    [InlineData(5, "5")]
    [InlineData(0.5, "0.5")]
    [InlineData(12345, "12.3K")]
    [InlineData(999999, "1M")]
    [InlineData(-2500, "-2.5K")]
    [InlineData(3e15, "3aa")]
    public void FormatsThreeDigitsWithUnit(double value, string text)
    {
        Assert.Equal(text, new BigNumber(value).To3LengthString());
    }

    [Fact]
    public void KeyedNumberSavesAndReloads()
    {
        BigNumber coins = new BigNumber("Coins", 20);
        Assert.Equal(20, coins.Number);

        coins.Add(new BigNumber(5));

        // A second instance with the same key reads the saved 25 and ignores its default of 20. A
        // key that was never saved uses its default.
        Assert.Equal(25, new BigNumber("Coins", 20).Number);
        Assert.Equal(7, new BigNumber("Other", 7).Number);
    }
}
