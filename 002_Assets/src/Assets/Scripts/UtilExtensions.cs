using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Utilの拡張メソッド版
/// </summary>
public static class UtilExtensions
{
	public static bool IsFlag(this uint baseFlag, uint flag)
	{
		return Util.IsFlag(baseFlag, flag);
	}

	/// <summary>
	/// 範囲がはみ出しても取れる分だけ返すGetRange
	/// </summary>
	public static List<T> SafeGetRange<T>(this List<T> list, int index, int count)
	{
		index = Mathf.Clamp(index, 0, list.Count);
		return list.GetRange(index, Mathf.Min(count, list.Count - index));
	}

	/// <summary>
	/// 無ければ付けて返すGetComponent
	/// </summary>
	public static T SafeGetComponent<T>(this GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		return (component != null) ? component : obj.AddComponent<T>();
	}

	/// <summary>
	/// 型の最小値か最大値か (上限なしの印)
	/// </summary>
	public static bool IsMinMaxValue(this uint value)
	{
		return value == uint.MinValue || value == uint.MaxValue;
	}

	/// <summary>
	/// 子のオブジェクトを全て破棄する
	/// </summary>
	public static void DestroyChildren(this Transform parent)
	{
		foreach (Transform child in parent) {
			Object.Destroy(child.gameObject);
		}
	}
}
