using System;

/// <summary>
/// Start of the program: clears old logs, loads the texts and shows the library browser.
/// </summary>
public static class Program
{
	/// <summary>
	/// Width and height of the console window, read at start.
	/// </summary>
	public static int WindowWidth, WindowHeight;
	
	[STAThread]
	public static void Main()
	{
		WindowWidth = Console.WindowWidth;
		WindowHeight = Console.WindowHeight;
		ScriptExecutor_implementation______.ScriptExecutor_implementation______.DeleteLogFiles();
		StmParser_implementation______.StmParser_implementation______.LoadParsingLocale();
		// Mono maps a backslash in a file name only when the path is rooted, so the library is named by its full path.
		object choice = new ScriptLibrary.Lib(System.IO.Path.GetFullPath("lib"), null);
		while (choice is ScriptLibrary.Lib l)
			choice = l.AskUser();
		(choice as ScriptLibrary.ScriptFile).Start();
	}
}
