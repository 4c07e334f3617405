using System;

// ルームの動画広告の報酬。今日の視聴回数と上限 (room_movie_data) はサーバーの udata_update で来る
public static class RoomMovieReward
{
	public static void GetRoomMovieRewardData(Action<string> callback)
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_ROOM_MOVIE_DATA), null, callback);
	}

	// 見終わった報酬の希少なおでん: [{ "amount": 数 }]
	public static void GetRoomMovieReward(Action<string> callback)
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.USER_ROOM_MOVIE_REWARD), null, (json) => {
			JSONObject reward = new JSONObject(json)[0];
			if (reward.HasField("amount")) {
				GlobalData.Get().addOden(reward.GetFieldAsInt("amount"));
			}
			callback(json);
		});
	}
}
