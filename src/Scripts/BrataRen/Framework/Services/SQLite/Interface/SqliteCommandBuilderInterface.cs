/*
 * Contract for any builder that can render its built query as SQL text.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteCommandBuilder
    {
        string GetCommandText();
    }
}
