using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprDelegate
    {
        void ApplyConditionalExpr(Type sender, string token);
    }
}
