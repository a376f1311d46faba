/*
 * Control-flow statements that move execution between statement blocks: unconditional jump,
 * conditional jump, call and conditional call. Targets start as DynamicStmBlockRef values built
 * from a string input and are resolved on each run by GetBlock relative to ec.curr. Once Optimize
 * turns a target into a StaticStmBlockRef, a jump is folded into the owner block's next link and a
 * call becomes OperConstCall. Calls push OwnerBlock.next onto the context before setting ec.next,
 * while jumps only set ec.next. Conditional forms compare two expressions, numerically when both
 * are doubles and by ordinal string order otherwise, and take CalledBlock1 on true and
 * CalledBlock2 on false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ExprParser;

using static PABCSystem.PABCSystem;

namespace StmParser
{
  public class OperJump: OperStmBase, IJumpCallOper, IContextJumpOper, IFileRefStm
  {
    public StmBlockRef CalledBlock;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperJump() { InitDefaults(); }
    /// <summary>
    /// The sbs array lets StmBlockRef.Load turn saved block ids back into the blocks of the script
    /// being loaded.
    /// </summary>
    public static OperStmBase Load(BinaryReader br, StmBlock[] sbs)
    {
      var res = new OperJump();
      res.CalledBlock = StmBlockRef.Load(br,sbs);
      return res;
    }
    
    public OperJump(StmBlock sb, string[] par): this()
    {
      if (par.Length<2) throw new InsufficientOperParamCount(sb.OwnerScript,2,par);
      // The target is a string input taken from par[1], so it may come from a variable and is
      // resolved only when the statement runs.
      CalledBlock = new DynamicStmBlockRef(new DInputSValue(par[1],sb));
    }
    
    public IEnumerable<StmBlockRef> GetRefs()
    {
      yield return CalledBlock;
    }
    
    public OperJump(StmBlockRef CalledBlock): this()
    {
      this.CalledBlock = CalledBlock;
    }
    
    /// <summary>
    /// When the target resolves statically, the jump is written into OwnerBlock.next and null is
    /// returned in place of a statement, so no runtime action remains for it. A dynamic target
    /// keeps this statement, and Calc resolves the target each time.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      CalledBlock = CalledBlock.Optimize(OwnerBlock,nvn,svn);
      if (CalledBlock is StaticStmBlockRef staticRef)
      {
        this.OwnerBlock.next = staticRef.bl;
        return null;
      }
      else return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)4);
      bw.Write((byte)1);
      CalledBlock.Save(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      // Only ec.next is set and nothing is pushed, so unlike OperCall no return block is recorded.
      ec.next = CalledBlock.GetBlock(ec.curr);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      // The target reference's own action runs first so that its name input is evaluated before
      // GetBlock uses it.
      yield return CalledBlock.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public class OperJumpIf: OperStmBase, IJumpCallOper, IContextJumpOper, IFileRefStm
  {
    public OptExprWrapper LeftExpr;
    public const ComparisonKind equ = ComparisonKind.equ;
    public const ComparisonKind less = ComparisonKind.less;
    public const ComparisonKind more = ComparisonKind.more;
    public ComparisonKind compr;
    public OptExprWrapper RightExpr;
    public StmBlockRef CalledBlock1;
    public StmBlockRef CalledBlock2;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperJumpIf() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br, StmBlock[] sbs)
    {
      var res = new OperJumpIf();
      res.LeftExpr = OptExprWrapper.Load(br);
      // Only bytes 1, 2 and 3 are accepted. Save writes (byte)compr, so a round trip depends on
      // equ, less and more having those numeric values; any other byte throws
      // InvalidComprTException.
      byte b = br.ReadByte();
      switch (b)
      {
        case 1:
          res.compr = ComparisonKind.equ;
          break;
        case 2:
          res.compr = ComparisonKind.less;
          break;
        case 3:
          res.compr = ComparisonKind.more;
          break;
        default:
          throw new InvalidComprTException(b);
      }
      res.RightExpr = OptExprWrapper.Load(br);
      res.CalledBlock1 = StmBlockRef.Load(br,sbs);
      res.CalledBlock2 = StmBlockRef.Load(br,sbs);
      return res;
    }
    
    /// <summary>
    /// Expected layout: par[1] is the left expression, par[2] the comparison, par[3] the right
    /// expression, par[4] the block taken on true and par[5] the block taken on false. For example,
    /// a, &lt;, b, T, F jumps to T when a is less than b.
    /// </summary>
    public OperJumpIf(StmBlock sb, string[] par): this()
    {
      if (par.Length<6) throw new InsufficientOperParamCount(sb.OwnerScript,6,par);
      // The comparison must be exactly one character, so two-character operators such as <= or ==
      // are rejected before the switch.
      if (par[2].Length!=1) throw new InvalidCompNameException(sb.OwnerScript,par[2]);
      switch (par[2][0])
      {
        case '=':
          compr = ComparisonKind.equ;
          break;
        case '<':
          compr = ComparisonKind.less;
          break;
        case '>':
          compr = ComparisonKind.more;
          break;
        default:
          throw new InvalidCompNameException(sb.OwnerScript,par[2]);
      }
      // Both sides are parsed once here. Variable values are supplied only in Calc through the
      // context's NumberVars and StringVars.
      LeftExpr = OptExprWrapper.FromExpr(Expr.FromString(par[1]),null);
      RightExpr = OptExprWrapper.FromExpr(Expr.FromString(par[3]),null);
      CalledBlock1 = new DynamicStmBlockRef(new DInputSValue(par[4],sb));
      CalledBlock2 = new DynamicStmBlockRef(new DInputSValue(par[5],sb));
    }
    
    public IEnumerable<StmBlockRef> GetRefs()
    {
      yield return CalledBlock1;
      yield return CalledBlock2;
    }
    
    /// <summary>
    /// Numeric comparison applies only when both objects are doubles. For equ, two NaN values count
    /// as equal here, although less and more still return false for NaN. Any other mix goes through
    /// ObjToStr and ordinal order, so "abc" is less than "abd", and "B" is less than "a" because 66
    /// &lt; 97. Unknown comparison kinds return false.
    /// </summary>
    internal bool comp_obj(object o1, object o2)
    {
      bool res;
      if (o1 is double && o2 is double)
        switch (this.compr)
        {
          case ComparisonKind.equ:
            res = (double)o1==(double)o2 || (double.IsNaN((double)o1) && double.IsNaN((double)o2));
            break;
          case ComparisonKind.less:
            res = (double)o1<(double)o2;
            break;
          case ComparisonKind.more:
            res = (double)o1>(double)o2;
            break;
          default: return false;
        }
      else switch (this.compr)
      {
        case ComparisonKind.equ:
          res = ObjToStr(o1)==ObjToStr(o2);
          break;
        case ComparisonKind.less:
          res = String.CompareOrdinal(ObjToStr(o1),ObjToStr(o2))<0;
          break;
        case ComparisonKind.more:
          res = String.CompareOrdinal(ObjToStr(o1),ObjToStr(o2))>0;
          break;
        default: return false;
      }
      return res;
    }
    
    /// <summary>
    /// When both sides reduce to literals, the branch is decided now and a new OperJump to the
    /// chosen target is optimized in place of this statement. That jump may itself fold into
    /// OwnerBlock.next and return null. Otherwise each target is optimized on its own and the
    /// comparison stays for run time.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      LeftExpr.Optimize(nvn,svn);
      RightExpr.Optimize(nvn,svn);
      if (LeftExpr.GetMain() is IOptLiteralExpr && RightExpr.GetMain() is IOptLiteralExpr)
      {
        StmBlockRef next = comp_obj(LeftExpr.GetMain().GetRes(),RightExpr.GetMain().GetRes())?CalledBlock1:CalledBlock2;
        // OwnerBlock and scr are copied onto the new jump because its Optimize writes
        // OwnerBlock.next and passes OwnerBlock to the target's Optimize.
        return new OperJump(next) { OwnerBlock = OwnerBlock, scr = scr }.Optimize(nvn,svn);
      }
      else
      {
        CalledBlock1 = CalledBlock1.Optimize(OwnerBlock,nvn,svn);
        CalledBlock2 = CalledBlock2.Optimize(OwnerBlock,nvn,svn);
        return this;
      }
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)4);
      bw.Write((byte)2);
      LeftExpr.Save(bw);
      bw.Write((byte)compr);
      RightExpr.Save(bw);
      CalledBlock1.Save(bw);
      CalledBlock2.Save(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      // Both expressions are evaluated on every run, left before right, against the context's
      // current variable tables.
      object o1 = LeftExpr.Calc(ec.NumberVars,ec.StringVars);
      object o2 = RightExpr.Calc(ec.NumberVars,ec.StringVars);
      ec.next = comp_obj(o1,o2)?CalledBlock1.GetBlock(ec.curr):CalledBlock2.GetBlock(ec.curr);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      // Both target actions run before Calc, even though only the target chosen by the comparison
      // is used afterwards.
      yield return CalledBlock1.GetCalc();
      yield return CalledBlock2.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  /// <summary>
  /// A call whose target block is already fixed. OperCall.Optimize produces it once the target
  /// resolves statically, and it has no Optimize of its own.
  /// </summary>
  public class OperConstCall: OperStmBase, ICallOper, IJumpCallOper, IContextJumpOper, IFileRefStm
  {
    public StmBlock CalledBlock;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperConstCall() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br, StmBlock[] sbs)
    {
      var res = new OperConstCall();
      // An id of -1 loads a null target. Any other id must index sbs, otherwise
      // InvalidStmBlIdException reports the id and the number of blocks.
      int id = br.ReadInt32();
      if (id==-1) res.CalledBlock=null;
      else if (id >= 0 && id < sbs.Length) res.CalledBlock=sbs[id];
      else throw new InvalidStmBlIdException(id,sbs.Length);
      return res;
    }
    
    public OperConstCall(StmBlock CalledBlock): this()
    {
      this.CalledBlock = CalledBlock;
    }
    
    public IEnumerable<StmBlockRef> GetRefs()
    {
      // The fixed block is wrapped in a StaticStmBlockRef so that callers of GetRefs see the same
      // reference type as for the other jump and call statements.
      yield return new StaticStmBlockRef(CalledBlock);
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)4);
      bw.Write((byte)131);
      CalledBlock.SaveId(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      // The block after the owner is pushed before control moves, so the push uses the owner's
      // successor and not the callee.
      ec.Push(OwnerBlock.next);
      ec.next = CalledBlock;
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  public class OperCall: OperStmBase, ICallOper, IJumpCallOper, IContextJumpOper, IFileRefStm
  {
    public StmBlockRef CalledBlock;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperCall() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br, StmBlock[] sbs)
    {
      var res = new OperCall();
      res.CalledBlock = StmBlockRef.Load(br,sbs);
      return res;
    }
    
    public OperCall(StmBlock sb, string[] par): this()
    {
      if (par.Length<2) throw new InsufficientOperParamCount(sb.OwnerScript,2,par);
      CalledBlock = new DynamicStmBlockRef(new DInputSValue(par[1],sb));
    }
    
    public IEnumerable<StmBlockRef> GetRefs()
    {
      yield return CalledBlock;
    }
    
    public OperCall(StmBlockRef CalledBlock): this()
    {
      this.CalledBlock = CalledBlock;
    }
    
    /// <summary>
    /// Unlike OperJump, a static target still produces a statement, OperConstCall, because the push
    /// must still happen at run time.
    /// </summary>
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      CalledBlock = CalledBlock.Optimize(OwnerBlock,nvn,svn);
      if (CalledBlock is StaticStmBlockRef staticRef)
      {
        return new OperConstCall(staticRef.bl);
      }
      else return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)4);
      bw.Write((byte)3);
      CalledBlock.Save(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      // Pushes the owner's successor first, then resolves the target relative to ec.curr.
      ec.Push(OwnerBlock.next);
      ec.next = CalledBlock.GetBlock(ec.curr);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return CalledBlock.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
  
  /// <summary>
  /// Conditional call: the same parameter layout, Load format and folding as OperJumpIf. Its Calc
  /// pushes OwnerBlock.next like OperCall, and a literal-only condition folds into an optimized
  /// OperCall.
  /// </summary>
  public class OperCallIf: OperStmBase, ICallOper, IJumpCallOper, IContextJumpOper, IFileRefStm
  {
    public OptExprWrapper LeftExpr;
    public const ComparisonKind equ = ComparisonKind.equ;
    public const ComparisonKind less = ComparisonKind.less;
    public const ComparisonKind more = ComparisonKind.more;
    public ComparisonKind compr;
    public OptExprWrapper RightExpr;
    public StmBlockRef CalledBlock1;
    public StmBlockRef CalledBlock2;
    
    #region PreCompile
    public void InitDefaults()
    {
      
    }
    protected internal OperCallIf() { InitDefaults(); }
    public static OperStmBase Load(BinaryReader br, StmBlock[] sbs)
    {
      var res = new OperCallIf();
      res.LeftExpr = OptExprWrapper.Load(br);
      byte b = br.ReadByte();
      switch (b)
      {
        case 1:
          res.compr = ComparisonKind.equ;
          break;
        case 2:
          res.compr = ComparisonKind.less;
          break;
        case 3:
          res.compr = ComparisonKind.more;
          break;
        default:
          throw new InvalidComprTException(b);
      }
      res.RightExpr = OptExprWrapper.Load(br);
      res.CalledBlock1 = StmBlockRef.Load(br,sbs);
      res.CalledBlock2 = StmBlockRef.Load(br,sbs);
      return res;
    }
    
    public OperCallIf(StmBlock sb, string[] par): this()
    {
      if (par.Length<6) throw new InsufficientOperParamCount(sb.OwnerScript,6,par);
      if (par[2].Length!=1) throw new InvalidCompNameException(sb.OwnerScript,par[2]);
      switch (par[2][0])
      {
        case '=':
          compr = ComparisonKind.equ;
          break;
        case '<':
          compr = ComparisonKind.less;
          break;
        case '>':
          compr = ComparisonKind.more;
          break;
        default:
          throw new InvalidCompNameException(sb.OwnerScript,par[2]);
      }
      LeftExpr = OptExprWrapper.FromExpr(Expr.FromString(par[1]),null);
      RightExpr = OptExprWrapper.FromExpr(Expr.FromString(par[3]),null);
      CalledBlock1 = new DynamicStmBlockRef(new DInputSValue(par[4],sb));
      CalledBlock2 = new DynamicStmBlockRef(new DInputSValue(par[5],sb));
    }
    
    public IEnumerable<StmBlockRef> GetRefs()
    {
      yield return CalledBlock1;
      yield return CalledBlock2;
    }
    
    /// <summary>
    /// Matches OperJumpIf.comp_obj except that equ uses plain ==, so two NaN values compare unequal
    /// here.
    /// </summary>
    internal bool comp_obj(object o1, object o2)
    {
      bool res;
      if (o1 is double && o2 is double)
        switch (this.compr)
        {
          case ComparisonKind.equ:
            res = (double)o1==(double)o2;
            break;
          case ComparisonKind.less:
            res = (double)o1<(double)o2;
            break;
          case ComparisonKind.more:
            res = (double)o1>(double)o2;
            break;
          default: return false;
        }
      else switch (this.compr)
      {
        case ComparisonKind.equ:
          res = ObjToStr(o1)==ObjToStr(o2);
          break;
        case ComparisonKind.less:
          res = String.CompareOrdinal(ObjToStr(o1),ObjToStr(o2))<0;
          break;
        case ComparisonKind.more:
          res = String.CompareOrdinal(ObjToStr(o1),ObjToStr(o2))>0;
          break;
        default: return false;
      }
      return res;
    }
    
    public override StmBase Optimize(List<string> nvn, List<string> svn)
    {
      LeftExpr.Optimize(nvn,svn);
      RightExpr.Optimize(nvn,svn);
      if (LeftExpr.GetMain() is IOptLiteralExpr && RightExpr.GetMain() is IOptLiteralExpr)
      {
        StmBlockRef next = comp_obj(LeftExpr.GetMain().GetRes(),RightExpr.GetMain().GetRes())?CalledBlock1:CalledBlock2;
        // The new OperCall is optimized immediately, so a static chosen target ends up as
        // OperConstCall.
        return new OperCall(next) { OwnerBlock = OwnerBlock, scr = scr }.Optimize(nvn,svn);
      }
      else
      {
        CalledBlock1 = CalledBlock1.Optimize(OwnerBlock,nvn,svn);
        CalledBlock2 = CalledBlock2.Optimize(OwnerBlock,nvn,svn);
        return this;
      }
    }
    
    public override void Save(BinaryWriter bw)
    {
      base.Save(bw);
      bw.Write((byte)4);
      bw.Write((byte)4);
      LeftExpr.Save(bw);
      bw.Write((byte)compr);
      RightExpr.Save(bw);
      CalledBlock1.Save(bw);
      CalledBlock2.Save(bw);
    }
    internal void Calc(ExecutingContext ec)
    {
      // The push happens before either expression is evaluated, and whichever target the
      // comparison picks is entered with that return block already on the context.
      ec.Push(OwnerBlock.next);
      object o1 = LeftExpr.Calc(ec.NumberVars,ec.StringVars);
      object o2 = RightExpr.Calc(ec.NumberVars,ec.StringVars);
      ec.next = comp_obj(o1,o2)?CalledBlock1.GetBlock(ec.curr):CalledBlock2.GetBlock(ec.curr);
    }
    public override IEnumerable<Action<ExecutingContext>> GetCalc()
    {
      yield return CalledBlock1.GetCalc();
      yield return CalledBlock2.GetCalc();
      yield return Calc;
    }
    #endregion PreCompile
  }
}
