/*
 * A numeric power chain is held as a list of operands and evaluated left to right, so [a, b, c]
 * means (a^b)^c and prints as (a^b^c). Openup flattens a chain whose base is itself a power chain.
 * Optimize first optimizes and flattens every operand, then drops exponents equal to 1 and folds
 * literal parts. Loading reads the operand count and the operands in the order that Save writes
 * them after its two tag bytes. Calc reads each operand's res, so the operands must already hold
 * current values.
 */
namespace ExprParser
{
  public class OptNPowExpr : OptNExprBase, IOptPowExpr, IOptExpr
  {
    /// <summary>
    /// Element 0 is the base and the rest are exponents applied in order. Openup, Optimize, Calc
    /// and ToString all index or take the first element, so they throw on an empty list.
    /// </summary>
    public System.Collections.Generic.List<OptNExprBase> Positive;
    
    public void InitPositive()
    {
      this.Positive = new System.Collections.Generic.List<OptNExprBase>();
    }
    
    /// <summary>
    /// Reads an Int32 count and then that many sub-expressions; a count of zero or less leaves the
    /// list empty. The cast throws if a loaded node is not numeric.
    /// </summary>
    public OptNPowExpr(System.IO.BinaryReader br, double[] nvn, string[] svn, object[] ovn)
    {
      this.InitPositive();
      int count = br.ReadInt32();
      for (int i = 1; i <= count; i += 1)
      {
        this.Positive.Add((OptNExprBase)OptExprBase.Load(br, nvn, svn, ovn));
      }
      
    }
    
    protected internal OptExprBase AsOptExpr(OptNExprBase x)
    {
      return x as OptExprBase;
    }
    
    /// <summary>
    /// Uses a projection built with Select, so the sequence reflects the list at the time it is
    /// enumerated, not when it was created.
    /// </summary>
    public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
    {
      return System.Linq.Enumerable.Select<OptNExprBase, OptExprBase>(this.Positive, AsOptExpr);
    }
    
    public override System.Collections.Generic.IEnumerable<string> GetVarNames(string[] nn, string[] ns, string[] no)
    {
      var lister = new VarNameLister(nn, ns, no);
      return System.Linq.Enumerable.SelectMany<OptNExprBase, string>(this.Positive, lister.GetVarNamesOf);
    }
    
    /// <summary>
    /// Replaces each operand in place with f's result. The 'as' cast stores null in a slot when f
    /// returns a non-numeric node.
    /// </summary>
    internal IOptExpr TransformAllSubExprs(System.Func<IOptExpr, IOptExpr> f)
    {
      for (int i = 0; i <= this.Positive.Count - 1; i += 1)
      {
        this.Positive[i] = f(this.Positive[i]) as OptNExprBase;
      }
      
      return this;
    }
    
    public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
    {
      var transformer = new FixVarsTransformer(sn, ss, so, nn, ns, no);
      return this.TransformAllSubExprs(transformer.FixVarExpr);
    }
    
    public override IOptExpr UnFixVarExprs(string[] nn, string[] ns, string[] no)
    {
      var transformer = new UnFixVarsTransformer(nn, ns, no);
      return this.TransformAllSubExprs(transformer.UnFixVarExpr);
    }
    
    public override IOptExpr FinalFixVarExprs(double[] sn, string[] ss, object[] so, string[] nn, string[] ns, string[] no)
    {
      var transformer = new FinalFixVarsTransformer(sn, ss, so, nn, ns, no);
      return this.TransformAllSubExprs(transformer.FinalFixVarExpr);
    }
    
    protected internal IOptExpr OpenupSub(IOptExpr x)
    {
      return x.Openup();
    }
    
    protected internal OptNPowExpr()
    {
      this.InitPositive();
    }
    
    /// <summary>
    /// Operands are opened first so that a nested chain is already flat. Example: [[2, x], y]
    /// becomes [2, x, y], because (2^x)^y reads the same left to right. Operands of the inner chain
    /// that are not numeric are wrapped by AsDefinitelyNumExpr.
    /// </summary>
    public override IOptExpr Openup()
    {
      this.TransformAllSubExprs(OpenupSub);
      if (this.Positive[0] is IOptPowExpr innerMatch) 
      {
        IOptPowExpr inner = null;
        PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptPowExpr>(innerMatch, ref inner);
        OptNPowExpr opened = new OptNPowExpr();
        foreach (OptExprBase o in inner.GetPositive())
        {
          if (o is OptNExprBase) 
          {
            opened.Positive.Add(o as OptNExprBase);
          }
          else
          {
            
            opened.Positive.Add(OptExprBase.AsDefinitelyNumExpr(o, null) as OptNExprBase);
          }
          
        }
        
        opened.Positive.AddRange(System.Linq.Enumerable.Skip<OptNExprBase>(this.Positive, 1));
        return opened;
      }
      
      return this;
    }
    
    /// <summary>
    /// The second Optimize folds whatever Openup has just flattened into the chain.
    /// </summary>
    protected internal IOptExpr OptimizeAndOpenup(IOptExpr x)
    {
      return x.Optimize().Openup().Optimize();
    }
    
    /// <summary>
    /// The base is excluded by reference comparison, so 1^x keeps its 1 while x^1 loses it.
    /// Example: [x, 1, y] becomes [x, y].
    /// </summary>
    protected internal bool IsRedundantUnit(OptNExprBase x)
    {
      return ((x != this.Positive[0]) && (x is IOptLiteralExpr)) && (x.res == 1d);
    }
    
    protected internal bool IsLiteral(OptNExprBase x)
    {
      return x is IOptLiteralExpr;
    }
    
    /// <summary>
    /// Example: [2, 3, 2] is all literals and folds to (2^3)^2 = 64. [x, 2] has only one literal
    /// and is returned unchanged.
    /// </summary>
    public override IOptExpr Optimize()
    {
      this.TransformAllSubExprs(OptimizeAndOpenup);
      this.Positive.RemoveAll(IsRedundantUnit);
      if (this.Positive.Count == 1) 
      {
        return this.Positive[0];
      }
      
      int lit_count = System.Linq.Enumerable.Count<OptNExprBase>(this.Positive, IsLiteral);
      if (lit_count == this.Positive.Count) 
      {
        OptNLiteralExpr folded = new OptNLiteralExpr(this.Positive[0].res);
        foreach (OptNExprBase e in System.Linq.Enumerable.Skip<OptNExprBase>(this.Positive, 1))
        {
          folded.res = System.Math.Pow(folded.res, e.res);
        }
        
        return folded;
      }
      else
      {
        
        if (lit_count < 2) 
        {
          return this;
        }
        else
        {
          
          // With a literal base, every literal exponent is folded into the base and the
          // non-literal exponents keep their order. Example: [2, 3, x, 2] gives 2^3 = 8 and then
          // 8^2 = 64, so the result is [64, x]. The existing literal object is changed in place.
          if (this.Positive[0] is IOptLiteralExpr) 
          {
            OptNPowExpr foldedPow = new OptNPowExpr();
            OptNLiteralExpr firstLit = this.Positive[0] as OptNLiteralExpr;
            foldedPow.Positive.Add(firstLit);
            foreach (OptNExprBase e in System.Linq.Enumerable.Skip<OptNExprBase>(this.Positive, 1))
            {
              if (e is IOptLiteralExpr) 
              {
                firstLit.res = System.Math.Pow(firstLit.res, e.res);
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
            
            // With a non-literal base, whole literal exponents that follow each other are combined
            // by multiplying, since (x^a)^b = x^(a*b) for whole a and b. For example x^2^3 becomes
            // x^6, while x^2^0.5 stays, as (x^2)^0.5 is the absolute value of x.
            OptNPowExpr restPow = new OptNPowExpr();
            double clit = 1d;
            restPow.Positive.Add(this.Positive[0]);
            foreach (OptNExprBase e in System.Linq.Enumerable.Skip<OptNExprBase>(this.Positive, 1))
            {
              // A NaN fails the floor test, because NaN never equals itself, so it is kept in
              // place like any other exponent.
              if (e is IOptLiteralExpr && !double.IsInfinity(e.res) && e.res == System.Math.Floor(e.res)) 
              {
                clit *= e.res;
              }
              else
              {
                // Any other exponent keeps its place, after the product of those before it.
                if (clit != 1d) restPow.Positive.Add(new OptNLiteralExpr(clit));
                clit = 1d;
                restPow.Positive.Add(e);
              }
              
            }
            
            // Flushes the run of whole exponents that ends the chain. A product of exactly 1 is
            // dropped, so [x, -1, -1] loses both exponents.
            if (clit != 1d) 
            {
              restPow.Positive.Add(new OptNLiteralExpr(clit));
            }
            
            // Reached when every exponent cancels to 1, in which case only the bare base remains.
            if (restPow.Positive.Count == 1) 
            {
              return restPow.Positive[0];
            }
            else
            {
              
              return restPow;
            }
            
          }
          
        }
        
      }
      
    }
    
    /// <summary>
    /// The returned enumerable is bound to this node through its node field.
    /// </summary>
    public override System.Collections.Generic.IEnumerable<System.Action> GetCalc()
    {
      PositiveActionEnumerator calc = new PositiveActionEnumerator();
      calc.node = this;
      return calc;
    }
    
    /// <summary>
    /// Writes two tag bytes, then the operand count, then each operand in chain order.
    /// </summary>
    public override void Save(System.IO.BinaryWriter bw)
    {
      bw.Write((byte)4);
      bw.Write((byte)1);
      bw.Write(this.Positive.Count);
      foreach (OptNExprBase x in this.Positive)
      {
        x.Save(bw);
      }
      
    }
    
    protected internal string FormatSubExpr(OptNExprBase x)
    {
      return "^" + x.ToString();
    }
    
    /// <summary>
    /// Example: [x, 2, y] prints as "(x^2^y)"; First throws on an empty list.
    /// </summary>
    public override string ToString()
    {
      return string.Format("({0}{1})", System.Linq.Enumerable.First<OptNExprBase>(this.Positive), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString<string>(System.Linq.Enumerable.Select<OptNExprBase, string>(System.Linq.Enumerable.Skip<OptNExprBase>(this.Positive, 1), FormatSubExpr), ""));
    }
    
    /// <summary>
    /// Left fold: [2, 3, 2] gives 8 and then 64. Math.Pow rules apply, so 0^-1 gives infinity and
    /// (-8)^(1/3) gives NaN.
    /// </summary>
    internal void Calc()
    {
      this.res = this.Positive[0].res;
      for (int i = 1; i <= this.Positive.Count - 1; i += 1)
      {
        this.res = System.Math.Pow(this.res, this.Positive[i].res);
      }
      
    }
    
  }
}
