/*
 * Empty ScriptExecutor class marked with its own, likewise empty, attribute type.
 */
namespace ScriptExecutor
{
	[ScriptExecutorAttribute]
	public class ScriptExecutor
	{
	}
	
	public class ScriptExecutorAttribute : System.Attribute
	{
	}
}
