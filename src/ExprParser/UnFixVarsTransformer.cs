using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    /// <summary>
    /// Binds the name arrays, so UnFixVarExprs can be passed as a one-argument delegate.
    /// </summary>
    public class UnFixVarsTransformer
    {
        public string[] VarNames;
        public string[] VarSubNames;
        public string[] VarOtherNames;
        
        public void Init() { }
        
        public UnFixVarsTransformer(string[] varNames, string[] varSubNames, string[] varOtherNames) : this()
        {
            VarNames = varNames;
            VarSubNames = varSubNames;
            VarOtherNames = varOtherNames;
        }
        
        /// <summary>
        /// Returns the node UnFixVarExprs gives back, which may be a different object from a.
        /// </summary>
        public IOptExpr UnFixVarExpr(IOptExpr a)
        {
            IOptExpr expr = a;
            return expr.UnFixVarExprs(VarNames, VarSubNames, VarOtherNames);
        }
        
        protected internal UnFixVarsTransformer() { Init(); }
    }
}
