/*
 * Builds GGException objects whose messages start with the error code in brackets. The message
 * text comes from one of two places: GGErrorRepository's entry for the code, tagged with the
 * source type, or a text from the caller or a wrapped exception. Optional arguments are filled in
 * with string.Format.
 */
using System;
using System.Text;

namespace BrataRen.Framework.Core {
	public static class GGExceptionHelper {
		public static GGException CreateException(int i_errorCode, Type i_source, string[] i_args = null)
			=> new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_source, i_args), null);

		public static GGException CreateException(int i_errorCode, Exception i_exception, string[] i_args = null)
			=> new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_exception.Message, i_args), i_exception);

		public static GGException CreateException(int i_errorCode, string i_message, string[] i_args = null)
			=> new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_message, i_args), null);

		/// <summary>
		/// Example: code 5 with repository text "Bad {0}", source N.Foo and args {"id"} gives "[5]
		/// Bad id [source:N.Foo]". If the code has no entry, the result is "[5]
		/// [message_not_defined]" and the args are dropped.
		/// </summary>
		public static string CreateErrorMessage(int i_errorCode, Type i_source, string[] i_args = null) {
			string msg = GGErrorRepository.GetErrorMessage(i_errorCode);
			if(!string.IsNullOrEmpty(msg)) {
				StringBuilder sb = new StringBuilder();
				sb.Append("[").Append(i_errorCode).Append("] ");
				sb.Append(msg);
				sb.Append((i_source != null) ? " [source:" + i_source.FullName + "]" : " [source:undefined_source]");

				string preparedMessage = sb.ToString();

				if(i_args != null && i_args.Length > 0) {
					preparedMessage = string.Format(preparedMessage, i_args);
				}

				return preparedMessage;
			}

			return "[" + i_errorCode + "] [message_not_defined]";
		}

		/// <summary>
		/// Args are formatted into a non-empty message, and mismatched braces there throw
		/// FormatException. With an empty message they are listed instead: code 7 with {"a","b"}
		/// gives "[7]  [message_not_defined] [args:a, b]".
		/// </summary>
		public static string CreateErrorMessage(int i_errorCode, string i_message, string[] i_args = null) {
			StringBuilder sb = new StringBuilder();
			sb.Append("[" + i_errorCode + "] ");
			sb.Append((!string.IsNullOrEmpty(i_message)) ? ((i_args != null) ? string.Format(i_message, i_args) : i_message) : " [message_not_defined] " + getArgsStr(i_args));

			return sb.ToString();
		}

		static string getArgsStr(string[] i_args) {
			string result = string.Empty;

			if(i_args != null && i_args.Length > 0) {
				result = "[args:";
				for(int i = 0; i < i_args.Length; i++) {
					result += i_args[i];

					if(i < (i_args.Length - 1)) {
						result += ", ";
					}
				}

				result += "]";
			}

			return result;
		}
	}
}
