namespace ExprParser_implementation______
{
	/// <summary>
	/// Order matters: members after minus are treated as multiplicative in ParseOrderedOps.
	/// </summary>
	public enum ArithOp
	{
		none,
		plus,
		minus,
		Multiply,
		divide,
		pow
	}
}
namespace ExprParser_implementation______
{
	public delegate void ActionHandler();
	
	/// <summary>
	/// Receives each operator met while an expression is scanned.
	/// </summary>
	public delegate void OpAccumulator(ArithOp op);
}
