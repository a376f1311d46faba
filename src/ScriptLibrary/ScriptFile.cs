/*
 * Holds a script's full path and name and starts it. Start detaches the process from its console
 * and opens the execution form on main.sac inside path. It halts once that form's constructor
 * returns, which happens only after the window closes.
 */
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ScriptExecutor;
using StmParser;

using PABCSystem;


using PABCSystem_implementation______;

namespace ScriptLibrary
{
	public class ScriptFile
	{
		internal string path;
		internal string name;
		
		public void NormalizeFields()
		{
			if (string.IsNullOrEmpty(path)) path = "";
			if (string.IsNullOrEmpty(name)) name = "";
		}
		
		[DllImport("kernel32.dll")]
		public static extern void FreeConsole();
		
		internal void Start()
		{
			FreeConsole();
			
			new ScriptExecutionForm(path + @"\main.sac");
			
			PABCSystem.PABCSystem.Halt();
		}
		
		internal ScriptFile(string fname)
		{
			NormalizeFields();
			var info = new FileInfo(fname);
			// Start treats this full path as a folder holding main.sac.
			path = info.FullName;
			name = info.Name;
		}
		
		protected internal ScriptFile()
		{
			NormalizeFields();
			
		}
	}
}
