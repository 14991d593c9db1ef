// Stand-in for MD5Core (the portable RFC 1321 MD5): it hands on to System.Security.Cryptography.MD5.
using System;
using System.Security.Cryptography;

public static class MD5Core
{
	/// <summary>The MD5 of input as upper-case hex without dashes (32 characters), as PreHash compares with ID.txt.</summary>
	public static string GetHashString(byte[] input)
	{
		return BitConverter.ToString(MD5.HashData(input)).Replace("-", "");
	}
}
