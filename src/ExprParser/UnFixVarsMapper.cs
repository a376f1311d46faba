/*
 * Holds only the numeric, string and object name arrays and applies them to an expression through
 * UnFixVarExprs. MapUnFixVar fits a Func<IOptExpr, IOptExpr>.
 */
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser
{
	public
	class UnFixVarsMapper
	{
		public string[] NameNums;public string[] NameStrs;public string[] NameObjs;
		
		public
		
		void InitUnFixVars()
		{
			
		}
		
		public
		
		UnFixVarsMapper(string[] _nn, string[] _ns, string[] _no)
		{InitUnFixVars();
			// The name arrays are stored by reference, not copied.
			NameNums=_nn;NameStrs=_ns;NameObjs=_no;
		}
		public IOptExpr MapUnFixVar(IOptExpr e) {
			return e.UnFixVarExprs(NameNums, NameStrs, NameObjs);
		}		protected internal UnFixVarsMapper(
			) {

			this.InitUnFixVars();
			;}
		static UnFixVarsMapper() {
			;}
	}
}
