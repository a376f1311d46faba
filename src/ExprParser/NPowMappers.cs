/*
 * Four holders keep the name arrays, and for three of them also the value arrays, that a numeric
 * power-chain operation needs. Their single-argument instance methods can then be passed where a
 * delegate over one sub-expression is expected. Each method forwards its argument, together with
 * the stored arrays, to the matching expression method: GetVarNames, FixVarExprs, UnFixVarExprs or
 * FinalFixVarExprs. The public constructors keep the caller's arrays by reference rather than
 * copying them, while the parameterless constructors leave every field null.
 */
using PABCSystem;
namespace ExprParser
{
  public class NPowVarNamesHolder
  {
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    /// <summary>
    /// Called first by both constructors; its body is empty, so the fields get their values only
    /// from the constructor that follows it.
    /// </summary>
    public void InitVarNamesHolder()
    {
    }
    
    public NPowVarNamesHolder(string[] _nn, string[] _ns, string[] _no)
    {
      InitVarNamesHolder();
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// Returns the names lazily exactly as GetVarNames yields them; nothing is filtered or
    /// deduplicated here.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> GetVarNamesFor(OptExprBase x)
    {
      return x.GetVarNames(NumNames, StrNames, ObjNames);
    }
    
    /// <summary>
    /// Leaves all three name arrays null, and GetVarNamesFor would then pass those nulls on
    /// unchanged.
    /// </summary>
    protected internal NPowVarNamesHolder()
    {
      InitVarNamesHolder();
    }
    
  }
  
  public class NPowFixMapper
  {
    public double[] Numbers;
    public string[] Strings;
    public object[] Objects;
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitFixVarState()
    {
    }
    
    public NPowFixMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
    {
      InitFixVarState();
      Numbers = _sn;
      Strings = _ss;
      Objects = _so;
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// The result is returned rather than written back into x, so the caller must store it in place
    /// of the old sub-expression.
    /// </summary>
    public IOptExpr FixSubExpr(IOptExpr x)
    {
      return x.FixVarExprs(Numbers, Strings, Objects, NumNames, StrNames, ObjNames);
    }
    
    protected internal NPowFixMapper()
    {
      InitFixVarState();
    }
    
  }
  
  public class NPowUnFixMapper
  {
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitUnFixVarState()
    {
    }
    
    public NPowUnFixMapper(string[] _nn, string[] _ns, string[] _no)
    {
      InitUnFixVarState();
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// Needs only the three name arrays, because un-fixing takes no values.
    /// </summary>
    public IOptExpr UnFixSubExpr(IOptExpr x)
    {
      return x.UnFixVarExprs(NumNames, StrNames, ObjNames);
    }
    
    protected internal NPowUnFixMapper()
    {
      InitUnFixVarState();
    }
    
  }
  
  public class NPowFinalFixMapper
  {
    public double[] Numbers;
    public string[] Strings;
    public object[] Objects;
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitFinalFixVarState()
    {
    }
    
    public NPowFinalFixMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
    {
      InitFinalFixVarState();
      Numbers = _sn;
      Strings = _ss;
      Objects = _so;
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// Takes the same six arrays as FixSubExpr; only the expression method it calls differs.
    /// </summary>
    public IOptExpr FinalFixSubExpr(IOptExpr x)
    {
      return x.FinalFixVarExprs(Numbers, Strings, Objects, NumNames, StrNames, ObjNames);
    }
    
    protected internal NPowFinalFixMapper()
    {
      InitFinalFixVarState();
    }
    
  }
}
