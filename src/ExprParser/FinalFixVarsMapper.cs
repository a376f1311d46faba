/*
 * Holds the value and name arrays for numeric, string and object variables and applies them to an
 * expression through FinalFixVarExprs. MapFinalFixVar fits a Func<IOptExpr, IOptExpr>, the shape
 * TransformAllSubExprs takes.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class FinalFixVarsMapper
	{
		public double[] NumValues;public string[] StrValues;public object[] ObjValues;public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitFinalFixVars()
		{
			
		}
		
		public
		
		FinalFixVarsMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
		{InitFinalFixVars();
			// The arrays are stored by reference, so changes made to them later by the caller show
			// up in every following map call.
			NumValues=_sn;StrValues=_ss;ObjValues=_so;NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapFinalFixVar(IOptExpr e) {
			return e.FinalFixVarExprs(NumValues, StrValues, ObjValues, NameNums, NameStrs, NameObjs);
		}		protected internal FinalFixVarsMapper(
			) {

			this.InitFinalFixVars();
			;}
		static FinalFixVarsMapper() {
			;}
	}
}
