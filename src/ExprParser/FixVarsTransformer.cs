using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    /// <summary>
    /// Binds the value arrays and the name arrays, so FixVarExprs can be used as a one-argument
    /// delegate, for example with TransformAllSubExprs.
    /// </summary>
    public class FixVarsTransformer
    {
        public double[] NumValues;
        public string[] StrValues;
        public object[] ObjValues;
        public string[] VarNames;
        public string[] VarSubNames;
        public string[] VarOtherNames;
        
        public void Init() { }
        
        public FixVarsTransformer(double[] numValues, string[] strValues, object[] objValues, string[] varNames, string[] varSubNames, string[] varOtherNames) : this()
        {
            NumValues = numValues;
            StrValues = strValues;
            ObjValues = objValues;
            VarNames = varNames;
            VarSubNames = varSubNames;
            VarOtherNames = varOtherNames;
        }
        
        /// <summary>
        /// Returns the node FixVarExprs gives back, which may be a different object from a.
        /// </summary>
        public IOptExpr FixVarExpr(IOptExpr a)
        {
            IOptExpr expr = a;
            return expr.FixVarExprs(NumValues, StrValues, ObjValues, VarNames, VarSubNames, VarOtherNames);
        }
        
        /// <summary>
        /// Used only by the public constructor, which then sets all six arrays.
        /// </summary>
        protected internal FixVarsTransformer() { Init(); }
    }
}
