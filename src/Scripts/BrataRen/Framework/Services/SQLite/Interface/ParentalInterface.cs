/*
 * Exposes an untyped Parent object for builders nested inside another builder.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IParental
    {
        object Parent { get; }
    }
}
