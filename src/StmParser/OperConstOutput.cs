/*
 * Output operator with fixed text, produced by OperOutput.Optimize when its value is constant. Its
 * single calc step passes Text to the script's Output handler. Save writes the shared operator
 * byte 0x6, then 0x83, then the text.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace StmParser
{
	public class OperConstOutput : OperStmBase
	{
		public string Text;
		
		protected internal OperConstOutput()
		{
			NormalizeText();
		}
		
		public static OperStmBase Load(BinaryReader br)
		{
			OperConstOutput res = new OperConstOutput();
			res.Text = br.ReadString();
			return res;
		}
		
		public OperConstOutput(string text)
		{
			NormalizeText();
			this.Text = text;
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write((byte)0x6); // OperStmBase tp
			bw.Write((byte)0x83); // OperConstOutput tp
			bw.Write(Text);
		}
		
		internal void Calc(ExecutingContext ec)
		{
			var output = ec.scr.Output;
			// With no handler attached, nothing is output and no error is raised.
			if (output != null)
				output(Text);
		}
		
		public override IEnumerable<Action<ExecutingContext>> GetCalc()
		{
			return new Action<ExecutingContext>[] { Calc };
		}
		
		public void NormalizeText()
		{
			if (string.IsNullOrEmpty(Text)) Text = "";
		}
	}
}
