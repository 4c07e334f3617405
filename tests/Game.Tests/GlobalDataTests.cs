using Xunit;

public class GlobalDataTests
{
	[Fact]
	public void SavedMoneyComesBackOnTheNextStartAndStaysWithinItsLimit()
	{
		string dataDir;
		using (var run = new GameRun("Empty"))
		{
			dataDir = run.DataDir;
			var data = GlobalData.Get();
			data.addMoney(int.MaxValue);
			data.addMoney(int.MaxValue);
			Assert.Equal(data.MONEY_MAX, data.money);
			data.addMoney(-5);
			data.GameDataSave();
		}
		using (new GameRun("Empty", dataDir))
			Assert.Equal(GlobalData.Get().MONEY_MAX - 5, GlobalData.Get().money);
	}
}
