/*
 * These classes mirror the numeric holders for chains whose operands may be of any type, each
 * keeping the name arrays and, where needed, the value arrays. OptOPowExpr builds one per call and
 * passes its method as the delegate to SelectMany or TransformAllSubExprs, so every operand sees
 * the same arrays. The public constructors store the arrays by reference, so later changes to them
 * by the caller are visible here. The parameterless constructors leave the fields null.
 */
using PABCSystem;
namespace ExprParser
{
  public class OPowVarNames
  {
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    /// <summary>
    /// Runs before the fields are assigned; because its body is empty, the order has no effect.
    /// </summary>
    public void InitVarNameScope()
    {
    }
    
    public OPowVarNames(string[] _nn, string[] _ns, string[] _no)
    {
      InitVarNameScope();
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// OptOPowExpr.GetVarNames uses this as the SelectMany selector, joining each operand's names
    /// in operand order.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> GetVarNamesOf(OptExprBase x)
    {
      return x.GetVarNames(NumNames, StrNames, ObjNames);
    }
    
    protected internal OPowVarNames()
    {
      InitVarNameScope();
    }
    
  }
  
  public class OPowFixMapper
  {
    public double[] Numbers;
    public string[] Strings;
    public object[] Objects;
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitFixState()
    {
    }
    
    public OPowFixMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
    {
      InitFixState();
      Numbers = _sn;
      Strings = _ss;
      Objects = _so;
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// OptOPowExpr.FixVarExprs calls this once per operand and writes the returned node back into
    /// that operand's slot.
    /// </summary>
    public IOptExpr FixSubExpr(IOptExpr x)
    {
      return x.FixVarExprs(Numbers, Strings, Objects, NumNames, StrNames, ObjNames);
    }
    
    protected internal OPowFixMapper()
    {
      InitFixState();
    }
    
  }
  
  public class OPowUnFixMapper
  {
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitUnFixState()
    {
    }
    
    public OPowUnFixMapper(string[] _nn, string[] _ns, string[] _no)
    {
      InitUnFixState();
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// The untyped chain maps each operand slot to the node this returns, so a replacement node
    /// takes the operand's place.
    /// </summary>
    public IOptExpr UnFixSubExpr(IOptExpr x)
    {
      return x.UnFixVarExprs(NumNames, StrNames, ObjNames);
    }
    
    protected internal OPowUnFixMapper()
    {
      InitUnFixState();
    }
    
  }
  
  public class OPowFinalFixMapper
  {
    public double[] Numbers;
    public string[] Strings;
    public object[] Objects;
    public string[] NumNames;
    public string[] StrNames;
    public string[] ObjNames;
    
    public void InitFinalFixState()
    {
    }
    
    public OPowFinalFixMapper(double[] _sn, string[] _ss, object[] _so, string[] _nn, string[] _ns, string[] _no)
    {
      InitFinalFixState();
      Numbers = _sn;
      Strings = _ss;
      Objects = _so;
      NumNames = _nn;
      StrNames = _ns;
      ObjNames = _no;
    }
    
    /// <summary>
    /// Passes the values and names on unchanged; any per-expression work belongs to
    /// FinalFixVarExprs.
    /// </summary>
    public IOptExpr FinalFixSubExpr(IOptExpr x)
    {
      return x.FinalFixVarExprs(Numbers, Strings, Objects, NumNames, StrNames, ObjNames);
    }
    
    /// <summary>
    /// With this constructor the six arrays remain null until they are assigned directly.
    /// </summary>
    protected internal OPowFinalFixMapper()
    {
      InitFinalFixState();
    }
    
  }
}
