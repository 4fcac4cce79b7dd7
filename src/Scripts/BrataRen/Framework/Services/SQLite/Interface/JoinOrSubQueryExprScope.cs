/*
 * Delegate that receives finished join-condition or sub-query expression tokens along with the
 * sender's Type.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface IJoinOrSubQueryExprDelegate : IConditionalExprDelegate, IExprDelegate
    {
        void ApplyJoinOrSubQueryExpr(Type sender, string token);
    }
}
