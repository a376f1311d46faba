namespace ExprParser
{
	/// <summary>
	/// Optimised expression: variable fixing, simplification, and compiling into a sequence of
	/// actions.
	/// </summary>
	public interface IOptExpr
	{
		object GetRes();
		
		System.Type GetResType();
		
		System.Collections.Generic.IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no);
		
		/// <summary>
		/// The s arrays hold values and the n arrays names, split by number, string and object.
		/// </summary>
		IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no);
		
		IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no);
		
		IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no);
		
		IOptExpr Openup();
		
		IOptExpr Optimize();
		
		System.Collections.Generic.IEnumerable<System.Action> GetCalc();
	}
}
namespace ExprParser
{
	/// <summary>
	/// Literal: its result is known without calculation.
	/// </summary>
	public interface IOptLiteralExpr: IOptExpr
	{
	}
	
	/// <summary>
	/// Variable: its result is read from the slot it is fixed to.
	/// </summary>
	public interface IOptVarExpr: IOptExpr
	{
	}
	
	/// <summary>
	/// All calc steps of an expression combined.
	/// </summary>
	public delegate void MainCalcDelegate();
	
	/// <summary>
	/// Kind byte that opens a saved expression node.
	/// </summary>
	public enum ExprTreeKind
	{
		SExpr = 2
	}
	
	/// <summary>
	/// Variant byte of a saved sum node.
	/// </summary>
	public enum SimpleExprKind
	{
		OPlusExpr = 3,
		NPlusExpr = 4
	}
}
