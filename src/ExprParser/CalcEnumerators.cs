using System;
using System.Collections;
using System.Collections.Generic;

namespace ExprParser
{
	/// <summary>
	/// Calc steps of a node: its operands' steps in order, then the node's own Calc, so every
	/// operand has its result ready when the node reads it.
	/// </summary>
	public abstract class ExprCalcSequence : IEnumerable<Action>
	{
		protected abstract IEnumerable<OptExprBase> Operands();
		
		protected abstract Action NodeCalc();
		
		public IEnumerator<Action> GetEnumerator()
		{
			foreach (var e in Operands())
				foreach (var a in e.GetCalc())
					yield return a;
			yield return NodeCalc();
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	
	public class ConcatOptNExprCalcIterator : ExprCalcSequence
	{
		public OptNNPlusExpr vf;
		protected override IEnumerable<OptExprBase> Operands() { return System.Linq.Enumerable.Concat<OptExprBase>(vf.Positive, vf.Negative); }
		protected override Action NodeCalc() { return vf.Calc; }
	}
	
	public class PositiveExprCalcEnumerator : ExprCalcSequence
	{
		public OptSSPlusExpr ut;
		protected override IEnumerable<OptExprBase> Operands() { return ut.Positive; }
		protected override Action NodeCalc() { return ut.Calc; }
	}
	
	public class ConcatExprCalcEnumerator : ExprCalcSequence
	{
		public OptOMltExpr rr;
		protected override IEnumerable<OptExprBase> Operands() { return System.Linq.Enumerable.Concat(rr.Positive, rr.Negative); }
		protected override Action NodeCalc() { return rr.Calc; }
	}
	
	public class BaseAndPositiveCalcEnumerator : ExprCalcSequence
	{
		public OptSOMltExpr se;
		protected override IEnumerable<OptExprBase> Operands() { return new OptExprBase[] { se.Base, se.Positive }; }
		protected override Action NodeCalc() { return se.Calc; }
	}
	
	public class PositiveActionEnumerator : ExprCalcSequence
	{
		public OptNPowExpr rf;
		protected override IEnumerable<OptExprBase> Operands() { return rf.Positive; }
		protected override Action NodeCalc() { return rf.Calc; }
	}
	
	public class PositiveCalcEnumerator : ExprCalcSequence
	{
		public OptOPowExpr qt;
		protected override IEnumerable<OptExprBase> Operands() { return qt.Positive; }
		protected override Action NodeCalc() { return qt.Calc; }
	}
}
