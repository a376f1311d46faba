/*
 * Operator that stores a random number in the variable named by its second parameter. Its one calc
 * step writes the result of PABCSystem.Random through ec.SetVar. Save writes 0x6, then 0x02, then
 * the name, and Load reads the name back.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace StmParser
{
	public class OperRandom : OperStmBase
	{
		public string vname;
		
		protected internal OperRandom()
		{
			NormalizeVarName();
		}
		
		public static OperStmBase Load(BinaryReader br)
		{
			OperRandom res = new OperRandom();
			res.vname = br.ReadString();
			return res;
		}
		
		public OperRandom(StmBlock sb, string[] par)
		{
			NormalizeVarName();
			// The variable name is par[1], so fewer than two entries are rejected.
			if (par.Length < 2) throw new InsufficientOperParamCount(sb.OwnerScript, 2, par);
			vname = par[1];
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write((byte)0x6); // OperStmBase tp
			bw.Write((byte)0x02); // OperRandom tp
			bw.Write(vname);
		}
		
		internal void Calc(ExecutingContext ec)
		{
			ec.SetVar(vname, PABCSystem.PABCSystem.Random());
		}
		
		public override IEnumerable<Action<ExecutingContext>> GetCalc()
		{
			return new Action<ExecutingContext>[] { Calc };
		}
		
		public void NormalizeVarName()
		{
			if (string.IsNullOrEmpty(vname)) vname = "";
		}
	}
}
