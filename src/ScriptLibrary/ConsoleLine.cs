/*
 * Clears the console from the start of Row to the bottom of the window and returns the cursor to
 * that row's start; e.g. Row 20 of an 80 by 25 window passes 5*80-1 = 399 as the count.
 */
using System;
using System.Windows.Forms;

using ScriptExecutor;

using PABCSystem;

using LocaleData;

using PABCSystem_implementation______;

namespace ScriptLibrary
{
	public class ConsoleLine
	{
		public int Row;
		
		public void InitDefaults()
		{
		}
		
		public void ClearRow()
		{
			System.Console.SetCursorPosition(0, Row);
			PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd(' ', (Program.WindowHeight - Row) * Program.WindowWidth - 1));
			System.Console.SetCursorPosition(0, Row);
		}
		
		public ConsoleLine()
		{
			InitDefaults();
		}
	}
}
