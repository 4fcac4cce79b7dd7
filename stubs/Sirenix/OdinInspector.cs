// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): editor-only markers with no effect
// at run time. The game's files import the namespace; these are the common ones.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message) { Message = message; }
        public string Message { get; private set; }
    }
}
