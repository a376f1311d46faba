/*
 * Holds a script's statements in blocks and moves them between text, a binary stream and run-time
 * steps. Each saved item begins with tag bytes that the static Load methods switch on to choose a
 * type. Links between blocks are written as positions in the script's Blocks and read back as
 * indexes into the sbs array, with -1 for none. Input values and block references are either
 * constant or computed by an expression at run time, and Optimize replaces one that folds to a
 * literal with its constant form. Seal then chains every statement's steps into a block's Execute
 * delegate.
 */
using ExprParser;
using PABCSystem_implementation______;
using ExprParser_implementation______;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Numerics;

namespace StmParser
{
  public abstract class StmBase
  {
    internal static NumberFormatInfo NumberFormat=new NumberFormatInfo();
    internal static List<Type>TypeList=new List<Type>();
    /// <summary>
    /// Set by FromString and StmBlock.Load; StmBase.Load itself leaves both unset.
    /// </summary>
    public StmBlock OwnerBlock;
    public Script scr;
    
    public StmBase()
    {
      
    }
    
    public static StmBase Load(BinaryReader br,StmBlock[]sbs)
    {
      // The first byte picks the statement family: 0 expression, 1 operator, 2 directive, matching
      // the tags written by OperStmBase.Save and DrctStmBase.Save.
      var tag=br.ReadByte();
	  switch(tag)
	  {
	  	case 0:return ExprStm.Load(br,sbs);
		case 1:return OperStmBase.Load(br,sbs);
		case 2:return DrctStmBase.Load(br,sbs);
		default:throw new InvalidStmTException(tag);
	  }
    }
    public static StmBase FromString(StmBlock sb,string s,string[]par)
    {
      StmBase res;
      // A leading '!' marks a directive; otherwise an '=' in par[0] makes an assignment
      // expression, and anything else is looked up as an operator name.
      if(s.StartsWith("!"))res=DrctStmBase.FromString(sb,s);
      else if(par[0].Contains("="))res=new ExprStm(sb,s);
      else res=OperStmBase.FromString(sb,par);
      if (res!=null)
      {
        res.OwnerBlock=sb;res.scr=sb.OwnerScript;
      }
      return res;
    }
    
    public static string ObjToStr(object o)
    {
		return ExprParser.OptExprBase.ObjToStr(o);
    }
    
    /// <summary>
    /// Returns the statement to use from now on; callers must keep the returned object, which may
    /// differ for derived types.
    /// </summary>
    public virtual StmBase Optimize(List<string>nvn,List<string>svn)
    {
      return this;
    }
    
    public int NumToInt(double n)
    {
      if(double.IsNaN(n)||double.IsInfinity(n))throw new CannotConvertToIntException(scr,n);
      // The BigInteger constructor drops the fraction toward zero, so 2.9 becomes 2 and -2.9
      // becomes -2; the range check comes before the cast so out-of-range values throw instead of
      // wrapping.
      var res=new BigInteger(n);
      if(res<int.MinValue||res>int.MaxValue)throw new CannotConvertToIntException(scr,res);
      return(int)res;
    }
    public abstract IEnumerable<Action<ExecutingContext>>GetCalc();

    public static double ObjToNum(object o) => ExprParser.OptExprBase.ObjToNum(o);
    
    public abstract void Save(BinaryWriter bw);
  }
  
  public abstract class StmBlockRef
  {
    public StmBlockRef()
    {
    }
    
    public static StmBlockRef Load(BinaryReader br,StmBlock[]sbs)
    {
      // Tag 1 is a fixed block stored as an index into sbs, with -1 for none; tag 2 is a label
      // computed from a text value.
      var tag=br.ReadByte();
      switch(tag)
      {
      case 1:
        var res=new StaticStmBlockRef();
        var id=br.ReadInt32();
        // The else belongs to the inner if: -1 leaves bl null, and any other id outside sbs
        // throws.
        if(id!=-1)
          if(id>=0&&id<sbs.Length)res.bl=sbs[id];
          else throw new InvalidStmBlIdException(id,sbs.Length);
        return res;
      case 2:return new DynamicStmBlockRef(InputSValue.Load(br));
      default:throw new InvalidBlRefTException(tag);
      }
    }
    
    /// <summary>
    /// Returns the step that must run before GetBlock, or null when the reference needs nothing
    /// computed.
    /// </summary>
    public virtual Action<ExecutingContext>GetCalc()
    {
      return null;
    }
    
    public abstract StmBlock GetBlock(StmBlock curr);
    public virtual StmBlockRef Optimize(StmBlock bl,List<string>nvn,List<string>svn)
    {
      return this;
    }
    
    public abstract void Save(BinaryWriter bw);
  }
  
  public class StmBlock
  {
    public Script OwnerScript;
    public string fname;
    public string lbl;
    public bool StartPos;
    public List<StmBase>Statements;
    /// <summary>
    /// Block that runs after this one; null when there is none, saved as -1.
    /// </summary>
    public StmBlock next;
    /// <summary>
    /// Built by Seal; null until then.
    /// </summary>
    public Action<ExecutingContext> Execute;
    
    public StmBlock(Script scr)
    {
      fname=fname??"";
      lbl=lbl??"";
      
      StartPos=false;
      Statements=new List<StmBase>();
      
      OwnerScript=scr;
    }
    
    public void Load(BinaryReader br,StmBlock[]sbs)
    {
      StartPos=br.ReadBoolean();
      var count=br.ReadInt32();
      // Reads fields in the order Save writes them: StartPos, statement count, statements, then
      // the next block's index or -1.
      Statements=new List<StmBase>(count);
      for(int i=0;i<count;i++)
      {
        var stm=StmBase.Load(br,sbs);
        // StmBase.Load does not set owners, so each loaded statement is attached here.
        stm.OwnerBlock=this;
        stm.scr=OwnerScript;
        Statements.Add(stm);
      }
      var id=br.ReadInt32();
      if(id!=-1)
        if(id>=0&&id<sbs.Length)next=sbs[id];
        else throw new InvalidStmBlIdException(id,sbs.Length);
    }
    
    public void Seal()
    {
      // Must run after the statement list is final, since later changes are not picked up; with no
      // run-time steps at all, Delegate.Combine returns null and Execute stays null.
      Execute=Delegate.Combine(Statements.SelectMany(a=>a.GetCalc()).Cast<Delegate>().ToArray())as Action<ExecutingContext>;
    }
    
    public IEnumerable<StmBlockRef>GetAllFRefs()
    {
      return new StmParser_implementation______.StmBlockRefEnumerator{Block=this};
    }
    
    public void SaveId(BinaryWriter bw)
    {
      // Writes the number Numerate(0) pairs with this block in Blocks.Values; Load reads it back
      // as an index into sbs, so sbs must list the blocks in that same order. First throws if the
      // block is not in Blocks.
      bw.Write(OwnerScript.Blocks.Values.Numerate(0).First(a=>a.Item2==this).Item1);
    }
    
    public void Save(BinaryWriter bw)
    {
      bw.Write(StartPos);
      bw.Write(Statements.Count);
      foreach(var stm in Statements)stm.Save(bw);
      if(next==null)
        bw.Write(-1);
      else
        next.SaveId(bw);
    }

    protected internal StmBlock():this(null)
    {
      
    }
  }
  
  public abstract class OperStmBase:StmBase
  {
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)1);
    }
    
    /// <summary>
    /// Reads the group and kind bytes that each operator's Save writes after the statement tag; a
    /// constant form's kind is 128 + the kind of its dynamic form.
    /// </summary>
    public static new OperStmBase Load(BinaryReader br,StmBlock[]sbs)
    {
      var group=br.ReadByte();
      var kind=br.ReadByte();
      // Packs the two bytes into one key: group 4, kind 131 gives 4*256+131=1155, the constant
      // call.
      switch(group*256+kind)
      {
      case 3*256+1:return OperMousePos.Load(br);
      case 3*256+2:return OperGetKey.Load(br);
      case 3*256+3:return OperGetKeyTrigger.Load(br);
      case 3*256+4:return OperGetMousePos.Load(br);
      case 3*256+129:return OperConstMousePos.Load(br);
      case 3*256+130:return OperConstGetKey.Load(br);
      case 3*256+131:return OperConstGetKeyTrigger.Load(br);
      case 4*256+1:return OperJump.Load(br,sbs);
      case 4*256+2:return OperJumpIf.Load(br,sbs);
      case 4*256+3:return OperCall.Load(br,sbs);
      case 4*256+4:return OperCallIf.Load(br,sbs);
      case 4*256+131:return OperConstCall.Load(br,sbs);
      // These three carry no data, so nothing more is read.
      case 5*256+1:return new OperSusp();
      case 5*256+2:return new OperReturn();
      case 5*256+3:return new OperHalt();
      case 6*256+1:return OperSleep.Load(br);
      case 6*256+2:return OperRandom.Load(br);
      case 6*256+3:return OperOutput.Load(br);
      case 6*256+129:return OperConstSleep.Load(br);
      case 6*256+131:return OperConstOutput.Load(br);
      default:throw new InvalidOperTException(group,kind);
      }
    }
    
    /// <summary>
    /// par[0] is the operator name, matched without regard to case.
    /// </summary>
    public static OperStmBase FromString(StmBlock sb,string[]par)
    {
      // The constant forms have no names here, so text never yields them directly.
      switch(par[0].ToLower())
      {
      case "sleep":return new OperSleep(sb,par);
      case "random":return new OperRandom(sb,par);
      case "output":return new OperOutput(sb,par);
      case "jump":return new OperJump(sb,par);
      case "jumpif":return new OperJumpIf(sb,par);
      case "call":return new OperCall(sb,par);
      case "callif":return new OperCallIf(sb,par);
      case "return":return new OperReturn(sb);
      case "halt":return new OperHalt(sb);
      case "susp":return new OperSusp(sb);
      case "mousepos":return new OperMousePos(sb,par);
      case "getkey":return new OperGetKey(sb,par);
      case "getkeytrigger":return new OperGetKeyTrigger(sb,par);
      case "getmousepos":return new OperGetMousePos(sb,par);
      default:throw new UndefinedOperNameException(sb,par[0]);
      }
    }
  }
  
  public abstract class DrctStmBase:StmBase
  {
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)2);
    }
    
    /// <summary>
    /// Directives only act while the script is read and optimized; nothing runs for them.
    /// </summary>
    public override IEnumerable<Action<ExecutingContext>>GetCalc()
    {
      yield break;
    }
    
    public static new DrctStmBase Load(BinaryReader br,StmBlock[]sbs)
    {
      var group=br.ReadByte();
      var kind=br.ReadByte();
      // Group 1, kind 1 (FRef) is the only directive Load accepts.
      if(group==1&&kind==1)return DrctFRef.Load(br);
      throw new InvalidDrctTException(group,kind);
    }
    
    /// <summary>
    /// s is the first word of the line: "!Name=arg,arg".
    /// </summary>
    public static DrctStmBase FromString(StmBlock sb,string s)
    {
      // The name is matched with case, unlike operator names: "!FRef=a,b" gives the name "FRef"
      // and the arguments a and b, and "!FRef" alone gives none.
      var arr=s.Substring(1).SmartSplit("=",2);
      switch(arr[0])
      {
      case "FRef":return new DrctFRef(arr.Length>1?arr[1].SmartSplit(","):new string[0]);
      default:throw new UndefinedDirectiveNameException(sb,arr[0]);
      }
    }
  }
  
  /// <summary>
  /// Numeric value of a statement: constant, or computed by an expression before the statement
  /// runs.
  /// </summary>
  public abstract class InputNValue
  {
    /// <summary>
    /// Value read by the statement; a dynamic value overwrites it each time its Calc step runs.
    /// </summary>
    public double res;
    
    public static InputNValue Load(BinaryReader br)
    {
      // Tag 1 is a constant double, tag 2 an expression wrapper.
      var tag=br.ReadByte();
      switch(tag)
      {
      case 1:return new SInputNValue(br.ReadDouble());
      case 2:return new DInputNValue(OptExprWrapper.Load(br));
      default:throw new InvalidInpTException(tag);
      }
    }
    
    public virtual InputNValue Optimize(List<string>nvn,List<string>svn)
    {
      return this;
    }
    
    /// <summary>
    /// Null means the value is constant and needs no step before the statement.
    /// </summary>
    public virtual Action<ExecutingContext>GetCalc()
    {
      return null;
    }
    
    public abstract void Save(BinaryWriter bw);
  }
  
  public class SInputNValue:InputNValue
  {
    public SInputNValue(double res)
    {
      this.res=res;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)1);
      bw.Write(res);
    }
  }
  
  public class DInputNValue:InputNValue
  {
    public OptExprWrapper Expression;
    
    public DInputNValue(OptExprWrapper Expression)
    {
      this.Expression=Expression;
    }
    
    /// <summary>
    /// The parsed text is converted with AsDefinitelyNumExpr so the expression yields a number.
    /// </summary>
    public DInputNValue(string text,StmBlock sb):this(OptExprWrapper.FromExpr(Expr.FromString(text),e=>OptExprBase.AsDefinitelyNumExpr(e,null)))
    {
    }
    
    public override InputNValue Optimize(List<string>nvn,List<string>svn)
    {
      Expression.Optimize(nvn,svn);
      // When optimizing leaves a literal, its result is taken once and the value becomes constant,
      // so callers must keep the returned object.
      if(Expression.GetMain()is IOptLiteralExpr)return new SInputNValue(OptExprBase.ObjToNum(Expression.GetMain().GetRes()));
      return this;
    }
    
    internal void Calc(ExecutingContext ec)
    {
      // Evaluates with the context's number and string variables as they are when the step runs.
      res=OptExprBase.ObjToNum(Expression.Calc(ec.NumberVars,ec.StringVars));
    }
    
    public override Action<ExecutingContext>GetCalc()
    {
      return Calc;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)2);
      Expression.Save(bw);
    }
  }
  
  /// <summary>
  /// Text value of a statement: constant, or computed by an expression before the statement runs.
  /// </summary>
  public abstract class InputSValue
  {
    /// <summary>
    /// Starts empty rather than null before any Calc runs.
    /// </summary>
    public string res="";
    
    public static InputSValue Load(BinaryReader br)
    {
      var tag=br.ReadByte();
      switch(tag)
      {
      case 1:return new SInputSValue(br.ReadString());
      case 2:return new DInputSValue(OptExprWrapper.Load(br));
      default:throw new InvalidInpTException(tag);
      }
    }
    
    public virtual InputSValue Optimize(List<string>nvn,List<string>svn)
    {
      return this;
    }
    
    public virtual Action<ExecutingContext>GetCalc()
    {
      return null;
    }
    
    public abstract void Save(BinaryWriter bw);
  }
  
  public class SInputSValue:InputSValue
  {
    public SInputSValue(string res)
    {
      this.res=res;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)1);
      bw.Write(res);
    }
  }
  
  public class DInputSValue:InputSValue
  {
    public OptExprWrapper Expression;
    
    public DInputSValue(OptExprWrapper Expression)
    {
      this.Expression=Expression;
    }
    
    public DInputSValue(string text,StmBlock sb):this(OptExprWrapper.FromExpr(Expr.FromString(text),OptExprBase.AsStrExpr))
    {
    }
    
    public override InputSValue Optimize(List<string>nvn,List<string>svn)
    {
      Expression.Optimize(nvn,svn);
      // Same folding as the numeric value, converting the literal's result to text.
      if(Expression.GetMain()is IOptLiteralExpr)return new SInputSValue(OptExprBase.ObjToStr(Expression.GetMain().GetRes()));
      return this;
    }
    
    internal void Calc(ExecutingContext ec)
    {
      res=OptExprBase.ObjToStr(Expression.Calc(ec.NumberVars,ec.StringVars));
    }
    
    public override Action<ExecutingContext>GetCalc()
    {
      return Calc;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)2);
      Expression.Save(bw);
    }
  }
  
  public class StaticStmBlockRef:StmBlockRef
  {
    /// <summary>
    /// Target block; null when the saved index was -1 or the reference was built only from text.
    /// </summary>
    public StmBlock bl;
    /// <summary>
    /// Text of a reference made before its file was read; a reference made from a block has none.
    /// </summary>
    public string lbl="";
    
    public StaticStmBlockRef()
    {
    }
    
    public StaticStmBlockRef(StmBlock bl)
    {
      this.bl=bl;
    }
    
    public override StmBlock GetBlock(StmBlock curr)
    {
      return bl;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)1);
      // -1 for an unresolved reference, which Load turns back into a null bl.
      if(bl==null)
        bw.Write(-1);
      else
        bl.SaveId(bw);
    }
  }
  
  public class DynamicStmBlockRef:StmBlockRef
  {
    public InputSValue Value;
    
    public DynamicStmBlockRef(InputSValue Value)
    {
      this.Value=Value;
    }
    
    public override Action<ExecutingContext>GetCalc()
    {
      // The text value's step must run first so GetBlock reads a fresh Value.res.
      return Value.GetCalc();
    }
    
    /// <summary>
    /// "#lbl" is a label of curr's own file; "file#lbl" or "file" (its first block) is in the file
    /// named relative to curr's folder, keyed the way Script.ReadFile keys blocks.
    /// </summary>
    public static StmBlock FindBlock(StmBlock curr,string t)
    {
      // Splits at the first '#' only. For t "#loop" in block file C:\s\a.txt the key is
      // "C:\s\a.txt#loop"; for "b.txt" the key is b.txt's full path followed by "#" alone.
      var arr=t.Split(new[]{'#'},2);
      var fname=arr[0]==""?curr.fname:new FileInfo(Script.CombinePaths(Path.GetDirectoryName(curr.fname)+@"\",arr[0])).FullName;
      var key=fname+"#"+(arr.Length>1?arr[1]:"");
      // The label must already be in Blocks, so the named file has to be read before this lookup.
      if(!curr.OwnerScript.Blocks.TryGetValue(key,out var res))throw new LabelNotFoundException(curr,t);
      return res;
    }
    
    public override StmBlock GetBlock(StmBlock curr)
    {
      return FindBlock(curr,Value.res);
    }
    
    public override StmBlockRef Optimize(StmBlock bl,List<string>nvn,List<string>svn)
    {
      Value=Value.Optimize(nvn,svn);
      // A reference whose text folds to a constant is looked up now, relative to bl, so a missing
      // label fails during optimization rather than at run time.
      if(Value is SInputSValue)return new StaticStmBlockRef(GetBlock(bl));
      return this;
    }
    
    /// <summary>
    /// Used while the script is read, before the file it names is read: a constant reference
    /// keeps its text for Script.ReadFileBatch.
    /// </summary>
    public StmBlockRef Optimize(StmBlock bl)
    {
      if(Value is SInputSValue)return new StaticStmBlockRef{lbl=Value.res};
      return this;
    }
    
    public override void Save(BinaryWriter bw)
    {
      bw.Write((byte)2);
      Value.Save(bw);
    }
  }
}
