using System.Collections.Generic;
using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    /// <summary>
    /// Holds the three name arrays, so that GetVarNames can be passed as a single-argument
    /// delegate.
    /// </summary>
    public class VarNameLister
    {
        public string[] VarNames;
        public string[] VarSubNames;
        public string[] VarOtherNames;
        
        public void Init() { }
        
        public VarNameLister(string[] varNames, string[] varSubNames, string[] varOtherNames) : this()
        {
            VarNames = varNames;
            VarSubNames = varSubNames;
            VarOtherNames = varOtherNames;
        }
        
        public IEnumerable<string> GetVarNamesOf(OptNExprBase a)
        {
            OptNExprBase expr = a;
            return expr.GetVarNames(VarNames, VarSubNames, VarOtherNames);
        }
        
        /// <summary>
        /// Used only by the public constructor, which then sets all fields.
        /// </summary>
        protected internal VarNameLister() { Init(); }
    }
}
