/*
 * Holds only the three name arrays and applies them through UnFixVarExprs, exactly as
 * UnFixVarsMapper does. MapSubUnFixVar fits a Func<IOptExpr, IOptExpr>.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class SubUnFixVarsMapper
	{
		public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitSubUnFixVars()
		{
			
		}
		
		public
		
		SubUnFixVarsMapper(string[] _nn, string[] _ns, string[] _no)
		{InitSubUnFixVars();
			// The name arrays are stored by reference, not copied.
			NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapSubUnFixVar(IOptExpr e) {
			return e.UnFixVarExprs(NameNums, NameStrs, NameObjs);
		}		protected internal SubUnFixVarsMapper(
			) {

			this.InitSubUnFixVars();
			;}
		static SubUnFixVarsMapper() {
			;}
	}
}
