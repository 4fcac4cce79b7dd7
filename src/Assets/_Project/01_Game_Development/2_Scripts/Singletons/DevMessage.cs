using System;
using UnityEngine;

/// A developer message queued by GuiManager for the on-screen error log: the text, with the exception
/// and optionally the stack trace. Two messages are equal when their text is (so repeats are not queued twice).
public class DevMessage
{
    public readonly string Message;

    public DevMessage( string message, bool showTrace )
    {
        Message = showTrace ? message + "\n" + Environment.StackTrace : message;
    }

    public DevMessage( Exception e )
    {
        Message = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
    }

    public DevMessage( Exception e, string message )
    {
        Message = message + "\n" + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
    }

    public override bool Equals( object obj )
    {
        DevMessage other = obj as DevMessage;
        return other != null && other.Message == Message;
    }

    public override int GetHashCode()
    {
        return Message != null ? Message.GetHashCode() : 0;
    }
}
