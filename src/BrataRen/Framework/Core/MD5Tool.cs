/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as lowercase hex, each byte padded
 * to two digits, 32 characters in all.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace BrataRen.Framework.Core {
	public class MD5Tool {
		public static string CalculateMD5Hash(string input) {
			byte[] inputBytes = new UTF8Encoding().GetBytes(input);
			byte[] hash = new MD5CryptoServiceProvider().ComputeHash(inputBytes);

			string result = string.Empty;
			for(int i = 0; i < hash.Length; i++) {
				result += Convert.ToString(hash[i], 16).PadLeft(2, '0');
			}
			
			return result.PadLeft(32, '0');
		}
	}
}
