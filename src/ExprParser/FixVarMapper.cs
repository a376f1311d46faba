namespace ExprParser
{
    /// <summary>
    /// Holds source values and name arrays so a single operand can be bound through FixVarExprs.
    /// </summary>
    public class FixVarMapper
    {
        public double[] SourceNums;
        public string[] SourceStrings;
        public object[] SourceObjects;
        public string[] VarNames;
        public string[] SymbolNames;
        public string[] ObjectNames;

        public void Init()
        {
        }

        public FixVarMapper(double[] sourceNums, string[] sourceStrings, object[] sourceObjects, string[] varNames, string[] symbolNames, string[] objectNames)
        {
            Init();
            SourceNums = sourceNums;
            SourceStrings = sourceStrings;
            SourceObjects = sourceObjects;
            VarNames = varNames;
            SymbolNames = symbolNames;
            ObjectNames = objectNames;
            return;
        } // end constructor

        protected internal FixVarMapper()
        {
            Init();
        }

        /// <summary>
        /// Returns the result of the call, which may be a new node; callers must use it rather than
        /// expr.
        /// </summary>
        public IOptExpr FixOperand(IOptExpr expr)
        {
            var b = expr;
            return b.FixVarExprs(SourceNums, SourceStrings, SourceObjects, VarNames, SymbolNames, ObjectNames);
        } // end FixOperand

    } // end FixVarMapper
}
