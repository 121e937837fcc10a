using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public static class TT_ListExtension
	{
		// by index, so func may add to the list while it runs
		public static void RunFuncOnAll<T>(this IList<T> list, Action<T> func)
		{
			for (int i = 0; i < list.Count; i++)
			{
				func(list[i]);
			}
		}

		public static void RunFuncOnIndex<T>(this IList<T> list, int index, Action<T> func)
		{
			if (list.IndexInRange(index))
			{
				func(list[index]);
			}
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}

		public static bool IndexInRange<T>(this IList<T> list, int index)
		{
			return index >= 0 && index < list.Count;
		}

		public static T ClampedElement<T>(this IList<T> list, int index)
		{
			return list[Mathf.Clamp(index, 0, list.Count - 1)];
		}

		public static T LastElement<T>(this IList<T> list)
		{
			return list[list.Count - 1];
		}

		public static int RandomIndex<T>(this IList<T> list)
		{
			return UnityEngine.Random.Range(0, list.Count);
		}

		public static T RandElement<T>(this IList<T> list)
		{
			return list[list.RandomIndex()];
		}

		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}

		public static bool ContainsValue<T>(this IList<T> list, T value)
		{
			return list.IndexOf(value) >= 0;
		}

		// index picked at random, each index weighted by its value
		public static int Weights(this IList<int> weights)
		{
			return Utils.Array.Weights(weights);
		}

		public static T Dequeue<T>(this List<T> list)
		{
			T first = list[0];
			list.RemoveAt(0);
			return first;
		}

		public static void SetDefault<T>(this IList<T> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i] = default(T);
			}
		}

		public static void FillToCapacity<T>(this List<T> list)
		{
			while (list.Count < list.Capacity)
			{
				list.Add(default(T));
			}
		}
	}
}
