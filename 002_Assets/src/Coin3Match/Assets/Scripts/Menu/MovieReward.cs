using System;

// マップの動画広告の報酬。今日の視聴回数と上限 (movie_reward_user_count, movie_reward_day_limit) と無償コインはサーバーの udata_update で来る
public static class MovieReward
{
	public static void GetMovieRewardData(Action<string> callback)
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.MOVIE_REWARD_DATA), null, callback);
	}

	// 見終わった報酬のコイン: { "amount": 数 }
	public static void GetMovieReward(Action<string> callback)
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.MOVIE_REWARD), null, callback);
	}
}
