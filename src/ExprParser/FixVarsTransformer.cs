/*
 * Holds one set of values and names for numeric, string and object variables, set by the public
 * constructor. It passes all six arrays unchanged to FixVarExprs on the expression it is given and
 * returns that call's result, which may be a different node from the one passed in.
 */
using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    public class FixVarsTransformer
    {
        public double[] NumValues;
        public string[] StrValues;
        public object[] ObjValues;
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;
        
        public void Init() { }
        
        public FixVarsTransformer(double[] numValues, string[] strValues, object[] objValues, string[] numNames, string[] strNames, string[] objNames) : this()
        {
            NumValues = numValues;
            StrValues = strValues;
            ObjValues = objValues;
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
        }
        
        public IOptExpr FixVarExpr(IOptExpr expr)
        {
            return expr.FixVarExprs(NumValues, StrValues, ObjValues, NumNames, StrNames, ObjNames);
        }
        
        /// <summary>
        /// The parameterless constructor only calls the empty Init, so every array stays null until
        /// the fields are assigned.
        /// </summary>
        protected internal FixVarsTransformer() { Init(); }
    }
}
