/*
 * Walks the statements of Block in order and yields every StmBlockRef from GetRefs of each
 * IFileRefStm statement, skipping other statements. One object is both sequence and cursor: state
 * records whether MoveNext has yielded yet, and GetEnumerator returns this object only before
 * that.
 */
using StmParser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using PABCSystem;

namespace StmParser_implementation______
{
  public partial class StmBlockRefEnumerator : IEnumerable<StmBlockRef>, IEnumerable, IEnumerator<StmBlockRef>, IDisposable, IEnumerator
  {
    /// <summary>
    /// Stays 0 until the first yield, then becomes 1, so later MoveNext calls continue the current
    /// statement's refs.
    /// </summary>
    private int state;
    private StmBlockRef current;
    private IEnumerator stmEnumerator;
    private IEnumerator<StmBlockRef> refEnumerator;
    public StmBlock Block;
    
    public void Initialize()
    {
    }
    
    public StmBlockRefEnumerator()
    {
      Initialize();
    }
    
    public void Reset()
    {
    }
    
    public bool MoveNext()
    {
      bool resuming = state != 0;
      if (!resuming)
        stmEnumerator = Block.Statements.GetEnumerator();
      
      // While resuming, the statement enumerator is not advanced: a statement with refs A and B
      // yields A, then B on the next call.
      while (resuming || stmEnumerator.MoveNext())
      {
        if (!resuming)
        {
          IFileRefStm fileRefStm = stmEnumerator.Current as IFileRefStm;
          if (fileRefStm == null)
            continue;
          refEnumerator = fileRefStm.GetRefs().GetEnumerator();
        }
        resuming = false;
        
        if (refEnumerator.MoveNext())
        {
          current = refEnumerator.Current;
          state = 1;
          return true;
        }
      }
      return false;
    }
    
    object IEnumerator.Current
    {
      get { return current; }
    }
    
    public StmBlockRef Current
    {
      get { return current; }
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    
    public IEnumerator<StmBlockRef> GetEnumerator()
    {
      if (state == 0)
        return this;
      
      // Once enumeration has started, a new instance over the same Block begins again from the
      // first statement.
      var copy = new StmBlockRefEnumerator();
      copy.Block = this.Block;
      return copy;
    }
    
    public void Dispose()
    {
    }
    
  }
}
