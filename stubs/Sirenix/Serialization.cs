// Stand-in for Odin Serializer's markers (Sirenix.Serialization): OdinSerialize marks a member for Odin's
// serializer in the editor; at run time here it has no effect. The game's files import the namespace only.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OdinSerializeAttribute : Attribute { }
}
