namespace ExprParser
{
    /// <summary>
    /// Holds only the name arrays, since unbinding needs no source values.
    /// </summary>
    public class UnFixVarMapper
    {
        public string[] VarNames;
        public string[] SymbolNames;
        public string[] ObjectNames;

        public void Init()
        {
        }

        public UnFixVarMapper(string[] varNames, string[] symbolNames, string[] objectNames)
        {
            Init();
            VarNames = varNames;
            SymbolNames = symbolNames;
            ObjectNames = objectNames;
            return;
        } // end constructor

        protected internal UnFixVarMapper()
        {
            Init();
        }

        /// <summary>
        /// The returned node may differ from expr and must replace it.
        /// </summary>
        public IOptExpr UnFixOperand(IOptExpr expr)
        {
            var b = expr;
            return b.UnFixVarExprs(VarNames, SymbolNames, ObjectNames);
        } // end UnFixOperand

    } // end UnFixVarMapper
}
