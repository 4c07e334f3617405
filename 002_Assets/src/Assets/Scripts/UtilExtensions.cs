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
}
