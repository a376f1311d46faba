/*
 * This power chain has operands of any expression type but always yields a number, evaluated left
 * to right like the numeric chain. Optimize rejects string operands and removes exponents that
 * equal 1. When every operand is numeric, it turns the chain into an OptNPowExpr and optimizes
 * that instead; otherwise it folds literals much as the numeric chain does. Calc converts each
 * operand's untyped result, treating null as 0 in the base and as 0 in an exponent, and throws on
 * strings. Save and the reading constructor share one layout: two tag bytes, then the count and
 * the operands.
 */
namespace ExprParser
{
  public class OptOPowExpr : OptNExprBase, IOptPowExpr, IOptExpr
  {
    public System.Collections.Generic.List<OptExprBase> Positive;
    
    public void InitPositive()
    {
      this.Positive = new System.Collections.Generic.List<OptExprBase>();
    }
    
    /// <summary>
    /// Reads an Int32 count followed by that many operands. No type is required of them here;
    /// string operands are rejected later by Optimize or Calc.
    /// </summary>
    public OptOPowExpr(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn)
    {
      this.InitPositive();
      int count = br.ReadInt32();
      for (int i = 1; i <= count; i += 1)
      {
        this.Positive.Add(OptExprBase.Load(br, nvn, svn, ovn));
      }
      
    }
    
    protected internal OptOPowExpr()
    {
      this.InitPositive();
    }
    
    public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
    {
      return this.Positive;
    }
    
    public override System.Collections.Generic.IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
    {
      var varNames = new OPowVarNames(nn, ns, no);
      return System.Linq.Enumerable.SelectMany<OptExprBase, string>(this.Positive, varNames.GetVarNamesOf);
    }
    
    /// <summary>
    /// Writes f's result back into each slot; a result that is not an OptExprBase becomes null.
    /// </summary>
    internal IOptExpr TransformAllSubExprs(System.Func<IOptExpr, IOptExpr> f)
    {
      for (int i = 0; i <= this.Positive.Count - 1; i += 1)
      {
        this.Positive[i] = f(this.Positive[i]) as OptExprBase;
      }
      
      return this;
    }
    
    public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
    {
      var mapper = new OPowFixMapper(sn, ss, so, nn, ns, no);
      return this.TransformAllSubExprs(mapper.FixSubExpr);
    }
    
    public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
    {
      var mapper = new OPowUnFixMapper(nn, ns, no);
      return this.TransformAllSubExprs(mapper.UnFixSubExpr);
    }
    
    public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
    {
      var mapper = new OPowFinalFixMapper(sn, ss, so, nn, ns, no);
      return this.TransformAllSubExprs(mapper.FinalFixSubExpr);
    }
    
    protected internal IOptExpr OpenupSub(IOptExpr x)
    {
      return x.Openup();
    }
    
    /// <summary>
    /// Flattens a nested chain in the base position. Example: [[a, b], c] becomes [a, b, c]. No
    /// conversion is needed, because this list accepts any operand type.
    /// </summary>
    public override IOptExpr Openup()
    {
      this.TransformAllSubExprs(OpenupSub);
      if (this.Positive[0] is IOptPowExpr innerMatch) 
      {
        IOptPowExpr inner = null;
        PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptPowExpr>(innerMatch, ref inner);
        OptOPowExpr opened = new OptOPowExpr();
        opened.Positive.AddRange(inner.GetPositive());
        opened.Positive.AddRange(System.Linq.Enumerable.Skip<OptExprBase>(this.Positive, 1));
        return opened;
      }
      
      return this;
    }
    
    protected internal IOptExpr OptimizeAndOpenup(IOptExpr x)
    {
      return x.Optimize().Openup().Optimize();
    }
    
    protected internal bool IsStringOperand(OptExprBase x)
    {
      return x is OptSExprBase;
    }
    
    /// <summary>
    /// Literals are turned into numbers with ObjToNumUnsafe before the comparison with 1. The base
    /// is exempt by reference, so only exponents are removed.
    /// </summary>
    protected internal bool IsRedundantUnit(OptExprBase x)
    {
      return ((x != this.Positive[0]) && (x is IOptLiteralExpr)) && (OptExprBase.ObjToNumUnsafe(x.GetRes()) == 1d);
    }
    
    protected internal bool IsNumExpr(OptExprBase x)
    {
      return x is OptNExprBase;
    }
    
    protected internal OptNExprBase AsNumExpr(OptExprBase x)
    {
      return x as OptNExprBase;
    }
    
    protected internal bool IsLiteral(OptExprBase x)
    {
      return x is IOptLiteralExpr;
    }
    
    /// <summary>
    /// The string check runs after the operands are optimized, so it sees their final forms, and it
    /// comes before any folding.
    /// </summary>
    public override IOptExpr Optimize()
    {
      this.TransformAllSubExprs(OptimizeAndOpenup);
      if (System.Linq.Enumerable.Any<OptExprBase>(this.Positive, IsStringOperand)) 
      {
        throw new ExprParser.CannotPowStringException(this);
      }
      
      this.Positive.RemoveAll(IsRedundantUnit);
      if (this.Positive.Count == 1) 
      {
        // A single surviving operand may be untyped, so it is wrapped to keep the result numeric.
        return OptExprBase.AsDefinitelyNumExpr(this.Positive[0], null);
      }
      
      // When every operand is already numeric, the typed chain takes over and applies its own
      // folding.
      if (System.Linq.Enumerable.All<OptExprBase>(this.Positive, IsNumExpr)) 
      {
        OptNPowExpr numPow = new OptNPowExpr();
        numPow.Positive = this.Positive.ConvertAll<OptNExprBase>(AsNumExpr);
        return numPow.Optimize();
      }
      
      if (System.Linq.Enumerable.Count<OptExprBase>(this.Positive, IsLiteral) < 2) 
      {
        return this;
      }
      
      // Folds the base and every literal exponent into a new numeric literal and keeps the
      // non-literal exponents in order. Example: [2, 3, o] becomes [8, o]. The original literal is
      // left unchanged.
      if (this.Positive[0] is IOptLiteralExpr firstMatch) 
      {
        IOptLiteralExpr firstLit = null;
        PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptLiteralExpr>(firstMatch, ref firstLit);
        OptOPowExpr foldedPow = new OptOPowExpr();
        OptNLiteralExpr folded = new OptNLiteralExpr(OptExprBase.ObjToNumUnsafe(firstLit.GetRes()));
        foldedPow.Positive.Add(folded);
        foreach (OptExprBase e in System.Linq.Enumerable.Skip<OptExprBase>(this.Positive, 1))
        {
          if (e is IOptLiteralExpr litMatch) 
          {
            IOptLiteralExpr lit = null;
            PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptLiteralExpr>(litMatch, ref lit);
            folded.res = System.Math.Pow(folded.res, OptExprBase.ObjToNumUnsafe(lit.GetRes()));
          }
          else
          {
            foldedPow.Positive.Add(e);
          }
          
        }
        
        return foldedPow;
      }
      else
      {
        
        // Whole literal exponents that follow each other multiply together, since
        // (x^a)^b = x^(a*b) for whole a and b. Other ones stay in place, as in the numeric chain.
        OptOPowExpr restPow = new OptOPowExpr();
        double clit = 1d;
        restPow.Positive.Add(this.Positive[0]);
        foreach (OptExprBase e in System.Linq.Enumerable.Skip<OptExprBase>(this.Positive, 1))
        {
          if (e is IOptLiteralExpr litMatch) 
          {
            IOptLiteralExpr lit = null;
            PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptLiteralExpr>(litMatch, ref lit);
            var v = OptExprBase.ObjToNumUnsafe(lit.GetRes());
            // Non-whole or infinite literals, like non-literals, fall through to the code below,
            // which flushes the pending product first.
            if (!double.IsInfinity(v) && v == System.Math.Floor(v)) 
            {
              clit *= v;
              continue;
            }
            
          }
          
          if (clit != 1d) restPow.Positive.Add(new OptNLiteralExpr(clit));
          clit = 1d;
          restPow.Positive.Add(e);
        }
        
        // Example: [o, 2, 3] leaves 6 pending at the end of the loop and gives [o, 6]. With [o,
        // -1, -1] the product is 1, so nothing is added.
        if (clit != 1d) 
        {
          restPow.Positive.Add(new OptNLiteralExpr(clit));
        }
        
        if (restPow.Positive.Count == 1) 
        {
          // The base is the only operand left, so it is wrapped to give a numeric result.
          return OptExprBase.AsDefinitelyNumExpr(restPow.Positive[0], null);
        }
        else
        {
          
          return restPow;
        }
        
      }
    }
    
    public override System.Collections.Generic.IEnumerable<System.Action> GetCalc()
    {
      PositiveCalcEnumerator calc = new PositiveCalcEnumerator();
      calc.node = this;
      return calc;
    }
    
    /// <summary>
    /// Uses the same first tag byte as the numeric chain but a different second byte, which lets
    /// the two chain types be told apart.
    /// </summary>
    public override void Save(System.IO.BinaryWriter bw)
    {
      bw.Write((byte)4);
      bw.Write((byte)2);
      bw.Write(this.Positive.Count);
      foreach (OptExprBase x in this.Positive)
      {
        x.Save(bw);
      }
      
    }
    
    protected internal string FormatSubExpr(OptExprBase x)
    {
      return "^" + x.ToString();
    }
    
    public override string ToString()
    {
      return string.Format("({0}{1})", System.Linq.Enumerable.First<OptExprBase>(this.Positive), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<string>(System.Linq.Enumerable.Select<OptExprBase, string>(System.Linq.Enumerable.Skip<OptExprBase>(this.Positive, 1), FormatSubExpr), ""));
    }
    
    /// <summary>
    /// A null base counts as 0. A null exponent leads to Pow(res, 0), so res becomes 1 even when it
    /// is NaN. The unboxing casts need a boxed double, and any other boxed type throws
    /// InvalidCastException.
    /// </summary>
    internal void Calc()
    {
      object value = this.Positive[0].GetRes();
      if (value == null) 
      {
        value = 0d;
      }
      else
      {
        if (value is string) 
        {
          throw new ExprParser.CannotPowStringException(this);
        }
        
      }
      
      this.res = ((double)value);
      for (int i = 1; i <= this.Positive.Count - 1; i += 1)
      {
        value = this.Positive[i].GetRes();
        if (value is string) 
        {
          throw new ExprParser.CannotPowStringException(this);
        }
        
        if (value == null) 
        {
          this.res = System.Math.Pow(this.res, 0d);
        }
        else
        {
          this.res = System.Math.Pow(this.res, ((double)value));
        }
        
      }
      
    }
    
  }
}
