namespace StmParser
{
	/// <summary>
	/// Both enums share the values 1..3 and map one to one.
	/// </summary>
	public enum ComparisonKind
	{
		equ = 1,
		less = 2,
		more = 3
	}
	
	public enum ComparisonMode
	{
		equ = 1,
		less = 2,
		more = 3
	}
}
