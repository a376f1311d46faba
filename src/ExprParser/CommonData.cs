/*
 * Interfaces for product, function, sum and power nodes, each extending IOptExpr: products and
 * sums expose positive and negative operands, products can also report negatives, powers list
 * operands, functions check their parameters.
 */
namespace ExprParser
{
	public interface IOptMltExpr: IOptExpr
	{
		bool AnyNegative();
		
		System.Collections.Generic.IEnumerable<OptExprBase> GetPositive();
		
		System.Collections.Generic.IEnumerable<OptExprBase> GetNegative();
	}
	
	public interface IOptFuncExpr: IOptExpr
	{
		void CheckParams();
	}
	
	public interface IOptPlusExpr: IOptExpr
	{
		System.Collections.Generic.IEnumerable<OptExprBase> GetPositive();
		
		System.Collections.Generic.IEnumerable<OptExprBase> GetNegative();
	}
	
	public interface IOptPowExpr: IOptExpr
	{
		System.Collections.Generic.IEnumerable<OptExprBase> GetPositive();
	}
}
