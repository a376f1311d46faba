/*
 * Two sum nodes for an optimizable expression tree: one concatenates string operands, and one adds
 * and subtracts operands whose result becomes a string or a number depending on the operand
 * results at calculation time. Each node is read from a binary stream by its constructor, with
 * children loaded in order through OptExprBase.Load, and Save writes them back. Optimize rewrites
 * the children first and then folds literals or swaps the node for a more specific sum type.
 * GetCalc yields every child's actions before the node's own Calc, so each child result is set
 * before the parent reads it.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExprParser
{
/// <summary>
/// A sum that concatenates the string forms of its operands from left to right and has no
/// subtracted terms.
/// </summary>
public class OptSOPlusExpr : OptSExprBase, IOptPlusExpr
{
  public List<OptExprBase> Positive;
  public void InitPositive()
  {
    Positive = new List<OptExprBase>();
  }
  /// <summary>
  /// Reads an Int32 count and then that many child nodes, passing the name arrays on to each child.
  /// A count of zero gives an empty sum.
  /// </summary>
  public OptSOPlusExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
  {
    InitPositive();
    int count = br.ReadInt32();
    for (int i = 1; i <= count; i++)
    Positive.Add(OptExprBase.Load(br,nvn,svn,ovn));
  }
  protected internal OptSOPlusExpr()
  {
    InitPositive();
  }
  public IEnumerable<OptExprBase> GetPositive()
  {
    return Positive;
  }
  /// <summary>
  /// A new empty array, so code that flattens sums sees no subtracted terms here.
  /// </summary>
  public IEnumerable<OptExprBase> GetNegative()
  {
    return new OptExprBase[]{};
  }
  public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
  {
    return Positive.SelectMany<OptExprBase, string>(a=>a.GetVarNames(nn,ns,no));
  }
  protected internal IOptExpr OpenupOperand(IOptExpr e)
  {
    return e.Openup();
  }
  protected internal bool IsEmptyLiteral(OptExprBase e)
  {
    // An empty literal adds nothing to a concatenation, so Openup removes such literals.
    return ((e is IOptLiteralExpr) && (OptExprBase.ObjToStr(e.GetRes()) == ""));
  }
  protected internal bool IsPlainSumTerm(OptExprBase e)
  {
    // A term is spliced into its parent only if it is both a sum and a string-kind node, because
    // only then are its operands plain concatenation parts.
    return (e is IOptPlusExpr && e is OptSExprBase);
  }
  internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
  {
    // Each operand is replaced in place by the result of f. Returning this lets the Fix methods
    // hand back the same node.
    for (int i = 0, _to = Positive.Count-1; i <= _to; i++)
    Positive[i] = f(Positive[i]) as OptExprBase;
    return this;
  }
  public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.FixVarExprs(sn,ss,so,nn,ns,no));
  }
  public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.UnFixVarExprs(nn,ns,no));
  }
  public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.FinalFixVarExprs(sn,ss,so,nn,ns,no));
  }
  public override IOptExpr Openup()
  {
    // Children are opened before splicing. For example, "a"+("b"+x) first opens the inner sum and
    // then splices it, giving the operands "a", "b", x.
    TransformAllSubExprs(OpenupOperand);
    Positive.RemoveAll(IsEmptyLiteral);
    // One remaining operand needs no sum node. If every operand was an empty literal, the list
    // stays empty and Calc produces an empty string.
    if (Positive.Count == 1)
    return OptExprBase.AsStrExpr(Positive[0]).Optimize();
    else if (Positive.Any<OptExprBase>(IsPlainSumTerm))
    {
      OptSOPlusExpr res=new OptSOPlusExpr();
      foreach (OptExprBase e in Positive)
      {
        bool is_plus=false;
        IOptPlusExpr plusopt = null;
        if (e is IOptPlusExpr)
        {
          is_plus=true;
          plusopt = (IOptPlusExpr)e;
        }
        // A nested string sum gives up its operands. Every other term, including a non-string sum,
        // is kept whole.
        if ((e is OptSExprBase) && is_plus)
        res.Positive.AddRange(plusopt.GetPositive());
        else
        res.Positive.Add(e);
      }
      return res;
    }
    else
    return this;
  }
  protected internal IOptExpr OptimizeOpenupOptimize(IOptExpr e)
  {
    // Opening up after the first Optimize can splice operands together, so the second Optimize can
    // fold literals that have just become adjacent.
    return e.Optimize().Openup().Optimize();
  }
  protected internal bool IsLiteral(OptExprBase e)
  {
    return e is IOptLiteralExpr;
  }
  protected internal bool IsSimpleOperand(OptExprBase e)
  {
    return ((e is OptSExprBase ? 1 : 0) | (e is IOptLiteralExpr ? 1 : 0)) != 0;
  }
  protected internal OptSExprBase ToSExprOperand(OptExprBase e)
  {
    // Non-string literals are turned into string literals holding their result text, so
    // OptSSPlusExpr receives only string-kind operands.
    return (e is OptSExprBase ? e as OptSExprBase : new OptSLiteralExpr(OptExprBase.ObjToStr(e.GetRes())));
  }
  public override IOptExpr Optimize()
  {
    TransformAllSubExprs(OptimizeOpenupOptimize);
    int lit_count=Positive.Count<OptExprBase>(IsLiteral);
    // All literals, or no operands at all, fold into a single string literal. For example, "a" and
    // "b" become "ab".
    if (lit_count == Positive.Count)
    {
      var sb=new StringBuilder();
      foreach (OptExprBase e in Positive)
      sb.Append(OptExprBase.ObjToStr(e.GetRes()));
      return new OptSLiteralExpr(sb.ToString());
    }
    else if (Positive.All<OptExprBase>(IsSimpleOperand))
    {
      var sspexpr=new OptSSPlusExpr();
      sspexpr.Positive = Positive.ConvertAll(ToSExprOperand);
      return sspexpr.Optimize();
    }
    else if (lit_count < 2)
    return this;
    else
    {
      // Adjacent literals are merged into one literal per run. For example, "a","b",x,"c" becomes
      // "ab",x,"c". A run whose text is empty is dropped.
      var opt=new OptSOPlusExpr();
      var sb=new StringBuilder();
      bool inlits=false;
      foreach (OptExprBase e in Positive)
      if (e is IOptLiteralExpr)
      {
        inlits = true;
        sb.Append(OptExprBase.ObjToStr(e.GetRes()));
      }
      else
      {
        if (inlits)
        {
          inlits = false;
          if (sb.Length != 0)
          opt.Positive.Add(new OptSLiteralExpr(sb.ToString()));
          sb.Clear();
        }
        opt.Positive.Add(e);
      }
      // Writes out a run of literals that reaches the end of the list.
      if (inlits)
      {
        if (sb.Length != 0)
        opt.Positive.Add(new OptSLiteralExpr(sb.ToString()));
        sb.Clear();
      }
      return opt;
    }
  }
  public override IEnumerable<Action> GetCalc()
  {
    foreach (var act in this.Positive.SelectMany(z => z.GetCalc()))
    yield return act;
    yield return this.Calc;
  }
  public override void Save(BinaryWriter bw)
  {
    // Writes two tag bytes, then the count, then the operands. The constructor reads from the
    // count onward.
    bw.Write((byte)ExprTreeKind.SExpr);
    bw.Write((byte)SimpleExprKind.OPlusExpr);
    bw.Write(Positive.Count);
    foreach (OptExprBase item in Positive)
    item.Save(bw);
  }
  public override string ToString()
  {
    return $"({string.Join("+", Positive)})";
  }
  /// <summary>
  /// Concatenates the current results of the children, which GetCalc has already computed, into
  /// res.
  /// </summary>
  internal void Calc()
  {
    var sb=new StringBuilder();
    for (int i = 0, _to = Positive.Count-1; i <= _to; i++)
    sb.Append(OptExprBase.ObjToStr(Positive[i].GetRes()));
    res = sb.ToString();
  }
}
/// <summary>
/// A sum with positive and negative operands. Optimize turns it into a string concatenation or a
/// numeric sum when it can.
/// </summary>
public class OptOPlusExpr : OptOExprBase, IOptPlusExpr
{
  public List<OptExprBase> Positive;
  public List<OptExprBase> Negative;
  public void InitLists()
  {
    Positive = new List<OptExprBase>();Negative = new List<OptExprBase>();
  }
  /// <summary>
  /// Reads the positive count and items, then the negative count and items, in the order Save
  /// writes them.
  /// </summary>
  public OptOPlusExpr(BinaryReader br, double[] nvn, string[] svn, object[] ovn)
  {
    InitLists();
    int posCount = br.ReadInt32();
    for (int i = 1; i <= posCount; i++)
    Positive.Add(OptExprBase.Load(br,nvn,svn,ovn));
    int negCount = br.ReadInt32();
    for (int i = 1; i <= negCount; i++)
    Negative.Add(OptExprBase.Load(br,nvn,svn,ovn));
  }
  protected internal OptOPlusExpr()
  {
    InitLists();
  }
  public IEnumerable<OptExprBase> GetPositive()
  {
    return Positive;
  }
  public IEnumerable<OptExprBase> GetNegative()
  {
    return Negative;
  }
  public override IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
  {
    return Positive.SelectMany<OptExprBase, string>(a=>a.GetVarNames(nn,ns,no)).Concat<string>(Negative.SelectMany<OptExprBase, string>(a=>a.GetVarNames(nn,ns,no)));
  }
  internal IOptExpr TransformAllSubExprs(Func<IOptExpr, IOptExpr> f)
  {
    for (int i = 0, _to = Positive.Count-1; i <= _to; i++)
    Positive[i] = f(Positive[i]) as OptExprBase;
    for (int i = 0, _to = Negative.Count-1; i <= _to; i++)
    Negative[i] = f(Negative[i]) as OptExprBase;
    return this;
  }
  public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.FixVarExprs(sn,ss,so,nn,ns,no));
  }
  public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.UnFixVarExprs(nn,ns,no));
  }
  public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
  {
    return TransformAllSubExprs(a=>a.FinalFixVarExprs(sn,ss,so,nn,ns,no));
  }
  protected internal IOptExpr OpenupOperand(IOptExpr e)
  {
    return e.Openup();
  }
  public override IOptExpr Openup()
  {
    // Only opens the children. Unlike the string sum, this node does no flattening here.
    return TransformAllSubExprs(OpenupOperand);
  }
  protected internal IOptExpr OptimizeOpenupOptimize(IOptExpr e)
  {
    return e.Optimize().Openup().Optimize();
  }
  protected internal bool IsSExprOperand(OptExprBase e)
  {
    return e is OptSExprBase;
  }
  protected internal bool IsNullLiteral(OptExprBase e)
  {
    return e is OptNullLiteralExpr;
  }
  protected internal bool IsSExprTerm(OptExprBase e)
  {
    return e is OptSExprBase;
  }
  protected internal OptExprBase ToOptExprOperand(OptExprBase e)
  {
    return (e is IOptLiteralExpr ? new OptSLiteralExpr(OptExprBase.ObjToStr(e.GetRes())) : e);
  }
  protected internal bool IsNExprTerm(OptExprBase e)
  {
    return e is OptNExprBase;
  }
  protected internal OptNExprBase AsNExprPositive(OptExprBase e)
  {
    return e as OptNExprBase;
  }
  protected internal OptNExprBase AsNExprNegative(OptExprBase e)
  {
    return e as OptNExprBase;
  }
  protected internal bool IsLiteral(OptExprBase e)
  {
    return e is IOptLiteralExpr;
  }
  public override IOptExpr Optimize()
  {
    TransformAllSubExprs(OptimizeOpenupOptimize);
    // A string-kind node among the subtracted terms cannot be subtracted, so this throws.
    if (Negative.Any<OptExprBase>(IsSExprOperand))
    throw new CannotSubStringExprException(this,Negative);
    // Null literals are removed only from the positive terms.
    Positive.RemoveAll(IsNullLiteral);
    if ((Positive.Count == 1) && Negative.Count == 0)
    {
      return Positive[0];
    }
    else if (Positive.Any<OptExprBase>(IsSExprTerm))
    {
      if (Negative.Any<OptExprBase>())
      throw new CannotSubStringExprException(this,Negative);
      var sspexpr=new OptSOPlusExpr();
      sspexpr.Positive = Positive.ConvertAll(ToOptExprOperand);
      return sspexpr.Optimize();
    }
    else
    {
      var all=Positive.Concat(Negative);
      // When all terms are numeric nodes, the numeric sum type takes over and keeps the signs.
      if (all.All<OptExprBase>(IsNExprTerm))
      {
        var opt=new OptNNPlusExpr();
        opt.Positive = Positive.ConvertAll<OptNExprBase>(AsNExprPositive);
        opt.Negative = Negative.ConvertAll<OptNExprBase>(AsNExprNegative);
        return opt.Optimize();
      }
      else if (all.All<OptExprBase>(IsLiteral))
      {
        double n=0d;
        foreach (OptExprBase e in Positive)
        n += OptExprBase.ObjToNumUnsafe(e.GetRes());
        foreach (OptExprBase e in Negative)
        n -= OptExprBase.ObjToNumUnsafe(e.GetRes());
        return new OptNLiteralExpr(n);
      }
      else
      return this;
    }
  }
  public override IEnumerable<Action> GetCalc()
  {
    foreach (var act in this.Positive.SelectMany(z => z.GetCalc()))
    yield return act;
    foreach (var act in this.Negative.SelectMany(z => z.GetCalc()))
    yield return act;
    yield return this.Calc;
  }
  public override void Save(BinaryWriter bw)
  {
    bw.Write((byte)ExprTreeKind.SExpr);
    bw.Write((byte)SimpleExprKind.NPlusExpr);
    bw.Write(Positive.Count);
    foreach (OptExprBase item in Positive)
    item.Save(bw);
    bw.Write(Negative.Count);
    foreach (OptExprBase item in Negative)
    item.Save(bw);
  }
  protected internal string NegateToString(OptExprBase e)
  {
    return ("-" + e.ToString());
  }
  public override string ToString()
  {
    // Renders the node as, for example, (a+b-c), with each negative prefixed by a minus sign.
    return $"({string.Join("+", Positive)}{string.Join("", Negative.Select<OptExprBase, string>(NegateToString))})";
  }
  protected internal bool IsStringResult(OptExprBase e)
  {
    return e.GetRes() is string;
  }
  /// <summary>
  /// The kind of result is chosen per calculation. If any operand currently holds a string, the
  /// operands are concatenated and negatives throw. Otherwise the negatives are subtracted from the
  /// numeric total.
  /// </summary>
  internal void Calc()
  {
    if (Positive.Concat(Negative).Any<OptExprBase>(IsStringResult))
    {
      if (Negative.Any<OptExprBase>())
      throw new CannotSubStringExprException(this,Negative);
      var sb=new StringBuilder();
      for (int i = 0, _to = Positive.Count-1; i <= _to; i++)
      sb.Append(OptExprBase.ObjToStr(Positive[i].GetRes()));
      res = sb.ToString();
    }
    else
    {
      double n=0d;
      foreach (OptExprBase e in Positive)
      n += OptExprBase.ObjToNumUnsafe(e.GetRes());
      foreach (OptExprBase e in Negative)
      n -= OptExprBase.ObjToNumUnsafe(e.GetRes());
      res = n;
    }
  }
}
}
