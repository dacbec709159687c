using System.Net;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Text helpers shared by the social parts (cloud scores) and Utils.
/// </summary>
public static class SocialUtil
{
	/// <summary>
	/// Turns HTML entities (&amp;amp;, &amp;#233;, ...) in names and titles from the server back
	/// into characters. Null stays null.
	/// </summary>
	public static string DecodeHtmlChars(string text)
	{
		return WebUtility.HtmlDecode(text);
	}

	/// <summary>
	/// MD5 of the UTF-8 text as 32 lowercase hex digits, the form the servers sign with.
	/// </summary>
	public static string Md5Sum(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
		StringBuilder sb = new StringBuilder();
		foreach (byte b in hash) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
