using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace GameDataEditor
{
public static class StringExtensions
{
	public static string Md5Sum ( this string strToEncrypt ) 
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		// Convert the hash bytes to a string (base 16)
		string hashString = "";

		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Convert.ToString gives a single digit for bytes below 16. The padding keeps every
			// byte at two characters, so the result is 32 lowercase hex characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}
	
	public static string UppercaseFirst(this string s)
    {
        // Check for empty string.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Return char and concat substring.
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }

	public static bool Contains(this string source, string substring, StringComparison comp)
	{
		// A null or empty source or substring counts as a match.
		if (string.IsNullOrEmpty(substring) || string.IsNullOrEmpty(source))
		{
			return true;
		}
		return source.IndexOf(substring, comp) >= 0;
	}
	
	/// <summary>
	/// Keeps the path after the first "Resources" folder and drops the extension.
	/// "Assets/Resources/Sprites/hero.png" gives "Sprites/hero". Without that folder, only the file
	/// name is returned.
	/// </summary>
	public static string StripAssetPath(this string source)
	{
		string resourcePath = string.Empty;
		var splitString = "Resources";
		var splitIndex = System.Array.IndexOf(source.Split('/'), splitString);
		if (splitIndex >= 0)
		{
			var parts = source.Split('/');
			resourcePath = string.Join("/", parts, splitIndex + 1, parts.Length - splitIndex - 2);
			// add slash if there is path before asset name
			if (!string.IsNullOrEmpty(resourcePath))
			{
				resourcePath += "/";
			}
		}
		// add asset name at the end (no ext)
		resourcePath += Path.GetFileNameWithoutExtension(source);
		return resourcePath;
	}
}
}
