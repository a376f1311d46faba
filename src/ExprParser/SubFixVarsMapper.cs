/*
 * Holds the value and name arrays for numeric, string and object variables and applies them
 * through FixVarExprs, exactly as FixVarsMapper does. MapSubFixVar fits a Func<IOptExpr,
 * IOptExpr>, the shape TransformAllSubExprs takes.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class SubFixVarsMapper
	{
		public double[] NumValues;public string[] StrValues;public object[] ObjValues;public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitSubFixVars()
		{
			
		}
		
		public
		
		SubFixVarsMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
		{InitSubFixVars();
			// The arrays are stored by reference, not copied, so later changes by the caller
			// affect each following call.
			NumValues=_sn;StrValues=_ss;ObjValues=_so;NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapSubFixVar(IOptExpr e) {
			return e.FixVarExprs(NumValues, StrValues, ObjValues, NameNums, NameStrs, NameObjs);
		}		protected internal SubFixVarsMapper(
			) {

			this.InitSubFixVars();
			;}
		static SubFixVarsMapper() {
			;}
	}
}
