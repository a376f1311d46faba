/*
 * Provides small parsing helpers and five built-in function nodes for the optimized expression
 * tree. The helpers hold a source string and a position, compare characters, and split text into
 * operator-separated coordinate ranges. SimpleExprSource turns each range into an (operator,
 * expression) pair. Each function node (Length, Num, Ord, DeflyNum, Str) reads only par[0]. Its
 * GetCalc yields the base actions and then its own Calc, which stores res. Its Save writes two tag
 * bytes before the base data.
 */
using System;
using System.Collections.Generic;
using ExprParser;

namespace ExprParser_implementation______ {
  
  public class StringHolder {
    
    public string str = "";
    
    public StringHolder(string _str) {
      str = _str;
    }
    
    protected internal StringHolder() {
    }
  }
  
  public class MatchState {
    
    public StringHolder Source;
    
    public int Position;
  }
  
  public class CharMatcher {
    
    public MatchState State;
    
    public string self_copy = "";
    
    /// <summary>
    /// i is 1-based. The character at position Position + i - 2 of self_copy is compared with
    /// Source.str[i - 1]. For example, with Position = 3 and i = 1, self_copy[2] is compared with
    /// Source.str[0].
    /// </summary>
    public bool MatchAt(int i) {
      return self_copy[State.Position + i - 1 - 1] == State.Source.str[i - 1];
    }
  }
  
  /// <summary>
  /// Range of source positions for one operand, together with the operator that precedes it.
  /// </summary>
  public struct ExprCoord {
    
    public ArithOp Op;
    
    public int StartPos;
    
    public int EndPos;
  }
  
  public class SimpleExprSource {
    
    public string text = "";
    
    public SimpleExprSource(string _text) {
      text = _text;
    }
    
    protected internal SimpleExprSource() {
    }
    
    /// <summary>
    /// Pairs the range's operator with the expression that GetSimpleExpr builds from text over that
    /// range.
    /// </summary>
    public System.Tuple<ArithOp, Expr> BuildOperand(ExprCoord p) {
      return Tuple.Create<ArithOp, Expr>(p.Op, ExprParser_implementation______.GetSimpleExpr(text, p));
    }
  }
  
  public class CoordCounter {
    
    public int Value;
    
    public CoordCounter(int _i1) {
      Value = _i1;
    }
    
    protected internal CoordCounter() {
    }
  }
  
  public class CoordBuilder {
    
    public CoordCounter Counter;
    
    public List<ExprCoord> Coords;
    
    public ExprCoord curr;
    
    /// <summary>
    /// Closes the current range at Counter.Value - 1 and stores it. It then skips one position for
    /// the operator character and opens the next range there, carrying op. Example: with
    /// Counter.Value = 4, the stored range ends at 3, the counter becomes 5 and the new range
    /// starts at 5. ExprCoord is a struct, so Coords receives a copy, and later changes to curr do
    /// not touch stored entries.
    /// </summary>
    public void PushOperator(ArithOp op)
    {
      curr.EndPos = Counter.Value - 1;
      Coords.Add(curr);
      Counter.Value = Counter.Value + 1;
      curr.StartPos = Counter.Value;
      curr.Op = op;
    }
  }
  
  public class OptFunc_Length : OptNFuncExpr {
    
    public OptFunc_Length(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn) : base(br, "Length", nvn, svn, ovn)
    {
    }
    
    public OptFunc_Length(OptExprBase[] par) {
      this.par = par;
      name = "Length";
      this.CheckParams();
    }
    
    protected internal OptFunc_Length() {
    }
    
    /// <summary>
    /// Any non-string result, null included, throws InvalidFuncParamTypesException. The exception
    /// names parameter 0, string as the expected type, and the actual type or null.
    /// </summary>
    public void Calc() {
      var par0 = par[0].GetRes();
      if (par0 is string) {
        res = (par0 as string).Length;
      } else {
        throw new InvalidFuncParamTypesException(this, name, 0, typeof(string), par0 != null ? par0.GetType() : null);
      }
    }
    
    public override void CheckParams() {
      this.CheckParamsBase();
    }
    
    public override System.Type[] GetTps() {
      return new Type[]{typeof(string)};
    }
    
    /// <summary>
    /// Base actions are yielded first, so in the combined delegate they run before this node's Calc
    /// reads par[0]'s result.
    /// </summary>
    public override IEnumerable<Action> GetCalc() {
      foreach (var a in BaseGetCalc()) yield return a;
      yield return Calc;
    }
    
    /// <summary>
    /// Writes tag bytes 5 then 1. The other functions here write 5 followed by 2 to 5, so the
    /// second byte alone tells these five apart.
    /// </summary>
    public override void Save(System.IO.BinaryWriter bw) {
      bw.Write((byte)5);
      bw.Write((byte)1);
      base.Save(bw);
    }
    
    public IEnumerable<Action> BaseGetCalc() {
      return base.GetCalc();
    }
  }
  
  public class OptFunc_Num : OptNFuncExpr {
    
    public OptFunc_Num(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn) : base(br, "Num", nvn, svn, ovn)
    {
    }
    
    public OptFunc_Num(OptExprBase[] par) {
      this.par = par;
      name = "Num";
      this.CheckParams();
    }
    
    protected internal OptFunc_Num() {
    }
    
    /// <summary>
    /// A double passes through and null becomes 0. Anything else is parsed as a string with
    /// TryStrToFloat, and InvalidFuncParamTypesException is thrown when parsing fails.
    /// </summary>
    public void Calc() {
      var par0 = par[0].GetRes();
      if (par0 is double) {
        res = (double)par0;
      } else {
        if (par0 == null) {
          res = 0;
        } else {
          if (!PABCSystem.PABCSystem.TryStrToFloat(par0 as string, ref res)) {
            throw new InvalidFuncParamTypesException(this, name, 0, typeof(double), par0 != null ? par0.GetType() : null);
          }
        }
      }
    }
    
    /// <summary>
    /// Only the parameter count is checked. GetTps accepts any type, so type problems show up only
    /// during evaluation.
    /// </summary>
    public override void CheckParams() {
      if (this.par.Length != 1) {
        throw new InvalidFuncParamCountException(this, this.name, 1, this.par.Length);
      }
    }
    
    public override System.Type[] GetTps() {
      return new Type[]{typeof(object)};
    }
    
    public override IEnumerable<Action> GetCalc() {
      foreach (var a in BaseGetCalc()) yield return a;
      yield return Calc;
    }
    
    public override void Save(System.IO.BinaryWriter bw) {
      bw.Write((byte)5);
      bw.Write((byte)2);
      base.Save(bw);
    }
    
    public IEnumerable<Action> BaseGetCalc() {
      return base.GetCalc();
    }
  }
  
  public class OptFunc_Ord : OptNFuncExpr {
    
    public OptFunc_Ord(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn) : base(br, "Ord", nvn, svn, ovn)
    {
    }
    
    public OptFunc_Ord(OptExprBase[] par) {
      this.par = par;
      name = "Ord";
      this.CheckParams();
    }
    
    protected internal OptFunc_Ord() {
    }
    
    /// <summary>
    /// Succeeds only for a one-character string and gives its UTF-16 code unit; for example "A"
    /// gives 65. An empty or longer string, or a non-string, throws InvalidFuncParamTypesException.
    /// </summary>
    public void Calc() {
      var par0 = par[0].GetRes();
      string str = "";
      string val = "";
      bool matched;
      matched = false;
      if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<string>(par0, ref str)) {
        matched = true;
        PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<string>(str, ref val);
      }
      if (matched && (val.Length == 1)) {
        res = (uint)val[0];
      } else {
        throw new InvalidFuncParamTypesException(this, name, 0, typeof(string), par0 != null ? par0.GetType() : null);
      }
    }
    
    public override void CheckParams() {
      this.CheckParamsBase();
    }
    
    public override System.Type[] GetTps() {
      return new Type[]{typeof(string)};
    }
    
    public override IEnumerable<Action> GetCalc() {
      foreach (var a in BaseGetCalc()) yield return a;
      yield return Calc;
    }
    
    public override void Save(System.IO.BinaryWriter bw) {
      bw.Write((byte)5);
      bw.Write((byte)3);
      base.Save(bw);
    }
    
    public IEnumerable<Action> BaseGetCalc() {
      return base.GetCalc();
    }
  }
  
  public class OptFunc_DeflyNum : OptNFuncExpr {
    
    /// <summary>
    /// Runs when the parameter is string-valued; the default handler throws
    /// ExpectedNumValueException. If a handler returns normally, Calc leaves res at its previous
    /// value.
    /// </summary>
    internal Action ifnot;
    
    public OptFunc_DeflyNum(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn) : base(br, "DeflyNum", nvn, svn, ovn)
    {
      this.ifnot = new Action(DefaultIfNot);
    }
    
    public OptFunc_DeflyNum(OptExprBase[] par, ActionHandler ifnot) {
      this.par = par;
      name = "DeflyNum";
      this.ifnot = new Action((ifnot != null ? ifnot : new ActionHandler(DefaultIfNot)).Invoke);
      this.CheckParams();
    }
    
    protected internal OptFunc_DeflyNum() {
    }
    
    internal void DefaultIfNot() {
      throw new ExpectedNumValueException(this);
    }
    
    public void Calc() {
      var par0 = par[0].GetRes();
      if (par0 is string) {
        ifnot();
      } else {
        res = OptExprBase.ObjToNumUnsafe(par0);
      }
    }
    
    public override void CheckParams() {
      if (this.par.Length != 1) {
        throw new InvalidFuncParamCountException(this, this.name, 1, this.par.Length);
      }
      // A parameter already typed as string triggers ifnot during checking, so with the default
      // handler the constructor itself throws.
      if (par[0] is OptSExprBase) ifnot();
    }
    
    public override System.Type[] GetTps() {
      return new Type[]{typeof(object)};
    }
    
    /// <summary>
    /// The parameter is optimized before CheckParams, so a parameter that became string-typed
    /// during optimization is caught here. A numeric parameter replaces this node entirely. A
    /// literal is folded through ObjToNumUnsafe into an OptNLiteralExpr. Otherwise the node stays.
    /// </summary>
    public override IOptExpr Optimize() {
      this.par[0] = this.par[0].Optimize().Openup().Optimize() as OptExprBase;
      this.CheckParams();
      if (par[0] is OptNExprBase) {
        return par[0];
      } else {
        if (par[0] is IOptLiteralExpr) {
          return new OptNLiteralExpr(OptExprBase.ObjToNumUnsafe(par[0].GetRes()));
        } else {
          return this;
        }
      }
    }
    
    public override IEnumerable<Action> GetCalc() {
      foreach (var a in BaseGetCalc()) yield return a;
      yield return Calc;
    }
    
    public override void Save(System.IO.BinaryWriter bw) {
      bw.Write((byte)5);
      bw.Write((byte)4);
      base.Save(bw);
    }
    
    public IEnumerable<Action> BaseGetCalc() {
      return base.GetCalc();
    }
  }
  
  public class OptFunc_Str : OptSFuncExpr {
    
    public OptFunc_Str(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn) : base(br, "Str", nvn, svn, ovn)
    {
    }
    
    public OptFunc_Str(OptExprBase[] par) {
      this.par = par;
      name = "Str";
      this.CheckParams();
    }
    
    protected internal OptFunc_Str() {
    }
    
    public void Calc() {
      res = OptExprBase.ObjToStr(par[0].GetRes());
    }
    
    public override void CheckParams() {
      if (this.par.Length != 1) {
        throw new InvalidFuncParamCountException(this, this.name, 1, this.par.Length);
      }
    }
    
    public override System.Type[] GetTps() {
      return new Type[]{typeof(object)};
    }
    
    /// <summary>
    /// Unlike DeflyNum, the count is checked before the parameter is optimized. A string parameter
    /// replaces this node. A literal is converted once with ObjToStr into an OptSLiteralExpr.
    /// Otherwise the node stays and converts on every evaluation.
    /// </summary>
    public override IOptExpr Optimize() {
      this.CheckParams();
      this.par[0] = this.par[0].Optimize().Openup().Optimize() as OptExprBase;
      if (par[0] is OptSExprBase) {
        return par[0];
      } else {
        if (par[0] is IOptLiteralExpr) {
          return new OptSLiteralExpr(OptExprBase.ObjToStr(par[0].GetRes()));
        } else {
          return this;
        }
      }
    }
    
    public override IEnumerable<Action> GetCalc() {
      foreach (var a in BaseGetCalc()) yield return a;
      yield return Calc;
    }
    
    public override void Save(System.IO.BinaryWriter bw) {
      bw.Write((byte)5);
      bw.Write((byte)5);
      base.Save(bw);
    }
    
    public IEnumerable<Action> BaseGetCalc() {
      return base.GetCalc();
    }
  }
}
