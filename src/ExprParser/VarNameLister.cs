/*
 * Holds the numeric, string and object name arrays and asks a numeric expression which variable
 * names it uses. For a product node, the names of the positive factors come before those of the
 * negative factors, and repeats are kept.
 */
using System.Collections.Generic;
using System.Numerics;
using PABCSystem_implementation______;

namespace ExprParser
{
    public class VarNameLister
    {
        public string[] NumNames;
        public string[] StrNames;
        public string[] ObjNames;
        
        public void Init() { }
        
        public VarNameLister(string[] numNames, string[] strNames, string[] objNames) : this()
        {
            NumNames = numNames;
            StrNames = strNames;
            ObjNames = objNames;
        }
        
        public IEnumerable<string> GetVarNamesOf(OptNExprBase expr)
        {
            return expr.GetVarNames(NumNames, StrNames, ObjNames);
        }
        
        protected internal VarNameLister() { Init(); }
    }
}
