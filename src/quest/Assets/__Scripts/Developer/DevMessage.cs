/*
 * Builds one display string for developer-facing errors from an optional exception, an optional
 * note and an optional stack trace. Instances compare equal by that string.
 */
using System;
using UnityEngine;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Developer
{
	internal class DevMessage
	{
		private string m_message = string.Empty;

		public DevMessage(string message)
		{
			BuildDisplayMessage(null, message, false);
		}

		public DevMessage(string message, bool showTrace)
		{
			BuildDisplayMessage(null, message, showTrace);
		}

		public DevMessage(Exception e)
		{
			BuildDisplayMessage(e, string.Empty, true);
		}

		public DevMessage(Exception e, string message)
		{
			BuildDisplayMessage(e, message, true);
		}

		public DevMessage(Exception e, string message, bool showTrace)
		{
			BuildDisplayMessage(e, message, showTrace);
		}

		public string Message
		{
			get
			{
				return m_message;
			}
		}

		/// <summary>
		/// With no exception, the note is used as it is. With an exception and an empty note, only
		/// the exception text is kept. Otherwise the exception text comes first, then a blank line,
		/// then the note. The trace is appended last with no separator added here.
		/// </summary>
		private void BuildDisplayMessage(Exception e, string message, bool showTrace)
		{
			if(e == null)
			{
				m_message = message;
			}
			else if(message == string.Empty)
			{
				m_message = e.Message;
			}
			else
			{
				m_message = "Exception: " + e.Message + "\n\n" + message;
			}

			if(showTrace)
			{
				m_message += Globals.GetStackTrace();
			}
		}

		public override bool Equals(object obj) 
		{
			var other = obj as DevMessage;
			if (other == null)
			{
				return false;
			}
			return m_message == other.Message;
		}

		// https://stackoverflow.com/questions/16280581/if-i-overload-the-equals-method-why-should-i-be-overloading-the-gethashcode
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
