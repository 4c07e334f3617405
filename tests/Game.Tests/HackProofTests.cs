using System.Security;
using Xunit;

public class HackProofTests
{
	[Fact]
	public void ValuesKeepTheirValueAndDetectAChangeBehindTheirBack()
	{
		var coins = new HackProofInt(120, "HackProofTests");
		var flag = new HackProofBool(true, "HackProofTests");
		coins.Set(coins.Get() + 5);
		Assert.Equal(125, coins.Get());
		Assert.True(flag.Get());

		coins.Set(999999, false);
		Assert.Throws<SecurityException>(() => flag.Get());
	}

	[Fact]
	public void MinMaxIntClampsWhatIsAdded()
	{
		var stamina = new HackProofMinMaxInt(0, 10, 8, "HackProofClamp");
		Assert.Equal(2, stamina.Add(5));
		Assert.Equal(10, stamina.Get());
		Assert.Equal(-10, stamina.Add(-30));
	}
}
