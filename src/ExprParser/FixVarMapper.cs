/*
 * Stores numeric, string and object source arrays with their name lists and forwards all six to an
 * expression's FixVarExprs. The mapper does no lookup itself, and each FixOperand call uses
 * whatever arrays the fields hold at that moment.
 */
namespace ExprParser
{
    public class FixVarMapper
    {
        public double[] SourceNums;
        public string[] SourceStrings;
        public object[] SourceObjects;
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        public void Init()
        {
        }

        public FixVarMapper(double[] sourceNums, string[] sourceStrings, object[] sourceObjects, string[] numNames, string[] strNames, string[] objNames)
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
        /// Leaves every field null, so FixOperand then forwards nulls unless the fields are
        /// assigned first.
        /// </summary>
        protected internal FixVarMapper()
        {
            Init();
        }

        public IOptExpr FixOperand(IOptExpr expr)
        {
            return expr.FixVarExprs(SourceNums, SourceStrings, SourceObjects, NumNames, StrNames, ObjNames);
        }

    }
}
