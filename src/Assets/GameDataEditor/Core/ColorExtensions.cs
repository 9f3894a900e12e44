/*
 * Converts colors to and from "#rrggbb" hex text and compares two Colors channel by channel with
 * the float NearlyEqual extension. Alpha is dropped on output and forced to 255 on input.
 */
using System.Globalization; 
using UnityEngine;

namespace GameDataEditor
{
public static class ColorExtensions
{
	public static string ToHexString(this Color32 color)
	{
		return string.Format("#{0}{1}{2}", color.r.ToString("x2"), color.g.ToString("x2"), color.b.ToString("x2"));
	}
	
	public static Color ToColor(this string hex)
	{
		return ToColor32(hex);
	}
	
	/// <summary>
	/// Null or empty input yields an all-zero Color32. "#ff8000" parses to (255, 128, 0, 255).
	/// Fewer than six hex digits after '#' is removed makes Substring throw.
	/// </summary>
	public static Color32 ToColor32(this string hex)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return new Color32();
		}
		hex = hex.Replace("#", string.Empty);
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}

	public static bool NearlyEqual(this Color variable, Color other)
	{
		return variable.r.NearlyEqual(other.r) 
			&& variable.g.NearlyEqual(other.g) 
			&& variable.b.NearlyEqual(other.b) 
			&& variable.a.NearlyEqual(other.a);
	}
}
}
