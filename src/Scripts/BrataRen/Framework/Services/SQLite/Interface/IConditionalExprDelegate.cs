using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprDelegate : IExprDelegate
    {
        void ApplyConditionalExpr(Type sender, string token);
    }
}
