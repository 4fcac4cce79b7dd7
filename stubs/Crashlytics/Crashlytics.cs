// Stand-in for Fabric.Crashlytics (crash reporting): nothing is sent. Logs, keys and the recorded exceptions are
// written to the console (not through Debug.Log, whose handlers may themselves call Crashlytics); keys and
// exceptions are also kept here for a run to read.
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public class RecordedException { public string Name; public string Reason; public string StackTrace; }

        public static readonly Dictionary<string, string> Keys = new Dictionary<string, string>();
        public static readonly List<RecordedException> Exceptions = new List<RecordedException>();

        public static void Log(string message)
        {
            Console.Out.WriteLine("[Crashlytics] " + message);
        }

        public static void SetKeyValue(string key, string value)
        {
            Keys[key] = value;
        }

        public static void SetUserIdentifier(string identifier)
        {
            Console.Out.WriteLine("[Crashlytics] user " + identifier);
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Exceptions.Add(new RecordedException { Name = name, Reason = reason, StackTrace = stackTraceString });
            Console.Error.WriteLine("[Crashlytics] exception " + name + ": " + reason);
        }
    }
}
