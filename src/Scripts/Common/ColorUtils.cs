/*
 * Parses a hex colour such as "#FF8000" into r 255, g 128, b 0. Alpha comes from a fourth digit
 * pair when one is present and is 255 otherwise.
 */
using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    public static Color ToColor(string p_hex)
    {
        string hex = p_hex.TrimStart('#');
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
        return new Color32(r, g, b, a);
    }
}
