/*
 * Deletes four fixed log files relative to the current directory; File.Delete does not throw when
 * a file is already absent.
 */
namespace ScriptExecutor_implementation______
{
	[ScriptExecutorHelperAttribute]
	public class ScriptExecutor_implementation______
	{
		public static void DeleteLogFiles()
		{
			System.IO.File.Delete("Errors.txt");
			System.IO.File.Delete("Log.txt");
			System.IO.File.Delete("Log2.txt");
			System.IO.File.Delete("Log3.txt");
		}
	}
	
	public class ScriptExecutorHelperAttribute : System.Attribute
	{
	}
}
