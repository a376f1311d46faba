/*
 * Operator that pauses the script thread for a number of milliseconds given by an input value.
 * GetCalc first evaluates Length, then Calc converts the result with NumToInt and sleeps. Optimize
 * turns a constant length into an OperConstSleep.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Numerics;

namespace StmParser
{
	public class OperSleep : OperStmBase
	{
		public InputNValue Length;
		
		protected internal OperSleep()
		{
			InitDefaults();
		}
		
		public static OperStmBase Load(BinaryReader br)
		{
			OperSleep res = new OperSleep();
			res.Length = InputNValue.Load(br);
			return res;
		}
		
		public OperSleep(StmBlock sb, string[] par)
		{
			InitDefaults();
			if (par.Length < 2) throw new InsufficientOperParamCount(sb.OwnerScript, 2, par);
			Length = new DInputNValue(par[1], sb);
		}
		
		public override StmBase Optimize(List<string> nvn, List<string> svn)
		{
			Length = Length.Optimize(nvn, svn);
			if (Length is SInputNValue)
			{
				// A constant length is checked here, before running; the exception gets no script,
				// as there is no context at this point.
				var ms = NumToInt(Length.res);
				if (ms < 0) throw new InvalidSleepLengthException(null, ms);
				return new OperConstSleep(ms);
			}
			return this;			
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write((byte)0x6); // OperStmBase tp
			bw.Write((byte)0x01); // OperSleep tp
			Length.Save(bw);
		}
		
		internal void Calc(ExecutingContext ec)
		{
			var ms = NumToInt(Length.res);
			// A negative length is rejected at run time, when it is only known after Length's step
			// has run.
			if (ms < 0) throw new InvalidSleepLengthException(ec.scr, ms);
			PABCSystem.PABCSystem.Sleep(ms);
		}
		
		public override IEnumerable<Action<ExecutingContext>> GetCalc()
		{
			return new Action<ExecutingContext>[] { Length.GetCalc(), Calc };
		}
		
		public void InitDefaults()
		{
		}
	}
}
