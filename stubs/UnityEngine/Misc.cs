// Stand-ins for the Unity engine's small namespaces that the callers import: UnityEngine.Assertions
// (Assert, failing by throwing AssertionException as Unity does in a development build),
// UnityEngine.Profiling (an empty Profiler), UnityEngine.SocialPlatforms and UnityEngine.iOS.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        static void Fail(string message, string userMessage)
        {
            Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
            throw new AssertionException(message, userMessage);
        }
        public static void IsNull(object value, string message = null) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullValue(value)) Fail("Value was Null", message); }
        static bool IsNullValue(object value) { return value == null || (value is Object o && o == null); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The callers import the namespace and call none of its members.</summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.iOS
{
    /// <summary>The callers import the namespace and call none of its members.</summary>
    public static class Device { }
}
