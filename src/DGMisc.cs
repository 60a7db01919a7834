/*
 * Small helpers: shuffling a list in place with the engine's Random, and UTF-8 Base64 encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class DGMisc
{
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	public static List<T> ShuffleList<T>(List<T> list)
	{
		Shuffle(list);
		return list;
	}

	public static string EncodeBase64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}
}
