/*
 * Output operator whose text comes from a value parsed from the second parameter. GetCalc runs
 * Value's own step first, so Value.res is ready when Calc passes it to the script's Output
 * handler.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace StmParser
{
	public class OperOutput : OperStmBase
	{
		public InputSValue Value;
		
		protected internal OperOutput()
		{
			InitDefaults();
		}
		
		public static OperStmBase Load(BinaryReader br)
		{
			OperOutput res = new OperOutput();
			res.Value = InputSValue.Load(br);
			return res;
		}
		
		public OperOutput(StmBlock sb, string[] par)
		{
			InitDefaults();
			// The value is taken from par[1], so fewer than two entries are rejected.
			if (par.Length < 2) throw new InsufficientOperParamCount(sb.OwnerScript, 2, par);
			Value = new DInputSValue(par[1], sb);
		}
		
		public override StmBase Optimize(List<string> nvn, List<string> svn)
		{
			Value = Value.Optimize(nvn, svn);
			// A value that reduces to a static one is replaced by an OperConstOutput, dropping the
			// evaluation step.
			if (Value is SInputSValue)
				return new OperConstOutput(Value.res);
			return this;
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write((byte)0x6); // OperStmBase tp
			bw.Write((byte)0x03); // OperOutput tp
			Value.Save(bw);
		}
		
		internal void Calc(ExecutingContext ec)
		{
			var output = ec.scr.Output;
			if (output != null)
				output(Value.res);
		}
		
		public override IEnumerable<Action<ExecutingContext>> GetCalc()
		{
			return new Action<ExecutingContext>[] { Value.GetCalc(), Calc };
		}
		
		public void InitDefaults()
		{
		}
	}
}
