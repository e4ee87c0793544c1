using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Extension methods the game calls on DateTime, List and string.
/// </summary>
public static class Extensions
{
	public static DateTime TruncDay(this DateTime time)
	{
		return new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, time.Kind);
	}

	public static DateTime TruncHour(this DateTime time)
	{
		return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0, time.Kind);
	}

	public static DateTime TruncSecond(this DateTime time)
	{
		return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
	}

	/// <summary>
	/// A new list of the same elements.
	/// </summary>
	public static List<T> Clone<T>(this List<T> list)
	{
		return new List<T>(list);
	}

	/// <summary>
	/// Removes and returns the first element; an empty list gives the default (null), which the
	/// callers test for.
	/// </summary>
	public static T Dequeue<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		T first = list[0];
		list.RemoveAt(0);
		return first;
	}

	public static bool isNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	/// <summary>
	/// Full-width letters, digits, symbols and spaces become their half-width forms.
	/// </summary>
	public static string ToNarrow(this string s)
	{
		var narrow = new StringBuilder(s.Length);
		foreach (char c in s)
		{
			if (c >= '\uFF01' && c <= '\uFF5E')
			{
				narrow.Append((char)(c - 0xFEE0));
			}
			else if (c == '\u3000')
			{
				narrow.Append(' ');
			}
			else
			{
				narrow.Append(c);
			}
		}
		return narrow.ToString();
	}

	/// <summary>
	/// The SDK keys are hidden in the source; no decoder is written here, so the text comes back
	/// unchanged.
	/// </summary>
	public static string xorFrom(this string s, string key)
	{
		return s;
	}
}
