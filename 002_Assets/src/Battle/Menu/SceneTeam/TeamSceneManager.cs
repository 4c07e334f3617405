using UnityEngine;

// 編成シーン (このコードには無い)。キャラ一覧の並び順の種類 (GlobalData.sort_id)
public class TeamSceneManager : MonoBehaviour
{
	public enum Sort
	{
		Default,
		Series,
		Rare,
		Level,
		Speed,
		Cost,
		Popularity,
		Attack,
		Hp,
		CharaGroup,
		Get,
	}
}
