/*
 * Stores numeric, string and object name lists and asks an expression for its variable names
 * against them. The collector adds no filtering of its own.
 */
using System.Collections.Generic;

namespace ExprParser
{
    public class VarNameCollector3
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        public void Init()
        {
        }

        public VarNameCollector3(string[] numNames, string[] strNames, string[] objNames)
        {
            Init();
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
            return;
        }

        protected internal VarNameCollector3()
        {
            Init();
        }

        /// <summary>
        /// The sequence comes straight from the expression; for OptSOMltExpr it may contain
        /// duplicates.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> CollectVarNames(OptExprBase expr)
        {
            return expr.GetVarNames(NumNames, StrNames, ObjNames);
        }

        /// <summary>
        /// Makes the same call with the same arrays as CollectVarNames, so both return equal
        /// sequences for the same expression.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> CollectOtherVarNames(OptExprBase expr)
        {
            return expr.GetVarNames(NumNames, StrNames, ObjNames);
        }

    }
}
