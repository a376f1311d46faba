namespace StmParser_implementation______
{
	[StmParserHelperAttribute]
	public class StmParser_implementation______
	{
		/// <summary>
		/// Appends statements from bl and its next chain to stm_lst, following constant calls
		/// inline; returns false when a cycle or jump ends the chain.
		/// </summary>
		public static bool GetBlockChain(StmParser.StmBlock bl, System.Collections.Generic.List<StmParser.StmBlock> bl_lst, System.Collections.Generic.List<StmParser.StmBase> stm_lst, System.Collections.Generic.List<int> ind_lst)
		{
			var comes_back = true;
			var cur_bl = bl;
			var var_names_buf = new System.Collections.Generic.List<string>();
			var load_names_buf = new System.Collections.Generic.List<string>();
			while (cur_bl != null)
			{
				// A block already in bl_lst means the chain loops back.
				var j = bl_lst.IndexOf(cur_bl);
				if (j != -1)
				{
					//Обнаружена бесконечная рекурсия
					// Links back to the repeated block (bl itself when the whole loop was gathered).
					bl.next = bl_lst[j];
					if (j != 0)
					{
						// Drops statements and blocks gathered after the repeated block, so the
						// loop is expressed once.
						var k = ind_lst[j - 1];
						stm_lst.RemoveRange(k, stm_lst.Count - k);
						bl_lst.RemoveRange(j, bl_lst.Count - j);
					}
					comes_back = false;
					break;
				}
				else
					bl_lst.Add(cur_bl);
				
				foreach (StmParser.StmBase stm in cur_bl.Statements)
				{
					var to_add = stm.Optimize(var_names_buf, load_names_buf);
					if (to_add != null)
						stm_lst.Add(to_add);
				}
				
				// A block may add no statement (two labels in a row, a call on the last line), so
				// stm_lst can still be empty here.
				var residual_stm = stm_lst.Count > 0 ? stm_lst[stm_lst.Count - 1] : null;
				if (residual_stm is StmParser.OperConstCall const_call)
				{
					// The statements and the callee's next are kept to be put back if the callee
					// cannot be joined.
					var kept_stm = stm_lst.ToArray();
					var called_next = const_call.CalledBlock.next;
					PABCSystem_implementation______.PABCSystem_implementation______.RemoveLast(stm_lst);
					// ind_lst records where each block's statements end in stm_lst.
					ind_lst.Add(stm_lst.Count);
					if (!GetBlockChain(const_call.CalledBlock, bl_lst, stm_lst, ind_lst))
					{
						// The callee does not come back straight (it jumps or loops): the call stays,
						// and the branch below leads this block to the call's return point.
						const_call.CalledBlock.next = called_next;
						stm_lst.Clear();
						stm_lst.AddRange(kept_stm);
						const_call.OwnerBlock = cur_bl;
					}
				}
				else
					ind_lst.Add(stm_lst.Count);
				
				if (stm_lst.Count > 0 && stm_lst[stm_lst.Count - 1] is StmParser.IJumpCallOper) //continue, break, goback
				{
					// After continue, break or goback the following blocks are unreachable; a call
					// returns to its owner block's next, which this block then leads to as well.
					var last_stm = stm_lst[stm_lst.Count - 1];
					bl.next = last_stm is StmParser.ICallOper ? last_stm.OwnerBlock.next : null;
					comes_back = false;
					break;
				}
				
				cur_bl = cur_bl.next;
			}
			return comes_back;
		}
		
		/// <summary>
		/// A loading failure is printed, then waits for a line of input instead of stopping the
		/// program.
		/// </summary>
		public static void LoadParsingLocale()
		{
			try
			{
				LocaleData.LocaleData.LoadLocale("#Parsing");
			}
			catch (System.Exception e)
			{
				PABCSystem.PABCSystem.Writeln(e);
				PABCSystem.PABCSystem.Readln();
			}
		}
	}
	
	public class StmParserHelperAttribute : System.Attribute
	{
	}
}
