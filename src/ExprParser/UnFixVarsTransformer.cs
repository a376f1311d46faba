/*
 * Holds the names of numeric, string and object variables and passes them to UnFixVarExprs on the
 * expression it is given, returning that call's result. Unlike the fixing transformers, it carries
 * no values.
 */
using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    public class UnFixVarsTransformer
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;
        
        public void Init() { }
        
        public UnFixVarsTransformer(string[] numNames, string[] strNames, string[] objNames) : this()
        {
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
        }
        
        public IOptExpr UnFixVarExpr(IOptExpr expr)
        {
            return expr.UnFixVarExprs(NumNames, StrNames, ObjNames);
        }
        
        protected internal UnFixVarsTransformer() { Init(); }
    }
}
