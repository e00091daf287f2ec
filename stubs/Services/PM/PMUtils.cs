// Stand-in for the PM ad SDK's utilities: its logger, random strings, an RSA SHA-256 signature
// check and the device facts, read from the engine stand-in's Screen and SystemInfo.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PM.Utils
{
	public static class PMLogger
	{
		public static bool DEBUG = false;

		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}

	public static class PMUtils
	{
		private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		public static string RandomString(int length)
		{
			var builder = new StringBuilder(length);
			for (int i = 0; i < length; i++)
			{
				builder.Append(Characters[RandomNumberGenerator.GetInt32(Characters.Length)]);
			}
			return builder.ToString();
		}
	}

	public static class PMSecurityUtils
	{
		/// <summary>
		/// Checks a PKCS#1 SHA-256 signature; the key is the base64 of an X.509 public key. A
		/// malformed key or signature gives false.
		/// </summary>
		public static bool VerifyRSADataWithSHA256(byte[] data, byte[] signature, string publicKey)
		{
			try
			{
				using (RSA rsa = RSA.Create())
				{
					rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
					return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				}
			}
			catch (Exception e) when (e is FormatException || e is CryptographicException)
			{
				return false;
			}
		}
	}

	public static class PMNativeUtils
	{
		private const float TabletDiagonalInches = 7f;

		public static bool IsTablet()
		{
			return Math.Sqrt((double)Screen.width * Screen.width + (double)Screen.height * Screen.height) / Screen.dpi >= TabletDiagonalInches;
		}

		/// <summary>
		/// The major and minor version from SystemInfo.operatingSystem, e.g. 8.1 for "Android OS
		/// 8.1.0 / API-27"; 0 when it has none.
		/// </summary>
		public static float GetOSVersion()
		{
			Match match = Regex.Match(SystemInfo.operatingSystem, @"(\d+)(\.\d+)?");
			return match.Success ? float.Parse(match.Value, System.Globalization.CultureInfo.InvariantCulture) : 0f;
		}
	}
}
