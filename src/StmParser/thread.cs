/*
 * Statements that suspend, return, halt or sleep. Suspend, return and halt take no operands and
 * are built directly from their owning block, with scr taken from that block's OwnerScript. Sleep
 * carries a fixed millisecond count. Save tags are category 5 with kinds 1 to 3, plus category 6
 * kind 129 for the constant sleep.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace StmParser
{
  public class OperSusp: OperStmBase
  {
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperSusp() { InitDefaults(); }
    /// <summary>
    /// Sets OwnerBlock and scr directly because no parameter array is parsed for this statement.
    /// </summary>
    public OperSusp(StmBlock bl): this()
    {
      this.OwnerBlock = bl;
      scr = bl.OwnerScript;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)5);
      bw.Write((byte)1);
    }
    /// <summary>
    /// Without a susp_called handler on the script, the current thread itself is suspended with
    /// Thread.Suspend. With a handler, only the handler runs and no suspension happens here.
    /// </summary>
    internal static void Calc(ExecutingContext ec)
    {
      if (ec.scr.susp_called==null)
        Thread.CurrentThread.Suspend();
      else
        ec.scr.susp_called();
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public class OperReturn: OperStmBase, IContextJumpOper
  {
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperReturn() { InitDefaults(); }
    public OperReturn(StmBlock bl): this()
    {
      this.OwnerBlock = bl;
      scr = bl.OwnerScript;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)5);
      bw.Write((byte)2);
    }
    /// <summary>
    /// Returns null, and GetCalc yields no actions, so this statement contributes no runtime action
    /// of its own.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      return null;
    }
    
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield break;
    }
    #endregion PreCompile
  }
  
  public class OperHalt: OperStmBase, IContextJumpOper
  {
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperHalt() { InitDefaults(); }
    public OperHalt(StmBlock bl): this()
    {
      this.OwnerBlock = bl;
      scr = bl.OwnerScript;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)5);
      bw.Write((byte)3);
    }
    internal static void Calc(ExecutingContext ec)
    {
      PABCSystem.PABCSystem.Halt();
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public class OperConstSleep: OperStmBase
  {
    /// <summary>
    /// The count is fixed when the statement is constructed or loaded, written as a 32-bit int, and
    /// passed unchanged to PABCSystem.Sleep.
    /// </summary>
    public int Milliseconds;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperConstSleep() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br)
    {
      var res = new OperConstSleep();
      res.Milliseconds = br.ReadInt32();
      return res;
    }
    
    public OperConstSleep(int Milliseconds): this()
    {
      this.Milliseconds = Milliseconds;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)6);
      bw.Write((byte)129);
      bw.Write(Milliseconds);
    }
    internal void Calc(ExecutingContext ec)
    {
      PABCSystem.PABCSystem.Sleep(Milliseconds);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
}
