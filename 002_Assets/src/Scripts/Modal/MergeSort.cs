using System;
using System.Collections.Generic;

// 安定ソート (同じ値の要素は元の順のまま)
public static class MergeSort
{
	public static List<T> Sort<T>(List<T> list, Comparison<T> comparison)
	{
		if (list.Count <= 1) {
			return new List<T>(list);
		}
		int half = list.Count / 2;
		List<T> left = Sort(list.GetRange(0, half), comparison);
		List<T> right = Sort(list.GetRange(half, list.Count - half), comparison);
		List<T> result = new List<T>(list.Count);
		int l = 0, r = 0;
		while (l < left.Count && r < right.Count) {
			result.Add((comparison(left[l], right[r]) <= 0) ? left[l++] : right[r++]);
		}
		result.AddRange(left.GetRange(l, left.Count - l));
		result.AddRange(right.GetRange(r, right.Count - r));
		return result;
	}
}
