using ExprParser;
using PABCSystem_implementation______;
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
    public StmBlock OwnerBlock;
    public Script scr;
    
    public StmBase()
    {
      
    }
    
    public static StmBase Load(BinaryReader br,StmBlock[]sbs)
    {
      // Leading tag byte picks the statement kind and must match what each Save writes first.
      var l_a=br.ReadByte();
	  switch(l_a)
	  {
	  	case 0:return ExprStm.Load(br,sbs);
		case 1:return OperStmBase.Load(br,sbs);
		case 2:return DrctStmBase.Load(br,sbs);
		default:throw new InvalidStmTException(l_a);
	  }
    }
    public static StmBase FromString(StmBlock sb,string s,string[]par)
    {
      StmBase res;
      // A leading "!" marks a directive; otherwise an "=" in the first token makes an expression
      // statement.
      if(s.StartsWith("!"))res=DrctStmBase.FromString(sb,s);
      else if(par[0].Contains("="))res=new ExprStm(sb,s);
      else res=OperStmBase.FromString(sb,par);
      // A null result is passed back without setting owner block and script.
      if (res==null){}
      else
      {
        res.OwnerBlock=sb;res.scr=sb.OwnerScript;
      }
      return res;
    }
    
    public static string ObjToStr(object o)
    {
		return ExprParser.OptExprBase.ObjToStr(o);
    }
    
    public virtual StmBase Optimize(List<string>nvn,List<string>svn)
    {
      return this;
    }
    
    public int NumToInt(double n)
    {
      if(double.IsNaN(n)||double.IsInfinity(n))throw new CannotConvertToIntException(scr,n);
      // Truncates toward zero, then checks int range so the cast cannot overflow.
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
      var l_a=br.ReadByte();
      switch(l_a)
      {
      case 1:
        var res=new StaticStmBlockRef();
        var id=br.ReadInt32();
        // Block id -1 leaves the reference without a block; other ids must index the loaded block
        // array.
        if(id!=-1)
          if(id>=0&&id<sbs.Length)res.bl=sbs[id];
          else throw new InvalidStmBlIdException(id,sbs.Length);
        return res;
      case 2:return new DynamicStmBlockRef(InputSValue.Load(br));
      default:throw new InvalidBlRefTException(l_a);
      }
    }
    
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
    public StmBlock next;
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
      var l_a=br.ReadInt32();
      Statements=new List<StmBase>(l_a);
      for(int i=0;i<l_a;i++)
      {
        var l_i=StmBase.Load(br,sbs);
        l_i.OwnerBlock=this;
        l_i.scr=OwnerScript;
        Statements.Add(l_i);
      }
      var id=br.ReadInt32();
      // Id -1 means no following block, matching what Save writes when next is null.
      if(id!=-1)
        if(id>=0&&id<sbs.Length)next=sbs[id];
        else throw new InvalidStmBlIdException(id,sbs.Length);
    }
    
    public void Seal()
    {
      // Runs all statements' steps in order as one delegate; Seal must be called again after
      // Statements changes.
      Execute=Delegate.Combine(Statements.SelectMany(a=>a.GetCalc()).Cast<Delegate>().ToArray())as Action<ExecutingContext>;
    }
    
    public IEnumerable<StmBlockRef>GetAllFRefs()
    {
      yield break;
    }
    
    public void SaveId(BinaryWriter bw)
    {
      // The id is the block's position among the script's block values, so loading must rebuild
      // the array in that same order.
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
}
