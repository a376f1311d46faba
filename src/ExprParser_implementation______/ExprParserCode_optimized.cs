/*
 * Converts a parsed expression tree into optimized nodes and wraps the result so it can run.
 * GetOptExpr dispatches on node type and recurses through sums, products, powers, function calls
 * and variables. A variable written as name[a..b] becomes a CutStr node that cuts an inclusive
 * range from that variable's text. GetOptExprWrapper picks the wrapper by the root's kind, gives
 * every variable an object slot, fixes variable references and chains all calculation steps into
 * one delegate.
 */
using PABCSystem;
using PABCSystem_implementation______;
using ExprParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using static PABCSystem.PABCSystem;

namespace ExprParser_implementation______
{
  /// <summary>
  /// Cuts an inclusive range of characters from a string: par[0] gives the text, par[1] the first
  /// index and par[2] the last.
  /// </summary>
  public class OptFunc_CutStr:OptSFuncExpr
  {
    public OptFunc_CutStr(BinaryReader br,double[]nvn,string[]svn,object[]ovn):base(br,"CutStr",nvn,svn,ovn)
    {
    }
    public override void CheckParams()
    {
      CheckParamsBase();
    }
    public OptFunc_CutStr(OptExprBase[]par)
    {
      this.par=par;
      name="CutStr";
      CheckParams();
    }
    public override Type[]GetTps()
    {
      return new Type[3]{typeof(string),typeof(double),typeof(double)};
    }
    public override IEnumerable<System.Action>GetCalc()
    {
      // GetBaseCalc's steps are yielded before Calc, so whatever they compute is done before Calc
      // reads par.
      foreach(var a in GetBaseCalc())yield return a;
      yield return Calc;
    }
    public override void Save(BinaryWriter bw)
    {
      //Тип функции
      bw.Write((byte)5);
      bw.Write((byte)6);
      base.Save(bw);
    }
    protected internal OptFunc_CutStr() {}
    
    public IEnumerable<System.Action>GetBaseCalc()
    {
      return base.GetCalc();
    }
    public void Calc()
    {
      
      var a=OptExprBase.ObjToNum(par[1].GetRes());
      var b=OptExprBase.ObjToNum(par[2].GetRes());
      
	  // NaN and infinity are rejected here because the BigInteger constructor below cannot
	  // represent them.
	  if(double.IsNaN(a)||double.IsInfinity(a))throw new CannotConvertToIntException(this,a);
	  if(double.IsNaN(b)||double.IsInfinity(b))throw new CannotConvertToIntException(this,b);
	  // Adding 0.5 before rounding down rounds bounds to nearest, e.g. 2.5 becomes 3 and 2.4
	  // becomes 2; a negative bound such as -1 stays negative and is caught by the range check.
	  var a0=new BigInteger(Math.Floor(a+0.5));
	  var b0=new BigInteger(Math.Floor(b+0.5));
	  // Reversed bounds are swapped, so "hello" with bounds 3 and 1 cuts the same "ell" as 1 and
	  // 3.
	  if(b0<a0)Swap(ref a0,ref b0);
      
      res=OptExprBase.ObjToStr(par[0].GetRes());
      
	  // Both bounds are checked against the text before the int casts, so a bound too big for an
	  // int fails here as a range error; after this check both fit in an int.
	  if(a0<0||b0>=res.Length)throw new CutOutOfRangeException(this,res,a0,b0);
      var a1=(int)a0;
      var b1=(int)b0;
      
      // Both ends are inclusive: for "hello" with a1=1 and b1=3 the length is 3-1+1=3, giving
      // "ell".
      res=res.Substring(a1,b1-a1+1);
    }
  }
  public static class OptConverter
  {
    /// <summary>
    /// Keys are lower case because GetOptFuncExpr lowercases the name before lookup; each entry
    /// builds the node from already converted parameters.
    /// </summary>
    internal static Dictionary<string,Func<OptExprBase[],IOptFuncExpr>>FuncTypes=new Dictionary<string,Func<OptExprBase[],IOptFuncExpr>>
    {
    {"length",par=>new OptFunc_Length(par)},
    {"num",par=>new OptFunc_Num(par)},
    {"ord",par=>new OptFunc_Ord(par)},
    {"deflynum",par=>new OptFunc_DeflyNum(par,null)},
    {"str",par=>new OptFunc_Str(par)},
    {"cutstr",par=>new OptFunc_CutStr(par)}
    };
    internal static OptNLiteralExpr GetOptLiteralExpr(NLiteralExpr e)
    {
      return new OptNLiteralExpr(e.val);
    }
    internal static OptSLiteralExpr GetOptLiteralExpr(SLiteralExpr e)
    {
      return new OptSLiteralExpr(e.val);
    }
    internal static IOptPlusExpr GetOptPlusExpr(PlusExpr e)
    {
      var res=new OptOPlusExpr();
      res.Positive=e.Positive.ConvertAll(a=>GetOptExpr(a)as OptExprBase);
      res.Negative=e.Negative.ConvertAll(a=>GetOptExpr(a)as OptExprBase);
      return res;
    }
    internal static IOptMltExpr GetOptMltExpr(MltExpr e)
    {
      var res=new OptOMltExpr();
      res.Positive=e.Positive.ConvertAll(a=>GetOptExpr(a)as OptExprBase);
      res.Negative=e.Negative.ConvertAll(a=>GetOptExpr(a)as OptExprBase);
      return res;
    }
    internal static IOptPowExpr GetOptPowExpr(PowExpr e)
    {
      if(e.Negative.Any())throw new UnexpectedNegativePow(e);
      var res=new OptOPowExpr();
      res.Positive=e.Positive.ConvertAll(a=>GetOptExpr(a)as OptExprBase);
      return res;
    }
    internal static IOptFuncExpr GetOptFuncExpr(FuncExpr e)
    {
      
      var name=e.name.ToLower();
      if(!FuncTypes.ContainsKey(name))throw new UnknownFunctionNameException(e,e.name);
      return FuncTypes[name](e.par.ConvertAll(a=>GetOptExpr(a)as OptExprBase));
    }
    internal static IOptExpr GetOptVarExpr(VarExpr e)
    {
      // The names null, nan and inf are matched without regard to case and become literals instead
      // of variables.
      if(e.name.ToLower()=="null")return new OptNullLiteralExpr();
      if(e.name.ToLower()=="nan")return new OptNLiteralExpr(double.NaN);
      if(e.name.ToLower()=="inf")return new OptNLiteralExpr(double.PositiveInfinity);
      
      var var_expr=new UnOptVarExpr(e.name);
      IOptExpr res=var_expr;
      
      if(e.name.Contains("["))
      {
      	var open=ExprParser_implementation______.FindNext(e.name,1,'[');
      	var close=ExprParser_implementation______.FindNext(e.name,open+1,']');
      	// The closing bracket must end the name; Substring then takes the text from open up to,
      	// but not including, the name's last character.
      	if(close!=e.name.Length)throw new InvalidVarException(e.name,"Invalid use of indexing");
      	var cut=e.name.Substring(open,close-1-open);
		// Only bracket text containing ".." is turned into a cut; any other bracket text stays
		// part of the variable name.
		if(cut.Contains(".."))
		{
			// Exactly two bounds are required; each is parsed as a separate expression, and the
			// name is cut at open-1 before the variable becomes par[0] of CutStr.
			var bounds=ExprParser_implementation______.SmartSplit(cut,"..",-1);
			if(bounds.Length!=2)throw new InvalidVarException(e.name,"Invalid use of string cuting");
			var_expr.name=var_expr.name.Remove(open-1);
			res=new OptFunc_CutStr(new OptExprBase[3]{var_expr,GetOptExpr(Expr.FromString(bounds[0]))as OptExprBase,GetOptExpr(Expr.FromString(bounds[1]))as OptExprBase});
		}
      }
      
      if(var_expr.name.Length==0)throw new InvalidVarException(e.name,"Var name can't be empty");
      
      return res;
    }
    internal static IOptExpr GetOptExpr(Expr e)
    {
      if(e is NLiteralExpr ne)return GetOptLiteralExpr(ne);
      if(e is SLiteralExpr se)return GetOptLiteralExpr(se);
      if(e is PlusExpr pe)return GetOptPlusExpr(pe);
      if(e is MltExpr me)return GetOptMltExpr(me);
      if(e is PowExpr pw)return GetOptPowExpr(pw);
      if(e is FuncExpr fe)return GetOptFuncExpr(fe);
      if(e is VarExpr ve)return GetOptVarExpr(ve);
      throw new UnexpectedExprTypeException(e,e?.GetType());
    }
    
    internal static Delegate ToDelegate(System.Action a)
    {
      return a as Delegate;
    }
    internal static OptExprWrapper GetOptExprWrapper(Expr e,Func<OptExprBase,OptExprBase>conv)
    {
      OptExprWrapper res;
      IOptExpr a=GetOptExpr(e);
      // conv may replace the root before the wrapper kind is chosen, so the wrapper matches the
      // converted node.
      if(conv!=null)a=conv(a as OptExprBase);
      
      switch(a)
      {
      case OptNExprBase oa:res=new OptNExprWrapper(oa);break;
      case OptSExprBase oa:res=new OptSExprWrapper(oa);break;
      default:
      	res=new OptOExprWrapper(a as OptOExprBase);
      	break;
      }
      
      // Number and string slots stay empty; every variable name gets an object slot, with o_vars
      // starting as one null per name in the same order.
      res.n_vars_names=new string[0];
      res.s_vars_names=new string[0];
      res.o_vars_names=a.GetVarNames(null,null,null).ToArray();
      
      res.n_vars=new double[0];
      res.s_vars=new string[0];
      res.o_vars=ArrFill<object>(res.o_vars_names.Length,null);
      a=a.FixVarExprs(res.n_vars,res.s_vars,res.o_vars,res.n_vars_names,res.s_vars_names,res.o_vars_names);
      // A lone variable is replaced by its fixed form, so the wrapper must hold that one.
      if(res is OptOExprWrapper ow)ow.Main=a as OptExprBase;
      
      // Delegate.Combine chains the steps in GetCalc order; with no steps it returns null, and
      // MainCalcProc is then left null.
      res.MainCalcProc=(Delegate.Combine(a.GetCalc().Select(ToDelegate).ToArray())is Action d)?new MainCalcDelegate(d):null;
      return res;
    }
  }
}
