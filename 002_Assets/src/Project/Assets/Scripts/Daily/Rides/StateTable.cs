namespace Rides
{
	// 共通のイベント番号. 各ステートマシンの EventState と同じ値を使う (Finished = 0, ConnectionError = 3).
	public enum StateTable
	{
		NORMAL = 0,
		FAILURE = 3,
	}
}
