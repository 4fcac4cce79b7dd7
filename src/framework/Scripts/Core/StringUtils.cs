/*
 * Provides regex checks for ASCII letters, digits and underscore, and a GZip round trip for text.
 * CompressGZIP writes the UTF-8 byte count as a 4-byte prefix in machine byte order, followed by
 * the GZip data, all Base64-encoded. DecompressGZIP reads that prefix to size its buffer before
 * inflating.
 */
using System.Text.RegularExpressions;
using System.Text;
using System.IO.Compression;
using System;
using System.IO;

namespace BrataRen.Framework.Core {
	public static class StringUtils {
		/// <summary>
		/// The + in each pattern needs at least one character, so an empty string fails all three
		/// checks, and a null input makes Regex.IsMatch throw.
		/// </summary>
		public static bool IsAlpha(string i_input) => Regex.IsMatch(i_input, "^[a-zA-Z]+$");
		public static bool IsAlphaNumeric(string i_input) => Regex.IsMatch(i_input, "^[a-zA-Z0-9]+$");
		public static bool IsAlphaNumericWithUnderscore(string i_input) => Regex.IsMatch(i_input, "^[a-zA-Z0-9_]+$");

		public static string CompressGZIP(string text) {
			byte[] buffer = Encoding.UTF8.GetBytes(text);
			var memoryStream = new MemoryStream();
			// leaveOpen keeps memoryStream usable after the GZip stream is disposed, and that
			// disposal is what writes the final compressed block.
			using(var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true)) {
				gZipStream.Write(buffer, 0, buffer.Length);
			}

			memoryStream.Position = 0;

			byte[] gZipBuffer = new byte[memoryStream.Length];
			memoryStream.Read(gZipBuffer, 0, gZipBuffer.Length);

			var finalByteInfo = new byte[gZipBuffer.Length + 4];
			Buffer.BlockCopy(gZipBuffer, 0, finalByteInfo, 4, gZipBuffer.Length);
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, finalByteInfo, 0, 4);

			return Convert.ToBase64String(finalByteInfo);
		}

		public static string DecompressGZIP(string compressedText) {
			byte[] gZipBuffer = Convert.FromBase64String(compressedText);
			using(var memoryStream = new MemoryStream()) {
				int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
				memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

				var buffer = new byte[dataLength];

				memoryStream.Position = 0;
				using(var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress)) {
					int offset = 0;
					int read;
					// The loop reads until the buffer holds the prefixed length or the stream
					// ends. If the stream ends early, the unread bytes stay zero and decode as NUL
					// characters.
					while(offset < buffer.Length && (read = gZipStream.Read(buffer, offset, buffer.Length - offset)) > 0) {
						offset += read;
					}
				}

				return Encoding.UTF8.GetString(buffer);
			}
		}
	}
}
