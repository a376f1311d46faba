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
