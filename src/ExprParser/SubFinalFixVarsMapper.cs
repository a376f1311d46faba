/*
 * Holds the value and name arrays for numeric, string and object variables and applies them to an
 * expression through FinalFixVarExprs, exactly as FinalFixVarsMapper does. MapSubFinalFixVar fits
 * a Func<IOptExpr, IOptExpr>, the shape TransformAllSubExprs takes.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class SubFinalFixVarsMapper
	{
		public double[] NumValues;public string[] StrValues;public object[] ObjValues;public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitSubFinalFixVars()
		{
			
		}
		
		public
		
		SubFinalFixVarsMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
		{InitSubFinalFixVars();
			// The arrays are stored by reference, not copied, so later changes by the caller
			// affect each following map call.
			NumValues=_sn;StrValues=_ss;ObjValues=_so;NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapSubFinalFixVar(IOptExpr e) {
			return e.FinalFixVarExprs(NumValues, StrValues, ObjValues, NameNums, NameStrs, NameObjs);
		}		protected internal SubFinalFixVarsMapper(
			) {

			this.InitSubFinalFixVars();
			;}
		static SubFinalFixVarsMapper() {
			;}
	}
}
