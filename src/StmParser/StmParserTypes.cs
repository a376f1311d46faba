namespace StmParser
{
	/// <summary>
	/// Comparison of JumpIf and CallIf; the values are what a pre-compiled script stores.
	/// </summary>
	public enum ComparisonKind
	{
		equ = 1,
		less = 2,
		more = 3
	}
}
namespace StmParser
{
	/// <summary>
	/// Raised when the script has run to its end.
	/// </summary>
	public delegate void StopCallback();
	
	/// <summary>
	/// Receives each line that Output statements produce.
	/// </summary>
	public delegate void OutputSink(string s);
	
	/// <summary>
	/// Raised by Susp; the host decides how to pause.
	/// </summary>
	public delegate void SuspendCallback();
	
	/// <summary>
	/// Statement that calls a block and comes back after it; it ends its block.
	/// </summary>
	public interface ICallOper
	{
	}
	
	/// <summary>
	/// Statement that sends execution to another block; nothing after it runs in the chain.
	/// </summary>
	public interface IJumpCallOper
	{
	}
	
	/// <summary>
	/// Statement after which the following lines cannot be reached.
	/// </summary>
	public interface IContextJumpOper
	{
	}
}
