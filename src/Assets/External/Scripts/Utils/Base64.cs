using System;
using System.Text;

// Base64 of UTF-8 text; the url-safe form uses '-' and '_' and drops the '=' padding
public static class Base64
{
	public static string encode(string inText, bool inUrlSafe = false)
	{
		return encodeByteArray(Encoding.UTF8.GetBytes(inText ?? string.Empty), inUrlSafe);
	}

	public static string encodeByteArray(byte[] inBytes, bool inUrlSafe = false)
	{
		string encoded = Convert.ToBase64String(inBytes ?? new byte[0]);
		return inUrlSafe ? encoded.TrimEnd('=').Replace('+', '-').Replace('/', '_') : encoded;
	}

	// accepts either form, with or without padding
	public static string decode(string inEncoded, bool inUrlSafe = false)
	{
		if (string.IsNullOrEmpty(inEncoded))
		{
			return string.Empty;
		}
		string standard = inEncoded.Trim().Replace('-', '+').Replace('_', '/').TrimEnd('=');
		standard = standard.PadRight(standard.Length + (4 - standard.Length % 4) % 4, '=');
		return Encoding.UTF8.GetString(Convert.FromBase64String(standard));
	}
}
