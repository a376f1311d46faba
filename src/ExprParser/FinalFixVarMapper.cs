/*
 * Holds six arrays, numeric, string and object source values plus three name lists, and passes
 * them unchanged to an expression's FinalFixVarExprs. One instance can then be applied to many
 * operands with the same set.
 */
namespace ExprParser
{
    public class FinalFixVarMapper
    {
        public double[] SourceNums;
        public string[] SourceStrings;
        public object[] SourceObjects;
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        /// <summary>
        /// Init has an empty body, so the constructors set state only through their own
        /// assignments.
        /// </summary>
        public void Init()
        {
        }

        public FinalFixVarMapper(double[] sourceNums, string[] sourceStrings, object[] sourceObjects, string[] numNames, string[] strNames, string[] objNames)
        {
            Init();
            SourceNums = sourceNums;
            SourceStrings = sourceStrings;
            SourceObjects = sourceObjects;
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
            return;
        }

        /// <summary>
        /// Leaves all six fields null until a caller assigns them.
        /// </summary>
        protected internal FinalFixVarMapper()
        {
            Init();
        }

        /// <summary>
        /// Returns whatever the expression returns, possibly the same node mutated in place, as
        /// OptSOMltExpr does.
        /// </summary>
        public IOptExpr FinalFixOperand(IOptExpr expr)
        {
            return expr.FinalFixVarExprs(SourceNums, SourceStrings, SourceObjects, NumNames, StrNames, ObjNames);
        }

    }
}
