using System.Collections.Generic;

namespace ExprParser
{
    /// <summary>
    /// Lists variable names in an expression using the three name arrays given at construction.
    /// </summary>
    public class VarNameCollector3
    {
        public string[] VarNames;
        public string[] SymbolNames;
        public string[] ObjectNames;

        public void Init()
        {
        }

        public VarNameCollector3(string[] varNames, string[] symbolNames, string[] objectNames)
        {
            Init();
            VarNames = varNames;
            SymbolNames = symbolNames;
            ObjectNames = objectNames;
            return;
        } // end constructor

        protected internal VarNameCollector3()
        {
            Init();
        }

        public System.Collections.Generic.IEnumerable<string> CollectVarNames(OptExprBase expr)
        {
            var b = expr;
            return b.GetVarNames(VarNames, SymbolNames, ObjectNames);
        } // end CollectVarNames

        /// <summary>
        /// Runs the same lookup as CollectVarNames with the same arrays, so both return the same
        /// names.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> CollectOtherVarNames(OptExprBase expr)
        {
            var b = expr;
            return b.GetVarNames(VarNames, SymbolNames, ObjectNames);
        } // end CollectOtherVarNames

    } // end VarNameCollector3
}
