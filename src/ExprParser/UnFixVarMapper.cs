/*
 * Keeps three name arrays and passes them to an expression's UnFixVarExprs; unlike the fix
 * mappers, it carries no source values.
 */
namespace ExprParser
{
    public class UnFixVarMapper
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;

        public void Init()
        {
        }

        public UnFixVarMapper(string[] numNames, string[] strNames, string[] objNames)
        {
            Init();
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
            return;
        }

        /// <summary>
        /// Leaves the three name fields null.
        /// </summary>
        protected internal UnFixVarMapper()
        {
            Init();
        }

        public IOptExpr UnFixOperand(IOptExpr expr)
        {
            return expr.UnFixVarExprs(NumNames, StrNames, ObjNames);
        }

    }
}
