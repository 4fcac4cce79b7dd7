using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework.Core {
	public static class MD5Tool {
		/// <summary>
		/// The MD5 hash of the UTF-8 text, as 32 lower-case hex digits.
		/// </summary>
		public static string CalculateMD5Hash(string i_input) {
			byte[] hash;
			using(MD5 md5 = MD5.Create()) {
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(i_input ?? string.Empty));
			}
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach(byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
