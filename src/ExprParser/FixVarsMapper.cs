/*
 * Holds the value and name arrays for numeric, string and object variables and applies them to an
 * expression through FixVarExprs. MapFixVar fits a Func<IOptExpr, IOptExpr>, the shape
 * TransformAllSubExprs takes.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class FixVarsMapper
	{
		public double[] NumValues;public string[] StrValues;public object[] ObjValues;public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitFixVars()
		{
			
		}
		
		public
		
		FixVarsMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
		{InitFixVars();
			// The arrays are stored by reference, so changes the caller makes to them later show
			// up in each following call.
			NumValues=_sn;StrValues=_ss;ObjValues=_so;NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapFixVar(IOptExpr e) {
			return e.FixVarExprs(NumValues, StrValues, ObjValues, NameNums, NameStrs, NameObjs);
		}		protected internal FixVarsMapper(
			) {

			this.InitFixVars();
			;}
		static FixVarsMapper() {
			;}
	}
}
